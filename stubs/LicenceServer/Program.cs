// Stand-in for the licence server (see README, stubs/): a stand-in that always refuses. It answers
// the protocol of LorviRex's NetworkClient (NetworkClient.cs) and gives no licence, so the client
// ends with status NoLicenses. Written from this project's callers.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    /// <summary>
    /// Listens on 127.0.0.1:port. Each connection carries one message from the client:
    ///   GetLic,regNum        a licence asked for: answered "Disable" (no licence free)
    ///   session,Reset        a held licence renewed: no answer (the client does not wait)
    ///   session,CheckIn      a licence given back: no answer
    ///   session,Confirm      a licence taken: no answer
    /// Every message is logged to stdout, one line each, with what was answered.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: LicenceServer.exe port");
                return 2;
            }

            int port = int.Parse(args[0]);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("licence server stand-in (always refuses) listening on 127.0.0.1:" + port);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(state => Serve((TcpClient)state), client);
            }
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[200];
                    int count = stream.Read(buffer, 0, buffer.Length);
                    string message = Encoding.ASCII.GetString(buffer, 0, count);
                    string[] parts = message.Split(',');

                    string answer = null;
                    if (parts[0] == "GetLic")
                    {
                        answer = "Disable";
                        byte[] data = Encoding.ASCII.GetBytes(answer);
                        stream.Write(data, 0, data.Length);
                    }
                    Console.WriteLine(message + (answer == null ? "" : " -> " + answer));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("connection failed: " + ex.Message);
            }
        }
    }
}
