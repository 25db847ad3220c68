// Stand-in for the FieldNET API and the plan-upload service (see README, stubs/): one HTTP server
// on 127.0.0.1 that stores what the controller's FieldNETClient and LorviRex's FieldNETVRIUpload
// send and serves the remote commands queued for the controller. Written from this project's
// callers (FieldNETClient, FieldNETVRIUpload).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FieldNetApi
{
    /// <summary>
    /// Usage: FieldNetApi.exe port store-folder. Paths (FieldNETClient's, relative to
    /// FieldNETApiAddress = http://127.0.0.1:port, and FieldNETVRIUpload's):
    ///   POST status                   {"updates":[...]}: each update is a line of status.jsonl
    ///   GET  commands                 the queued commands as [{"command":..,"parameters":[{"name":..,
    ///                                 "value":..}]}], then none are queued
    ///   GET  definition               definition.json, 404 until one was PUT (or put in the folder)
    ///   PUT  definition               stored as definition.json
    ///   PUT  plans/{name}             the bytes stored as plans/{name}
    ///   POST logs                     multipart, its "file" stored under logs/
    ///   POST plan/upload/type/{type}/ multipart, its "file" (named by the plan) stored under
    ///                                 uploads/{token}/; answers {success, url, message, token}, url
    ///                                 being plan/view/{token} here, which shows what was stored
    /// Every request is logged on stdout with its X-Hardware-Key header.
    /// Commands are queued by a line on stdin (JSON, or COMMAND name=value ...) or by a file put in
    /// the folder's commands/ (a command or an array of them as JSON; taken when served).
    /// </summary>
    public class Program
    {
        private static string store;
        private static object storeLock = new object();
        private static List<JObject> queued = new List<JObject>();

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: FieldNetApi.exe port store-folder");
                return 2;
            }

            int port = int.Parse(args[0]);
            store = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(store);
            Directory.CreateDirectory(Path.Combine(store, "commands"));

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Log("FieldNET API stand-in on http://127.0.0.1:" + port + "/, storing under " + store);

            Thread serve = new Thread(() => Serve(listener));
            serve.IsBackground = true;
            serve.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                QueueLine(line);
            }

            // No more input (started in the background): go on serving until killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static void Serve(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Log("error: " + ex);
                    try
                    {
                        Reply(context, 500, "text/plain", ex.Message);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string method = request.HttpMethod;
            string path = request.Url.AbsolutePath;
            byte[] body = ReadBody(request);
            string key = request.Headers["X-Hardware-Key"];

            Log(method + " " + path + " (" + body.Length + " bytes)" + (key != null ? " X-Hardware-Key: " + key : ""));

            Match m;
            lock (storeLock)
            {
                if (method == "POST" && path == "/status")
                {
                    JObject status = JObject.Parse(Encoding.UTF8.GetString(body));
                    int count = 0;
                    foreach (JToken update in (JArray)status["updates"])
                    {
                        JObject line = new JObject();
                        line["received"] = DateTime.Now.ToString("o");
                        line["hardware_key"] = key;
                        line["update"] = update;
                        File.AppendAllText(Path.Combine(store, "status.jsonl"), line.ToString(Formatting.None) + "\n");
                        count++;
                    }
                    Log("  " + count + " status update(s) stored in status.jsonl");
                    Reply(context, 200, "application/json", "{}");
                }
                else if (method == "GET" && path == "/commands")
                {
                    JArray commands = TakeCommands();
                    Log("  " + commands.Count + " command(s) served" + (commands.Count > 0 ? ": " + commands.ToString(Formatting.None) : ""));
                    Reply(context, 200, "application/json", commands.ToString(Formatting.None));
                }
                else if (method == "GET" && path == "/definition")
                {
                    string file = Path.Combine(store, "definition.json");
                    if (File.Exists(file))
                    {
                        Reply(context, 200, "application/json", File.ReadAllText(file));
                    }
                    else
                    {
                        Log("  no definition yet: 404");
                        Reply(context, 404, "application/json", "{\"message\":\"no definition\"}");
                    }
                }
                else if (method == "PUT" && path == "/definition")
                {
                    File.WriteAllBytes(Path.Combine(store, "definition.json"), body);
                    Log("  stored definition.json");
                    Reply(context, 200, "application/json", "{}");
                }
                else if (method == "PUT" && (m = Regex.Match(path, "^/plans/([^/]+)$")).Success)
                {
                    string name = Path.GetFileName(Uri.UnescapeDataString(m.Groups[1].Value));
                    Directory.CreateDirectory(Path.Combine(store, "plans"));
                    File.WriteAllBytes(Path.Combine(store, "plans", name), body);
                    Log("  stored plans/" + name);
                    Reply(context, 200, "application/json", "{}");
                }
                else if (method == "POST" && path == "/logs")
                {
                    Part file = FindPart(Multipart(request.ContentType, body), "file");
                    if (file == null)
                    {
                        Reply(context, 400, "application/json", "{\"message\":\"no file\"}");
                        return;
                    }
                    string name = Path.GetFileName(file.FileName ?? "log.txt");
                    Directory.CreateDirectory(Path.Combine(store, "logs"));
                    File.WriteAllBytes(Path.Combine(store, "logs", name), file.Content);
                    Log("  stored logs/" + name);
                    Reply(context, 200, "application/json", "{}");
                }
                else if (method == "POST" && (m = Regex.Match(path, "^/plan/upload/type/([^/]+)/?$")).Success)
                {
                    Upload(context, m.Groups[1].Value, body);
                }
                else if (method == "GET" && (m = Regex.Match(path, "^/plan/view/([^/]+)$")).Success)
                {
                    View(context, m.Groups[1].Value);
                }
                else
                {
                    Log("  unknown: 404");
                    Reply(context, 404, "application/json", "{\"message\":\"not found\"}");
                }
            }
        }

        #region Plan upload

        private static void Upload(HttpListenerContext context, string type, byte[] body)
        {
            List<Part> parts = Multipart(context.Request.ContentType, body);
            Part file = FindPart(parts, "file");
            JObject answer = new JObject();

            if (file == null)
            {
                answer["success"] = false;
                answer["message"] = "No plan file in the upload";
                Log("  upload without a file");
                Reply(context, 200, "application/json", answer.ToString(Formatting.None));
                return;
            }

            string token = Guid.NewGuid().ToString("N");
            string name = Path.GetFileName(file.FileName ?? "plan");
            string folder = Path.Combine(store, "uploads", token);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name), file.Content);

            JObject record = new JObject();
            record["received"] = DateTime.Now.ToString("o");
            record["token"] = token;
            record["type"] = type;
            record["plan_name"] = name;
            record["content_type"] = file.ContentType;
            record["bytes"] = file.Content.Length;
            JArray fields = new JArray();
            foreach (Part p in parts)
            {
                if (p != file)
                {
                    fields.Add(p.Name);
                }
            }
            record["other_fields"] = fields;
            File.WriteAllText(Path.Combine(folder, "upload.json"), record.ToString());
            File.AppendAllText(Path.Combine(store, "uploads.jsonl"), record.ToString(Formatting.None) + "\n");
            Log("  stored uploads/" + token + "/" + name + " (" + type + ", " + file.Content.Length + " bytes)");

            answer["success"] = true;
            answer["url"] = "http://" + context.Request.Url.Authority + "/plan/view/" + token;
            answer["message"] = "Plan " + name + " received";
            answer["token"] = token;
            Reply(context, 200, "application/json", answer.ToString(Formatting.None));
        }

        private static void View(HttpListenerContext context, string token)
        {
            string file = Path.Combine(store, "uploads", Path.GetFileName(token), "upload.json");
            if (!File.Exists(file))
            {
                Reply(context, 404, "text/html", "<html><body>No such plan</body></html>");
                return;
            }
            JObject record = JObject.Parse(File.ReadAllText(file));
            string html = "<html><body><h1>Plan " + WebUtility.HtmlEncode((string)record["plan_name"]) + "</h1>" +
                "<p>Type " + WebUtility.HtmlEncode((string)record["type"]) + ", " + record["bytes"] + " bytes, received " + record["received"] + ".</p></body></html>";
            Reply(context, 200, "text/html", html);
        }

        #endregion

        #region Commands

        /// <summary>
        /// A line of JSON (a command or an array), or COMMAND name=value ...
        /// </summary>
        private static void QueueLine(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                return;
            }
            try
            {
                List<JObject> commands = new List<JObject>();
                if (line.StartsWith("{") || line.StartsWith("["))
                {
                    AddCommands(JToken.Parse(line), commands);
                }
                else
                {
                    string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    JObject command = new JObject();
                    command["command"] = words[0];
                    JArray parameters = new JArray();
                    for (int i = 1; i < words.Length; i++)
                    {
                        int eq = words[i].IndexOf('=');
                        if (eq <= 0)
                        {
                            throw new FormatException("parameter \"" + words[i] + "\" is not name=value");
                        }
                        JObject p = new JObject();
                        p["name"] = words[i].Substring(0, eq);
                        p["value"] = words[i].Substring(eq + 1);
                        parameters.Add(p);
                    }
                    command["parameters"] = parameters;
                    commands.Add(command);
                }

                lock (storeLock)
                {
                    queued.AddRange(commands);
                }
                foreach (JObject c in commands)
                {
                    Log("queued " + c.ToString(Formatting.None));
                }
            }
            catch (Exception ex)
            {
                Log("not queued: " + ex.Message);
            }
        }

        private static void AddCommands(JToken token, List<JObject> commands)
        {
            if (token is JArray)
            {
                foreach (JToken t in (JArray)token)
                {
                    AddCommands(t, commands);
                }
            }
            else
            {
                JObject command = (JObject)token;
                if (command["command"] == null)
                {
                    throw new FormatException("a command needs \"command\"");
                }
                commands.Add(command);
            }
        }

        /// <summary>
        /// The commands queued from stdin, then those of the files in commands/ by name; the files
        /// are deleted.
        /// </summary>
        private static JArray TakeCommands()
        {
            List<JObject> commands = new List<JObject>(queued);
            queued.Clear();

            string[] files = Directory.GetFiles(Path.Combine(store, "commands"), "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                try
                {
                    AddCommands(JToken.Parse(File.ReadAllText(f)), commands);
                }
                catch (Exception ex)
                {
                    Log("  " + Path.GetFileName(f) + " skipped: " + ex.Message);
                }
                File.Delete(f);
            }

            return new JArray(commands.ToArray());
        }

        #endregion

        #region HTTP

        private class Part
        {
            public string Name;
            public string FileName;
            public string ContentType;
            public byte[] Content;
        }

        private static Part FindPart(List<Part> parts, string name)
        {
            foreach (Part p in parts)
            {
                if (p.Name == name)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// The parts of a multipart/form-data body.
        /// </summary>
        private static List<Part> Multipart(string contentType, byte[] body)
        {
            List<Part> parts = new List<Part>();
            Match b = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)\"?");
            if (!b.Success)
            {
                return parts;
            }
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + b.Groups[1].Value);

            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int headersStart = start + delimiter.Length;
                // "--" after the delimiter ends the body.
                if (headersStart + 1 < body.Length && body[headersStart] == '-' && body[headersStart + 1] == '-')
                {
                    break;
                }
                headersStart += 2;
                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headersStart);
                int next = IndexOf(body, delimiter, headersStart);
                if (headersEnd < 0 || next < 0)
                {
                    break;
                }

                Part part = new Part();
                foreach (string header in Encoding.UTF8.GetString(body, headersStart, headersEnd - headersStart).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (header.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
                    {
                        Match n = Regex.Match(header, "[; ]name=\"([^\"]*)\"");
                        Match f = Regex.Match(header, "filename=\"([^\"]*)\"");
                        part.Name = n.Success ? n.Groups[1].Value : null;
                        part.FileName = f.Success ? f.Groups[1].Value : null;
                    }
                    else if (header.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))
                    {
                        part.ContentType = header.Substring(13).Trim();
                    }
                }

                // The content ends with the "\r\n" before the next delimiter.
                int contentStart = headersEnd + 4;
                int contentEnd = next - 2;
                part.Content = new byte[Math.Max(0, contentEnd - contentStart)];
                Array.Copy(body, contentStart, part.Content, 0, part.Content.Length);
                parts.Add(part);

                start = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private static void Reply(HttpListenerContext context, int code, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = code;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        #endregion

        private static void Log(string message)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
        }
    }
}
