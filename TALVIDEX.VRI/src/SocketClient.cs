/*
 * Keeps one outgoing TCP connection and reopens it when it drops. Connect records the endpoint and
 * starts an asynchronous connect, and a timer calls Reconnect again every two seconds while
 * stayConnected is set and IsConnected is false. When a connect completes, Connected turns on
 * keep-alive, starts a receive loop into one shared 1024-byte buffer and raises delConnected. Each
 * received chunk goes to delMessageReceived, and a zero-byte read or a socket error starts another
 * Reconnect. Reconnect does nothing while tryingToConnect is set, and that flag stays set until
 * Connected runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Threading;

namespace TALVIDEX.VRI
{
	class SocketClient : IDisposable
	{
        private bool _disposed;
        private const Int32 bytesperlong = 4;
        private const Int32 bitsperbyte = 8;
        Socket client;
        /// <summary>
        /// The same buffer is used for every read and is handed to delMessageReceived, so its
        /// contents hold only until the next BeginReceive writes over them.
        /// </summary>
        byte[] data = new byte[1024];
        Int32 size = 1024;
        List<string> messages = new List<string>();
		public SocketClient()
		{
			// The first tick comes 2000 ms after construction and then every 2000 ms on a
			// thread-pool thread, so Reconnect_Callback can run at the same time as caller code.
			reconnectTimer = new Timer(new TimerCallback(Reconnect_Callback), null, 2000, 2000);
		}
        ~SocketClient()
        {
            // call the virtual method
            Dispose(false);
        }

        public void Dispose()
        {
            // call the virtual method
            Dispose(true);
            // because we did our own cleanup, we don't need the GC to finalize this object
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// On the finalizer path, where disposing is false, only the flag is set; the timer and
        /// socket are released only through Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) // make the method idempotent
                return;

            // Handle any disposing here
            if (disposing)
            {
                if (reconnectTimer != null)
                {
                    reconnectTimer.Dispose();
                    reconnectTimer = null;
                }
                if (client != null)
                {
                    client.Close();
                }
            }

            _disposed = true;
        }
        private void Reconnect_Callback(object sender)
        {
            // stayConnected is set by Connect and cleared by Disconnect; while it is set, a closed
            // link is reopened on a later tick.
            if (stayConnected && !IsConnected)
            {
                Reconnect();
            }
        }
		public bool IsConnected
		{
			get
			{
				bool flag;
				if (client != null)
				{
					if (!client.Blocking)
					{
						try
						{
							// Poll for read is true when data is waiting or the link was closed or
							// reset. Available tells these apart: readable with zero bytes counts
							// as closed, and not readable counts as open.
							flag = (!client.Poll(1, SelectMode.SelectRead) ? true : client.Available != 0);
						}
						catch (SocketException socketException)
						{
							flag = false;
						}
					}
					else
					{
						// A blocking socket counts as connected while an attempt is pending, so
						// the timer does not start a second one.
						if (tryingToConnect || client.Connected)
						{
							return true;
						}
						return false;
					}
				}
				else
				{
					return false;
				}
				return flag;
			}
		}
		public SocketClient.ConnectedDelegate delConnected;

		public SocketClient.MessageReceivedDelegate delMessageReceived;

		public SocketClient.MessageSentDelegate delMessageSent;

		private string this_host = "";

		private int this_port = 80;

		Timer reconnectTimer;
		private bool stayConnected = false;
		private bool tryingToConnect = false;
		public void Connect(string host, int port)
		{
            this_host = host;
            this_port = port;
            stayConnected = true;
            Reconnect();
        }
        private void Reconnect()
        {
            bool clearFlag = false;
            try
            {
                // clearFlag records whether this call set the flag. If Close, the socket
                // constructor or BeginConnect throws, only this call's flag is reset, so a later
                // timer tick can retry.
                if (!tryingToConnect)
                {
                    clearFlag = true;
                    tryingToConnect = true;
                    if (client != null)
                    {
                        if (client.Connected || client.Blocking)
                        {
                            client.Close();
                        }
                    }
                    Socket tempClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    tempClient.BeginConnect(this_host, this_port, new AsyncCallback(Connected), tempClient);
                }
			}
			catch (Exception ex)
			{
                if (clearFlag)
                {
                    tryingToConnect = false;
                }
			}
		}
		private void Connected(IAsyncResult iar)
		{
			// client is assigned before EndConnect, so even after a failed connect IsConnected
			// inspects the new socket.
			client = (Socket)iar.AsyncState;
			try
			{
				client.EndConnect(iar);
				client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                // Keep-alive sends its first probe after 720000 ms (12 minutes) of idle time, then
                // probes every 2000 ms.
                SetKeepAlive(client, 720000, 2000);
				client.BeginReceive(this.data, 0, this.size, SocketFlags.None, new AsyncCallback(this.ReceiveData), client);
            }
			catch (SocketException ex)
			{
				Logger.Add("Cannot connect to server: " + ex.Message, TALVIDEX.Common.LoggingTraceListener.LogLevel.Error);
			}
            // Cleared before the handler runs, so IsConnected reports the real state inside it.
            tryingToConnect = false;
            // This also runs after a failed connect, so the handler must check IsConnected itself.
            processConnected();
		}
        /// <summary>
        /// Exceptions thrown by the handler are swallowed here, so they never leave the socket
        /// callback.
        /// </summary>
        private void processConnected()
        {
            try
            {
                if (delConnected != null)
                {
                    delConnected();
                }
            }
            catch (Exception ex)
            {
            }
        }
        public void Send(string message)
        {
            // Encoding.ASCII replaces characters outside 0–127 with '?'.
            Send(Encoding.ASCII.GetBytes(message));
        }
		public void Send(byte[] message)
		{
			try
			{
				if (client != null)
				{
					client.BeginSend(message, 0, message.Length, SocketFlags.None, new AsyncCallback(this.SendData), this.client);
				}
			}
            catch(SocketException ex)
            {
                // The calling thread blocks for 5 seconds before it checks the link and starts a
                // reconnect.
                Thread.Sleep(5000);
                if (!IsConnected)
                {
                    Reconnect();
                }
            }
            catch (ObjectDisposedException ex)
            {
                Thread.Sleep(5000);
                if (!IsConnected)
                {
                    Reconnect();
                }
            }
		}
        public void Disconnect()
        {
            // The flag is cleared first so that the timer does not reopen the link after the close
            // below.
            stayConnected = false;
            if (IsConnected)
            {
                client.Close();
            }
        }
		private void SendData(IAsyncResult iar)
		{
			// An empty string tells delMessageSent the send succeeded. After a SocketException it
			// also stays empty, once Reconnect has been started.
			String error = "";
			try
			{
				((Socket)iar.AsyncState).EndSend(iar);
			}
			catch (SocketException socketException)
			{
                Reconnect();
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			if (delMessageSent != null)
			{
				delMessageSent(error);
			}
		}
		private void ReceiveData(IAsyncResult iar)
		{
			try
			{
                Socket temp = (Socket)iar.AsyncState;
				if (temp != null)
				{
					if (temp.Connected)
					{
						int iBytes = temp.EndReceive(iar);
						// Zero bytes means the peer closed its side. No new receive is posted, and
						// Reconnect replaces the socket.
						if (iBytes <= 0)
						{
                            Reconnect();
							return;
						}
						this.processMessageReceived(this.data, iBytes);
						// The state passed here is this.client, and the next callback casts it as
						// the socket to read from.
						temp.BeginReceive(this.data, 0, this.size, SocketFlags.None, new AsyncCallback(this.ReceiveData), this.client);
					}
				}
			}
			catch (SocketException socketException)
			{
                Reconnect();
			}
            catch (ObjectDisposedException ex)
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
		}
        private void processMessageReceived(byte[] data, int length)
        {
            try
            {
                if (delMessageReceived != null)
                {
                    delMessageReceived(data, length);
                }
			}
			catch (Exception ex)
			{
			}
		}
        /// <summary>
        /// Builds the 12-byte KeepAliveValues input from three 32-bit little-endian values: the
        /// on/off flag, the idle time and the probe interval, both in milliseconds. A zero time or
        /// interval turns keep-alive off.
        /// </summary>
        private bool SetKeepAlive(Socket sock, ulong time, ulong interval)
        {
            try
            {
                // resulting structure
                byte[] keepAlive = new byte[3 * bytesperlong];
                // array to hold input values
                ulong[] input = new ulong[3];

                // put input arguments in input array
                if (time == 0 || interval == 0) // enable disable keep-alive
                    input[0] = (0UL); // off
                else
                    input[0] = (1UL); // on

                input[1] = (time); // time in milliseconds
                input[2] = (interval); // interval in milliseconds
                // pack kai into a struct
                for (Int32 i = 0; i < input.Length; i++)
                {
                    // Only the low 32 bits of each value are kept, least significant byte first.
                    // For example, 720000 = 0x000AFC80 gives bytes 80 FC 0A 00 at offsets 4–7, and
                    // 2000 gives D0 07 00 00 at offsets 8–11.
                    keepAlive[i * bytesperlong + 3] = (byte)(input[i] >> ((bytesperlong - 1) * bitsperbyte) & 0xff);
                    keepAlive[i * bytesperlong + 2] = (byte)(input[i] >> ((bytesperlong - 2) * bitsperbyte) & 0xff);
                    keepAlive[i * bytesperlong + 1] = (byte)(input[i] >> ((bytesperlong - 3) * bitsperbyte) & 0xff);
                    keepAlive[i * bytesperlong + 0] = (byte)(input[i] >> ((bytesperlong - 4) * bitsperbyte) & 0xff);
                }
                // create bytestruct for result (bytes pending on server socket)
                byte[] result = BitConverter.GetBytes(0);
                // write SIO_VALS to Socket IOControl
                sock.IOControl(IOControlCode.KeepAliveValues, keepAlive, result);
            }
            catch (Exception ex)
            {
                // Any failure yields false; Connected ignores this result.
                return false;
            }
            return true;
        }
        public delegate void ConnectedDelegate();
        /// <summary>
        /// request is the shared receive buffer, and only its first length bytes come from this
        /// read.
        /// </summary>
        public delegate void MessageReceivedDelegate(Byte[] request, int length);
		public delegate void MessageSentDelegate(string error);
	}
}
