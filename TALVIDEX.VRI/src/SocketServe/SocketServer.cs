/*
 * Runs a TCP server that takes one text request per connection and hands it to caller-supplied GET
 * or SET handlers. startServer starts a background thread that accepts clients one at a time; each
 * accepted client is placed in sCclient and served on a new thread, which reads once, decodes
 * ASCII and dispatches on the request's first three characters. The handler is given this server
 * and answers through sendData, which writes to the current tcpClient and closes it. Before
 * starting a new client thread, the accept loop waits up to a second for the previous one and
 * aborts it if it is still running.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TALVIDEX.Common;
using TALVIDEX.VRI;

namespace TALVIDEX.VRI.SocketServe
{
    /// <summary>
    /// Simple TCP server answering GET and SET text requests.
    /// </summary>
    internal class SocketServer
    {
        private TcpListener tcpListener;
        private Thread listenThread;
        private Thread clientThread;
        /// <summary>
        /// Handoff slot: set by the accept loop and read by HandleClientComm at the start of the
        /// new thread.
        /// </summary>
        private TcpClient sCclient;
        /// <summary>
        /// The client being served; sendData writes to whichever client this holds when it is
        /// called.
        /// </summary>
        private TcpClient tcpClient;
        private NetworkStream clientStream;
        /// <summary>
        /// Every client thread started is added here so that stopServer can abort it.
        /// </summary>
        private ArrayList clientThreads = new ArrayList();

        public delegate void ProcessGetDelegate(SocketServer s, string request);
        public delegate void ProcessSetDelegate(SocketServer s, string request);

        /// <summary>
        /// Handlers receive the request with its GET or SET prefix removed and reply through
        /// sendData on the server they are given.
        /// </summary>
        public ProcessGetDelegate processGetFunction;
        public ProcessSetDelegate processSetFunction;

        public SocketServer()
        {
        }

        /// <summary>
        /// Starts listening for clients on the port given.
        /// </summary>
        /// <param name="port"></param>
        public void startServer(int port)
        {
            try
            {
                // Binds to all local interfaces; listening only begins when ListenForClients calls
                // Start on the new thread.
                tcpListener = new TcpListener(IPAddress.Any, port);
                listenThread = new Thread(new ThreadStart(ListenForClients));
                listenThread.IsBackground = true;
                listenThread.Start();
            }
            catch (SocketException)
            {
            }
        }

        /// <summary>
        /// Stops the client threads and the listener.
        /// </summary>
        public void stopServer()
        {
            try
            {
                // Client threads are aborted before the listener stops, and then the last served
                // client is closed.
                foreach (Thread thread in clientThreads)
                {
                    if (thread != null)
                    {
                        thread.Abort();
                    }
                }
                if (tcpListener != null)
                {
                    tcpListener.Stop();
                }
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
            }
            catch (SocketException)
            {
            }
        }

        private void ListenForClients()
        {
            try
            {
                int clientCount = 0;
                tcpListener.Start();
                while (true)
                {
                    sCclient = tcpListener.AcceptTcpClient();

                    // Only one client is served at a time:
                    if (clientThread != null)
                    {
                        try
                        {
                            // A thread still finishing its reply is let finish: aborted, its
                            // handler would send its FAIL reply to the new client.
                            if (!clientThread.Join(1000))
                            {
                                Console.WriteLine("Aborting " + clientThread.Name);
                                clientThread.Abort();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // clientCount only names threads, e.g. the third client runs on "Client
                    // Thread# 3".
                    clientCount++;
                    clientThread = new Thread(new ThreadStart(HandleClientComm));
                    clientThreads.Add(clientThread);
                    clientThread.Name = "Client Thread# " + clientCount;
                    clientThread.IsBackground = true;
                    clientThread.Start();
                }
            }
            catch (SocketException)
            {
            }
        }

        private void HandleClientComm()
        {
            try
            {
                // Copies the handoff slot into tcpClient so that sendData replies to this client.
                tcpClient = sCclient;
                if (tcpClient != null)
                {
                    clientStream = tcpClient.GetStream();
                }

                string request = "";
                byte[] message = new byte[4096];
                int bytesRead = 0;

                try
                {
                    // A single Read is made, so the request is whatever arrived in it, up to 4096
                    // bytes; the rest of a longer request is not read.
                    bytesRead = clientStream.Read(message, 0, 4096);
                }
                catch (SocketException)
                {
                    return;
                }

                // Zero bytes means the client closed before sending, so no reply is sent.
                if (bytesRead == 0)
                {
                    return;
                }

                request = new ASCIIEncoding().GetString(message, 0, bytesRead);
                returnResponse(request);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes the request on to the GET or SET handler.
        /// </summary>
        /// <param name="request"></param>
        public void returnResponse(string request)
        {
            try
            {
                if (request.StartsWith("GET"))
                {
                    // Remove drops the three-letter prefix and Trim drops the surrounding
                    // whitespace, e.g. "GET status\r\n" reaches the handler as "status".
                    processGet(request.Remove(0, 3).Trim());
                }
                else if (request.StartsWith("SET"))
                {
                    processSet(request.Remove(0, 3).Trim());
                }
                else
                {
                    // Any other prefix, including a lower-case "get", gets this text back and the
                    // connection is closed.
                    sendData("Invalid Request");
                }
            }
            catch (Exception)
            {
            }
        }

        private void processGet(string request)
        {
            try
            {
                // With no handler set, nothing is sent and the connection is left open.
                if (processGetFunction != null)
                {
                    processGetFunction(this, request);
                }
            }
            catch (Exception)
            {
            }
        }

        private void processSet(string request)
        {
            // Unlike processGet this has no catch of its own; a handler exception is caught in
            // returnResponse.
            if (processSetFunction != null)
            {
                processSetFunction(this, request);
            }
        }

        /// <summary>
        /// Sends the data to the client and closes the connection.
        /// </summary>
        /// <param name="data"></param>
        public void sendData(string data)
        {
            if (tcpClient != null)
            {
                NetworkStream stream = tcpClient.GetStream();
                ASCIIEncoding encoder = new ASCIIEncoding();
                Logger.Add(string.Format("Sending data: {0}", data), LoggingTraceListener.LogLevel.Debug);
                byte[] buffer = null;
                buffer = encoder.GetBytes(data);
                stream.Write(buffer, 0, buffer.Length);
                stream.Flush();
                // Closing here means each connection gets a single reply.
                tcpClient.Close();
            }
        }
    }
}
