/*
 * Talks to a license server over TCP at the host and port taken from application settings.
 * GetLicense sends a request carrying a time-derived registration number and keeps that connection
 * open. The reply arrives on a callback thread in OnDataReceived, which checks the server's code
 * against a value computed from the same number, stores the session ID and updates licensed and
 * status. ResetLicense and DropLicense send the stored session ID on a fresh connection without
 * reading a reply, so they only carry a real session after an Enable reply has set it; before that
 * they send -1. Socket failures are reported through Status.NoServer rather than thrown.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;

namespace LorviRex
{
	public class NetworkClient
	{
        // Represents the packet to be used when 
        // receiving data asynchronously. We recevie a byte 
        // array from the server hence the byte[] buffer.
        public class CSocketPacket
        {
            public System.Net.Sockets.Socket thisSocket;
            /// <summary>
            /// A reply longer than 200 bytes is cut to what fits here, since OnDataReceived reads
            /// this one buffer only once.
            /// </summary>
            public byte[] dataBuffer = new byte[200];
        }
            private System.Net.Sockets.Socket m_socClient;

        private IAsyncResult m_asynResult;
        /// <summary>
        /// Created on the first WaitForData and reused for later receives.
        /// </summary>
        public AsyncCallback pfnCallBack;
        private TimerCallback tcb2;

        public string Address = Properties.Settings.Default.LicenseServerAddress;
        public int Port = Properties.Settings.Default.LicenseServerPort;
        public bool licensed = false;
        /// <summary>
        /// Stays -1 until an Enable reply with a session field arrives; Reset and CheckIn messages
        /// are prefixed with it.
        /// </summary>
        public string sessionID = "-1";
        public enum Status
        {
            Disabled,
            NoServer,
            NoLicenses,
            Licensed
        };
        /// <summary>
        /// Written both from the caller's thread and from the receive callback, with no locking.
        /// </summary>
        public Status status = Status.NoServer;

        /// <summary>
        /// Set by GetLicense and read by OnDataReceived to verify the Enable reply, so a new
        /// GetLicense changes what a pending reply must match.
        /// </summary>
        private string regNum = "0";


        private byte[] m_DataBuffer = new byte[100];
        /// <summary>
        /// Remains -1 until a numLicenses reply gives a count.
        /// </summary>
        public int licensesLeft = -1;

        public void GetLicense()
        {
            // Disabled marks a request in flight; it stays so unless a matching reply, a Disable
            // reply or a socket error changes it.
            status = Status.Disabled;
            string serialNum = "021511983333";
            long st = DateTime.Now.Ticks;
            // Adds the current tick count to a fixed number and keeps the last 12 digits, so each
            // request carries a different registration number.
            string temp = System.Math.Abs(long.Parse(serialNum) + st).ToString();
            regNum = temp.Substring(temp.Length - 12);
            SendAndWait("GetLic," + regNum);
        }

        public void ResetLicense()
        {
            Send(sessionID + ",Reset");
        }

        public void DropLicense()
        {
            Send(sessionID + ",CheckIn");
        }

        /// <summary>
        /// Resolves the address, connects, sends the ASCII bytes and disconnects straight away; no
        /// reply is read.
        /// </summary>
        public void Send(string msg)
        {
            try
            {
                // Create the socket instance.
                m_socClient = new Socket (AddressFamily.InterNetwork, SocketType.Stream,ProtocolType.Tcp );

                // Cet the remote IP address.
                System.Net.IPAddress ip=null;

                try
                {
                    // A literal IP address is used as given; any other text goes to DNS and the
                    // first returned address is taken. An empty address list is raised as
                    // SocketException so that it ends as NoServer.
                    ip= System.Net.IPAddress.Parse(Address);
                }
                catch (FormatException)
                {
                    System.Net.IPHostEntry ihe = System.Net.Dns.GetHostEntry(Address);
                    if (ihe.AddressList.Length > 0)
                        ip = ihe.AddressList[0];
                    else
                        throw new SocketException();
                }
                // Create the end point. 
                int iPortNo  = Port;
                
                
                ip.GetAddressBytes();
                System.Net.IPEndPoint ipEnd  = new System.Net.IPEndPoint(ip,iPortNo);
                // Connect to the remote host.
                m_socClient.Connect(ipEnd);

                object strData = msg;
                byte[] byData = System.Text.Encoding.ASCII.GetBytes(strData.ToString());
                // Send the message to the remote device.
                m_socClient.Send(byData);
                m_socClient.Disconnect(false);
                m_socClient.Close();
            }
            catch (SocketException)
            {
                status = Status.NoServer;
            }
                
        }
        /// <summary>
        /// Connects and sends the same way as Send, but leaves the socket open and hands it to
        /// WaitForData for the reply.
        /// </summary>
        public void SendAndWait(string msg)
        {
            try
            {
                // Create the socket instance.
                m_socClient = new Socket (AddressFamily.InterNetwork, SocketType.Stream,ProtocolType.Tcp );

                // Cet the remote IP address.
                System.Net.IPAddress ip=null;

                try
                {
                    ip= System.Net.IPAddress.Parse(Address);
                }
                catch (FormatException)
                {
                    System.Net.IPHostEntry ihe = System.Net.Dns.GetHostEntry(Address);
                    if (ihe.AddressList.Length > 0)
                        ip = ihe.AddressList[0];
                    else
                        throw new SocketException();
                }
                // Create the end point. 
                int iPortNo  = Port;
                
                
                ip.GetAddressBytes();
                System.Net.IPEndPoint ipEnd  = new System.Net.IPEndPoint(ip,iPortNo);
                // Connect to the remote host.
                m_socClient.Connect(ipEnd);

                object strData = msg;
                byte[] byData = System.Text.Encoding.ASCII.GetBytes(strData.ToString());
                // Send the message to the remote device.
                m_socClient.Send(byData);
                // Wait for the reply.

                WaitForData();
            }
            catch(SocketException)
            {
                status = Status.NoServer;
            }
            
        }

        //Wait for data packets to be read
        public void WaitForData()
        {
            try
            {
                if  (pfnCallBack == null) 
                {
                    pfnCallBack = new AsyncCallback (OnDataReceived);
                }
                CSocketPacket theSocPkt = new CSocketPacket ();
                theSocPkt.thisSocket = m_socClient;
                // Start listening to the data asynchronously
                m_asynResult = m_socClient.BeginReceive (theSocPkt.dataBuffer,
                    0, theSocPkt.dataBuffer.Length,
                    SocketFlags.None,
                    pfnCallBack,
                    theSocPkt);
                
                tcb2 = new TimerCallback(receiveTimeout);
                // A one-shot 10-second timer closes the socket whether or not a reply has come,
                // which ends any receive still pending.
                new Timer(tcb2, theSocPkt.thisSocket, 10000, -1);
            }
            catch(SocketException)
            {
                status = Status.NoServer;
            }
        }
        private void receiveTimeout(object obj)
        {
            Socket s = (Socket)obj;
            s.Close();
        }
        //Call back function which will be invoked when the socket
        // detects any client writing of data on the stream
        public void OnDataReceived(IAsyncResult asyn)
        {
            try
            {    
                CSocketPacket theSockId = (CSocketPacket)asyn.AsyncState ;
                if(theSockId.thisSocket.Connected==true)
                {
                    int iRx  = 0;
                    // Complete the BeginReceive() asynchronous call by EndReceive() method
                    // which will return the number of characters written to the stream 
                    // by the client
                    iRx  = theSockId.thisSocket.EndReceive (asyn);
                    // One spare char is left as NUL; the split below drops it along with the
                    // commas.
                    char[] chars = new char[iRx +  1];
                    System.Text.Decoder d = System.Text.Encoding.UTF8.GetDecoder();
                    d.GetChars(theSockId.dataBuffer, 0, iRx, chars, 0);
                    System.String szData = new System.String(chars);

                    // Replies are comma-separated: a command name followed by its fields, for
                    // example Enable,code,session.
                    string[] aBuffer = szData.Split(",\x00".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    if (aBuffer.Length>0)
                        // Process the received command
                        switch(aBuffer[0])
                        {
                            case "Enable":
                                if (aBuffer.Length>2)
                                {
                                    // The session ID is stored before the code is checked, so it
                                    // is kept even when the check fails.
                                    sessionID = aBuffer[2];
                                    if (aBuffer[1].Length>10)
                                    {
                                        // The expected code comes from regNum: scaled, offset and
                                        // square-rooted, then squared, scaled again and truncated
                                        // to a long. Only an exact string match with the server's
                                        // code grants the license.
                                        double temp = System.Math.Sqrt(System.Math.Abs(double.Parse(regNum)*2.0121456648851215/4.0) + 12134542124) * 1.254452329887;
                                        if (((long)(temp*temp*3.121545641)).ToString()==aBuffer[1])
                                        {
                                            licensed=true;
                                            status=Status.Licensed;
                                            object msg = sessionID + ",Confirm";
                                            byte[] byData = System.Text.Encoding.ASCII.GetBytes(msg.ToString());
                                            // Send the message to the remote device.
                                            theSockId.thisSocket.Send(byData);

                                            // The connection is closed here only after a
                                            // successful check. On a failed check, status stays as
                                            // GetLicense left it, and the timer closes the socket.
                                            theSockId.thisSocket.Close();
                                        }
                                    }
                                }
                                break;
                            // The server refused, so the socket is closed and status becomes
                            // NoLicenses.
                            case "Disable":
                                theSockId.thisSocket.Close();
                                status=Status.NoLicenses;
                                break;
                            case "numLicenses":
                                if (aBuffer.Length>1)
                                    licensesLeft=int.Parse(aBuffer[1]);
                                break;
                        }
                }
                else
                {
                    // A socket that is no longer connected is just closed; status is left
                    // unchanged.
                    theSockId.thisSocket.Close();
                }
            }
            catch (ObjectDisposedException)
            {
                // Reached when the socket was already closed, for example by the timer, before the
                // receive finished.
                status = Status.NoServer;
            }
            catch(SocketException)
            {
                status = Status.NoServer;
            }
        }
	}
}
