/*
 * Exercises the shared utility code against the file formats and services the applications depend
 * on. The zip tests overwrite an archive's first byte, as the saving code does, and confirm the
 * archive still reads back or extracts; the safe writer's backup and temporary files are checked
 * along the way. Angle normalisation and number parsing are pinned with worked values. A log is
 * written by the trace listener in two sessions at different levels and then parsed as the log
 * analyser does. An FTP client is run against a local Python server in both transfer modes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TALVIDEX.Common;
using TALVIDEX.Common.FTPClient;
using Xunit;
using static Tests.TestHelpers;

namespace Tests
{
    public class CommonUtilitiesTests
    {
        [Fact]
        public void DefinitionZipWithOverwrittenFirstByteReadsBack()
        {
            string dir = NewTempDir();
            string path = Path.Combine(dir, "definition.vridef");

            // As DefinitionManager.SaveDefinitionFile writes it.
            byte[] bytes = Utilities.GetBytesForZippedFile("definition.json", "{\"version\":3}");
            // The archive begins with the zip signature's 'P', and the readers below must cope
            // with that byte replaced.
            Assert.Equal((byte)'P', bytes[0]);
            bytes[0] = (byte)'S';
            Assert.True(Utilities.WriteSafelyToFile(path, bytes, true));
            // The altered byte reaches disk unchanged, so tolerating it is left to the reader.
            Assert.Equal((byte)'S', File.ReadAllBytes(path)[0]);

            byte[] json = Utilities.GetZippedFileContents(path, "definition.json");
            Assert.Equal("{\"version\":3}", Encoding.ASCII.GetString(json));
            // A missing entry gives null rather than an exception.
            Assert.Null(Utilities.GetZippedFileContents(path, "other.json"));

            // A second write keeps the previous file as ".o", the controller's fallback.
            bytes = Utilities.GetBytesForZippedFile("definition.json", "{\"version\":4}");
            bytes[0] = (byte)'S';
            Assert.True(Utilities.WriteSafelyToFile(path, bytes, true));
            Assert.Equal("{\"version\":4}", Encoding.ASCII.GetString(Utilities.GetZippedFileContents(path, "definition.json")));
            Assert.Equal("{\"version\":3}", Encoding.ASCII.GetString(Utilities.GetZippedFileContents(path + ".o", "definition.json")));
            // No temporary file is left behind once the write completes.
            Assert.False(File.Exists(path + ".tmp"));
        }

        [Fact]
        public void PlanZipsWithOverwrittenFirstByteExtract()
        {
            string dir = NewTempDir();
            string plan = Path.Combine(dir, "North.vri");
            Directory.CreateDirectory(Path.Combine(plan, "images"));
            File.WriteAllText(Path.Combine(plan, "plan.geojson"), "{\"type\":\"FeatureCollection\"}");
            File.WriteAllText(Path.Combine(plan, "sync2"), "5");
            File.WriteAllText(Path.Combine(plan, "images", "preview.txt"), "p");

            // A saved .vri plan (frmUploadVRIPlan): the whole folder, first byte 'Q'.
            string vri = Path.Combine(dir, "saved.vri");
            Assert.True(Utilities.ZipDirectory(plan, vri, ""));
            // The first byte is rewritten in place through an open stream, which leaves the rest
            // of the archive as ZipDirectory wrote it; disposing the writer closes the file before
            // extraction.
            using (BinaryWriter bw = new BinaryWriter(File.Open(vri, FileMode.Open)))
            {
                bw.BaseStream.Position = 0L;
                bw.Write((byte)81);
            }
            string outDir = Path.Combine(dir, "out1");
            Utilities.ExtractZipFile(vri, outDir, "");
            Assert.Equal("{\"type\":\"FeatureCollection\"}", File.ReadAllText(Path.Combine(outDir, "plan.geojson")));
            // Nested folders are recreated on extraction.
            Assert.Equal("p", File.ReadAllText(Path.Combine(outDir, "images", "preview.txt")));

            // A packaged plan (JsonApplicationPlan.GetBytesPackaged): marker files and
            // sub-folders left out, first byte 'R'.
            MemoryStream ms = Utilities.ZipDirectoryToStream(new DirectoryInfo(plan), "", new string[] { "sync", "sync2", "deleted" }, false);
            // ToArray copies the whole stream whatever its position, so the stream can be closed
            // straight after.
            byte[] packaged = ms.ToArray();
            ms.Close();
            packaged[0] = (byte)'R';
            string packagedPath = Path.Combine(dir, "packaged.zip");
            File.WriteAllBytes(packagedPath, packaged);
            outDir = Path.Combine(dir, "out2");
            Utilities.ExtractZipFile(packagedPath, outDir, "");
            // Only plan.geojson remains: sync2 is one of the excluded names, and neither the
            // images folder nor its file appears.
            Assert.Equal(new[] { "plan.geojson" }, Directory.GetFileSystemEntries(outDir).Select(Path.GetFileName).ToArray());
        }

        [Fact]
        public void AnglesAndTypedNumbers()
        {
            // NormalizeAngle maps into [0, 2π): -π/2 gains 2π and becomes 3π/2, and 5π loses 4π
            // and becomes π; these are compared to 12 decimal places.
            Assert.Equal(1.5 * Math.PI, Utilities.NormalizeAngle(-0.5 * Math.PI), 12);
            Assert.Equal(Math.PI, Utilities.NormalizeAngle(5 * Math.PI), 12);
            // 2π itself maps to 0, so the upper end of the range is open.
            Assert.Equal(0, Utilities.NormalizeAngle(2 * Math.PI), 12);

            double v;
            // Surrounding spaces are ignored and a comma is accepted as the decimal separator, so
            // " 1,5 " reads as 1.5, and the period form works as well.
            Assert.True(Utilities.GetDoubleFromString(" 1,5 ", out v));
            Assert.Equal(1.5, v);
            Assert.True(Utilities.GetDoubleFromString("2.25", out v));
            Assert.Equal(2.25, v);
            // Unparseable text returns false rather than throwing.
            Assert.False(Utilities.GetDoubleFromString("abc", out v));
        }

        [Fact]
        public void LogLinesAreReadByLogAnalyserAndTheVrlImport()
        {
            string dir = NewTempDir();
            string logPath = Path.Combine(dir, "VRIController.vrl");
            // The first session logs at Debug, so all of its entries are kept.
            using (LoggingTraceListener listener = new LoggingTraceListener(logPath, LoggingTraceListener.LogLevel.Debug))
            {
                // The level given to the constructor shows up in the static Level.
                Assert.True(LoggingTraceListener.Level >= LoggingTraceListener.LogLevel.DEBUG);
                // As TALVIDEX.VRI.Logger.Add hands them on: the level name is the category.
                listener.WriteLine("New ABpos: AE:100.5 AN:200.5 BE:100.5 BN:300.5", LoggingTraceListener.LogLevel.Info.ToString());
                listener.WriteLine("SprinklerValues: 10,20.5,30", LoggingTraceListener.LogLevel.Critical.ToString());
                listener.WriteLine("Nd 1: Y, Nd 2: N, ", LoggingTraceListener.LogLevel.Debug.ToString());
                // The message contains a line break, and every stored line must still begin with a
                // timestamp for the parsing loop below.
                listener.WriteLine("Exception: first\r\n   at second", LoggingTraceListener.LogLevel.ERROR.ToString());
            }
            // The second session appends to the same file at Info level, so its Debug-level TCP
            // line is dropped.
            using (LoggingTraceListener listener = new LoggingTraceListener(logPath, LoggingTraceListener.LogLevel.Info))
            {
                listener.WriteLine("State:Running Nodes:2", LoggingTraceListener.LogLevel.Info.ToString());
                listener.WriteLine("Mode:Run Speed:30000/60000", LoggingTraceListener.LogLevel.Info.ToString());
                listener.WriteLine("TCP COMMAND RCVD: GET x", LoggingTraceListener.LogLevel.Debug.ToString());
                listener.WriteLine("Unknown command: y", LoggingTraceListener.LogLevel.Error.ToString());
            }

            string[] lines = File.ReadAllLines(logPath);
            // There are eight lines in all, and the entry at index 5 is the second session's
            // first, so the first session's output fills indexes 0 to 4.
            Assert.Equal(8, lines.Length);
            Assert.DoesNotContain(lines, l => l.Contains("TCP COMMAND"));
            // The .vrl import parses the first two fields of every line with this exact format.
            foreach (string line in lines)
            {
                string[] items = line.Split(' ');
                // ParseExact throws on any line whose first two space-separated fields are not a
                // timestamp in this format, which fails the test.
                DateTime.ParseExact(items[0] + " " + items[1], "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            Assert.EndsWith(" State:Running Nodes:2", lines[5]);

            // LogAnalyser finds each entry at the arm's angle (A to B: north) and draws them.
            LogAnalyser.LogParser parser = new LogAnalyser.LogParser();
            Assert.True(parser.Parse(new FileInfo(logPath)));
            // The rates come from the Critical "SprinklerValues: 10,20.5,30" line.
            Assert.Equal(new[] { 10, 20.5, 30 }, parser.GetRateLog(Math.PI / 2).getRates());
            // "Nd 1: Y, Nd 2: N" gives connected as true, then false.
            Assert.Equal(new[] { true, false }, parser.GetLog<LogAnalyser.NodeLogEntry>(Math.PI / 2).nodes.Select(n => n.connected).ToArray());
            // "Speed:30000/60000" gives 30000 / 60000 = 0.5.
            Assert.Equal(0.5, parser.GetLog<LogAnalyser.SpeedLogEntry>(Math.PI / 2).getSpeed(), 6);
            // Angle 0 points east while the arm lies north, so no entry is found there.
            Assert.Null(parser.GetLog<LogAnalyser.NodeLogEntry>(0));
            using (var bmp = parser.GetNodesSpectragram())
                Assert.Equal(2 * 8 + 110, bmp.Height);
            using (var bmp = parser.GetRatesSpectragram())
                Assert.True(bmp.Width > 50);

            // A log with rates but no node entries has no node bitmap to draw.
            string ratesPath = Path.Combine(dir, "rates.vrl");
            // Dropping the "Nd 1" line leaves a log with no node entries; GetNodesSpectragram then
            // returns a one-pixel-wide bitmap rather than null.
            File.WriteAllLines(ratesPath, lines.Where(l => !l.Contains("Nd 1")));
            parser = new LogAnalyser.LogParser();
            Assert.True(parser.Parse(new FileInfo(ratesPath)));
            using (var bmp = parser.GetNodesSpectragram())
                Assert.Equal(1, bmp.Width);
        }

        [Fact]
        public void FtpConnectionListsALocalServer()
        {
            // A pyftpdlib server (Debian package python3-pyftpdlib) on 127.0.0.1.
            string root = NewTempDir();
            Directory.CreateDirectory(Path.Combine(root, "Plans"));
            File.WriteAllText(Path.Combine(root, "Plans", "North.vri"), "");
            File.WriteAllText(Path.Combine(root, "Plans", "full.vri"), "data");
            File.WriteAllText(Path.Combine(root, "my plan.vri"), "");
            // The script sits beside the served folder, not inside it, so it never appears in the
            // listings.
            string script = Path.Combine(root, "..", Path.GetFileName(root) + ".py");
            // Binding port 0 lets the system choose a free port, which the script prints as its
            // first line of output for the test to read.
            File.WriteAllText(script,
                "import sys\n" +
                "from pyftpdlib.authorizers import DummyAuthorizer\n" +
                "from pyftpdlib.handlers import FTPHandler\n" +
                "from pyftpdlib.servers import FTPServer\n" +
                "a = DummyAuthorizer()\n" +
                "a.add_user('user', 'secret', sys.argv[1], perm='elr')\n" +
                "FTPHandler.authorizer = a\n" +
                "s = FTPServer(('127.0.0.1', 0), FTPHandler)\n" +
                "print(s.address[1], flush=True)\n" +
                "s.serve_forever()\n");
            // Python is started directly, without a shell, with standard output redirected so the
            // port can be read.
            ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3", "\"" + script + "\" \"" + root + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            Process server = Process.Start(psi);
            try
            {
                // Standard error is drained asynchronously and discarded so the server cannot
                // stall on a full error pipe.
                server.ErrorDataReceived += (s, e) => { };
                server.BeginErrorReadLine();
                string portLine = server.StandardOutput.ReadLine();
                // ReadLine returns null at end of stream, which means the server exited before
                // printing a port.
                Assert.True(portLine != null, "python3-pyftpdlib is needed for this test");
                int port = int.Parse(portLine);

                // Passive and active transfers must produce the same listings.
                foreach (FTPMode mode in new[] { FTPMode.PASV, FTPMode.Active })
                {
                    FTPConnection ftp = new FTPConnection();
                    ftp.Open("127.0.0.1", port, "user", "secret", mode);
                    // Fields from 8 on make the name, as the upload forms join them.
                    ArrayList rows = ftp.XDir("0", 4);
                    // With these XDir arguments, the root listing holds only "my plan.vri" and not
                    // the Plans folder; joining fields 8 onward with spaces restores the space in
                    // the name.
                    Assert.Equal(new[] { "my plan.vri" }, rows.Cast<ArrayList>().Select(r => string.Join(" ", r.ToArray().Skip(8))).ToArray());
                    ftp.SetCurrentDirectory("Plans");
                    rows = ftp.XDir("0", 4);
                    // Inside Plans only North.vri is listed, not full.vri.
                    Assert.Equal(new[] { "North.vri" }, rows.Cast<ArrayList>().Select(r => string.Join(" ", r.ToArray().Skip(8))).ToArray());
                    ftp.Close();
                }

                FTPConnection bad = new FTPConnection();
                // A wrong password makes Open throw a WebException or a subclass of it.
                Assert.ThrowsAny<System.Net.WebException>(() => bad.Open("127.0.0.1", port, "user", "wrong", FTPMode.PASV));
            }
            finally
            {
                // Killing the server in finally stops it even when an assertion fails, and
                // WaitForExit waits until the process has actually ended.
                server.Kill();
                server.WaitForExit();
            }
        }
    }
}
