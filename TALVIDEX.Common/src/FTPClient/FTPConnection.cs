using System;
using System.Collections;
using System.IO;
using System.Net;

namespace TALVIDEX.Common.FTPClient
{
    /// <summary>
    /// Data connection mode: Active (the server connects back, PORT) or PASV (the client connects).
    /// </summary>
    public enum FTPMode
    {
        Active,
        PASV
    }

    /// <summary>
    /// FTP session over the framework's FtpWebRequest: Open logs in, the current directory is kept
    /// here and every request goes to it. The requests ask to share one kept-alive control
    /// connection, which Close shuts (Mono logs in afresh for each request instead).
    /// </summary>
    public class FTPConnection
    {
        private string host;
        private int port;
        private NetworkCredential credential;
        private FTPMode mode;
        private string currentDirectory = "";
        private string connectionGroup = Guid.NewGuid().ToString();

        /// <summary>
        /// Connects and logs in; a refused connection or login throws WebException.
        /// </summary>
        public void Open(string remoteHost, int remotePort, string user, string password, FTPMode mode)
        {
            this.host = remoteHost;
            this.port = remotePort;
            this.credential = new NetworkCredential(user, password);
            this.mode = mode;
            this.currentDirectory = "";
            using (FtpWebResponse response = (FtpWebResponse)CreateRequest(WebRequestMethods.Ftp.PrintWorkingDirectory).GetResponse())
            {
            }
        }

        /// <summary>
        /// A path starting with "/" is taken from the server root, any other from the current
        /// directory. For example, "Plans" from the login directory gives "Plans/".
        /// </summary>
        public void SetCurrentDirectory(string remotePath)
        {
            if (remotePath.StartsWith("/"))
            {
                currentDirectory = "%2F" + remotePath.Trim('/') + "/";
            }
            else
            {
                currentDirectory = currentDirectory + remotePath.Trim('/') + "/";
            }
            if (currentDirectory == "%2F/")
            {
                currentDirectory = "%2F";
            }
        }

        /// <summary>
        /// The current directory's detailed listing (LIST), each line split on spaces into an
        /// ArrayList of its fields; only lines whose field onColumnIndex equals mask are returned.
        /// In a Unix listing field 4 is the size and the name starts at field 8.
        /// </summary>
        public ArrayList XDir(string mask, int onColumnIndex)
        {
            ArrayList result = new ArrayList();
            using (FtpWebResponse response = (FtpWebResponse)CreateRequest(WebRequestMethods.Ftp.ListDirectoryDetails).GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length > onColumnIndex && fields[onColumnIndex] == mask)
                    {
                        result.Add(new ArrayList(fields));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Closes the control connection.
        /// </summary>
        public void Close()
        {
            if (host != null)
            {
                ServicePoint sp = ServicePointManager.FindServicePoint(new Uri("ftp://" + host + ":" + port + "/"));
                sp.CloseConnectionGroup(connectionGroup);
                host = null;
            }
        }

        private FtpWebRequest CreateRequest(string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + host + ":" + port + "/" + currentDirectory);
            request.Method = method;
            request.Credentials = credential;
            request.UsePassive = (mode == FTPMode.PASV);
            request.KeepAlive = true;
            request.ConnectionGroupName = connectionGroup;
            return request;
        }
    }
}
