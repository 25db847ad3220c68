/*
 * Reads a log file line by line into one ordered list of typed entries, tags each entry with the
 * most recent GPS angle, and then draws the list as time-strip images or looks entries up by
 * angle. ParseLine must see lines in file order, because GpsLogEntry lines update lastAngle and
 * every later node, rates and speed entry copies it. The two spectragram methods share one layout:
 * a window of at most 192 hours ending at the last matching entry, one pixel column per 20
 * seconds, a band of rows per item, and a strip below for ticks, angles and start and end times.
 * Both drawings use the font, brush and pen fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Globalization;

namespace LogAnalyser
{
    public class LogParser
    {
        private List<LogEntry> log = new List<LogEntry>();
        /// <summary>
        /// -1 marks that no GPS line has been seen yet; GetLog ignores entries still carrying it.
        /// </summary>
        private double lastAngle = -1;
        private Font font = new Font(FontFamily.GenericSansSerif, 15f, FontStyle.Regular, GraphicsUnit.Pixel);
        private Brush b = new SolidBrush(Color.Black);
        private Pen pen = new Pen(new SolidBrush(Color.Black), 2f);

        public bool Parse(FileInfo fi)
        {
            // A missing file adds nothing and still returns true, so the result does not tell
            // whether anything was read.
            if (fi.Exists)
            {
                StreamReader sr = new StreamReader(fi.FullName);
                // Peek returns -1 at end of stream, so every remaining line, blank ones included,
                // goes to ParseLine.
                while (sr.Peek() >= 0)
                {
                    ParseLine(sr.ReadLine());
                }
            }
            return true;
        }

        public void ParseLine(string line)
        {
            // Unlike the entry constructors, this split keeps the clock as one token, so the
            // keyword is at index 2 here. Lines whose first two tokens don't form a timestamp are
            // dropped.
            string[] parts = line.Split(" ".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            {
                DateTime time;
                if (parts.Length > 2 && DateTime.TryParseExact(parts[0] + " " + parts[1], "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out time))
                {
                    // These checks are independent ifs, so one line is tested against every
                    // pattern. Order only matters through lastAngle, which the GPS branch changes
                    // for the lines that follow.
                    if (parts[2] == "Nd" && parts[3] == "1:")
                    {
                        NodeLogEntry nle = new NodeLogEntry(line);
                        log.Add(nle);
                        nle.angle = lastAngle;
                    }
                    if (parts[2] == "New" && parts[3] == "ABpos:")
                    {
                        GpsLogEntry gle = new GpsLogEntry(line);
                        log.Add(gle);
                        lastAngle = gle.getAngle();
                    }
                    if (parts[2] == "SprinklerValues:")
                    {
                        RatesLogEntry rle = new RatesLogEntry(line);
                        rle.angle = lastAngle;
                        log.Add(rle);
                    }
                    if (parts[2].StartsWith("Mode:"))
                    {
                        SpeedLogEntry sle = new SpeedLogEntry(line);
                        sle.angle = lastAngle;
                        log.Add(sle);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a 1×1 bitmap when there are no node entries. Otherwise it draws one column per
        /// 20 seconds with an 8-pixel band per node, green when connected and black when not.
        /// </summary>
        public Bitmap GetNodesSpectragram()
        {
            Bitmap bmp = new Bitmap(1, 1);
            if (log.Any(le => le.GetType() == typeof(NodeLogEntry)))
            {
                int height = 1;
                bool isBounded = false;
                DateTime start = new DateTime();
                DateTime end = new DateTime();
                // List order is treated as time order. end becomes the time of the last node
                // entry, and height comes from that entry's node count, e.g. 12 nodes give 96
                // rows.
                foreach (LogEntry le in log)
                {
                    if (le.GetType() == typeof(NodeLogEntry))
                    {
                        NodeLogEntry nle = (NodeLogEntry)le;
                        height = nle.nodes.Count * 8;
                        end = nle.time;
                    }
                }
                // start becomes the first node entry less than 192 hours (eight days) before end.
                // Older entries therefore get negative columns and are skipped when drawing.
                foreach (LogEntry le in log)
                {
                    if (le.GetType() == typeof(NodeLogEntry))
                    {
                        NodeLogEntry nle = (NodeLogEntry)le;
                        height = nle.nodes.Count * 8;
                        if (!isBounded)
                        if ((end - nle.time).TotalHours < 192d)
                        {
                            start = nle.time;
                            isBounded = true;
                        }
                    }
                }
                if ((end - start).TotalHours > 192d)
                {
                    start = end.AddHours(-192d);
                }
                // A span under one hour is widened backwards to exactly one hour. For example,
                // 3600 s / 20 = 180, plus 1 gives 181 columns, while 192 hours gives 34561.
                if ((end - start).TotalHours < 1d)
                    {
                        start = end.AddHours(-1d);
                    }
                    int width = (int)Math.Floor((end - start).TotalSeconds / 20d) + 1;
                    // The extra 50 columns and 110 rows hold the right-aligned end label and the
                    // tick, time and angle text under the bands.
                    bmp = new Bitmap(width + 50, height + 110);
                    Graphics g = Graphics.FromImage(bmp);
                    g.Clear(Color.White);
                    StringFormat stringFormatCenter = new StringFormat(StringFormatFlags.NoClip);
                    stringFormatCenter.LineAlignment = StringAlignment.Near;
                    stringFormatCenter.Alignment = StringAlignment.Center;
                    StringFormat stringFormatLeft = new StringFormat(StringFormatFlags.NoClip);
                    stringFormatLeft.LineAlignment = StringAlignment.Near;
                    stringFormatLeft.Alignment = StringAlignment.Near;
                    StringFormat stringFormatRight = new StringFormat(StringFormatFlags.NoClip);
                    stringFormatRight.LineAlignment = StringAlignment.Near;
                    stringFormatRight.Alignment = StringAlignment.Far;
                    int lastMinute = -1;
                    foreach (LogEntry le in log)
                    {
                        if (le.GetType() == typeof(NodeLogEntry))
                        {
                            NodeLogEntry nle = (NodeLogEntry)le;
                            // Same 20-second bucketing as width, so entries falling in the same
                            // bucket overwrite the same column and the later one wins.
                            int x = (int)Math.Floor((nle.time - start).TotalSeconds / 20d);
                            if (x >= 0)
                            {
                                foreach (Node n in nle.nodes)
                                {
                                    // Node 1 starts at row 0, node 2 at row 8, and so on.
                                    int y = (n.index - 1) * 8;
                                    {
                                        if (n.connected)
                                        {
                                            bmp.SetPixel(x, y, Color.Green);
                                            bmp.SetPixel(x, y + 1, Color.Green);
                                            bmp.SetPixel(x, y + 2, Color.Green);
                                            bmp.SetPixel(x, y + 3, Color.Green);
                                            bmp.SetPixel(x, y + 4, Color.Green);
                                            bmp.SetPixel(x, y + 5, Color.Green);
                                            bmp.SetPixel(x, y + 6, Color.Green);
                                            bmp.SetPixel(x, y + 7, Color.Green);
                                        }
                                        else
                                        {
                                            bmp.SetPixel(x, y, Color.Black);
                                            bmp.SetPixel(x, y + 1, Color.Black);
                                            bmp.SetPixel(x, y + 2, Color.Black);
                                            bmp.SetPixel(x, y + 3, Color.Black);
                                            bmp.SetPixel(x, y + 4, Color.Black);
                                            bmp.SetPixel(x, y + 5, Color.Black);
                                            bmp.SetPixel(x, y + 6, Color.Black);
                                            bmp.SetPixel(x, y + 7, Color.Black);
                                        }
                                    }
                                }
                                // lastMinute is updated for every drawn entry, so only the first
                                // entry of a minute can draw a tick; several entries in minute 0
                                // still give one hour mark.
                                if (nle.time.Minute != lastMinute)
                                {
                                    // Hour marks get a 12-pixel tick, the HH:mm time and the
                                    // angle, which is stored in radians and shown rounded to whole
                                    // degrees, e.g. 1.5708 shows as 90°. Quarter and half hours
                                    // get 4- and 8-pixel ticks with the angle only.
                                    if (nle.time.Minute == 0)
                                    {
                                        x = (int)Math.Floor((nle.time - start).TotalSeconds / 20d);
                                        g.DrawLine(pen, x, height, x, height + 12);
                                        g.DrawString(nle.time.ToString("HH:mm"), font, b, x, height + 14, stringFormatCenter);
                                        g.DrawString(Math.Round(nle.angle * 180d / Math.PI) + "°", font, b, x, height + 38, stringFormatCenter);
                                    }
                                    if (nle.time.Minute == 15 || nle.time.Minute == 45)
                                    {
                                        x = (int)Math.Floor((nle.time - start).TotalSeconds / 20d);
                                        g.DrawLine(pen, x, height, x, height + 4);
                                        g.DrawString(Math.Round(nle.angle * 180d / Math.PI) + "°", font, b, x, height + 38, stringFormatCenter);
                                    }
                                    if (nle.time.Minute == 30)
                                    {
                                        x = (int)Math.Floor((nle.time - start).TotalSeconds / 20d);
                                        g.DrawLine(pen, x, height, x, height + 8);
                                        g.DrawString(Math.Round(nle.angle * 180d / Math.PI) + "°", font, b, x, height + 38, stringFormatCenter);
                                    }
                                }
                                lastMinute = nle.time.Minute;
                            }
                        }
                    }
                    // End caps: a tick at column 1 with the start time and date below it, and one
                    // at width-1 with the end time and date right-aligned to that column.
                    g.DrawLine(pen, 1, height, 1, height + 17);
                    g.DrawString(start.ToString("HH:mm:ss"), font, b, 0, height + 60);
                    g.DrawString(start.ToShortDateString(), font, b, 0, height + 76);
                    g.DrawLine(pen, width - 1, height, width - 1, height + 17);
                    g.DrawString(end.ToString("HH:mm:ss"), font, b, width, height + 60, stringFormatRight);
                    g.DrawString(end.ToShortDateString(), font, b, width, height + 76, stringFormatRight);
                }
                return bmp;
            }

        /// <summary>
        /// Same layout and window rules as GetNodesSpectragram, but for rates entries, with hlc
        /// rows per value and a blue shade instead of two colours.
        /// </summary>
        public Bitmap GetRatesSpectragram()
        {
            Bitmap bmp = new Bitmap(1, 1);
            if (log.Any(le => le.GetType() == typeof(RatesLogEntry)))
            {
                int height = 1;
                // Rows per rate value; height is the last entry's value count times this, e.g. 40
                // values give 80 rows.
                int hlc = 2;
                bool isBounded = false;
                DateTime start = new DateTime();
                DateTime end = new DateTime();
                foreach (LogEntry le in log)
                {
                    if (le.GetType() == typeof(RatesLogEntry))
                    {
                        RatesLogEntry rle = (RatesLogEntry)le;
                        height = rle.rates.Count * hlc;
                        end = rle.time;
                    }
                }
                foreach (LogEntry le in log)
                {
                    if (le.GetType() == typeof(RatesLogEntry))
                    {
                        RatesLogEntry rle = (RatesLogEntry)le;
                        height = rle.rates.Count * hlc;
                        if (!isBounded)
                            if ((end - rle.time).TotalHours < 192d)
                            {
                                start = rle.time;
                                isBounded = true;
                            }
                    }
                }
                if ((end - start).TotalHours > 192d)
                {
                    start = end.AddHours(-192d);
                }
                if ((end - start).TotalHours < 1d)
                {
                    start = end.AddHours(-1d);
                }
                int width = (int)Math.Floor((end - start).TotalSeconds / 20d) + 1;
                bmp = new Bitmap(width + 50, height + 110);
                Graphics g = Graphics.FromImage(bmp);
                g.Clear(Color.White);
                StringFormat stringFormatCenter = new StringFormat(StringFormatFlags.NoClip);
                stringFormatCenter.LineAlignment = StringAlignment.Near;
                stringFormatCenter.Alignment = StringAlignment.Center;
                StringFormat stringFormatLeft = new StringFormat(StringFormatFlags.NoClip);
                stringFormatLeft.LineAlignment = StringAlignment.Near;
                stringFormatLeft.Alignment = StringAlignment.Near;
                StringFormat stringFormatRight = new StringFormat(StringFormatFlags.NoClip);
                stringFormatRight.LineAlignment = StringAlignment.Near;
                stringFormatRight.Alignment = StringAlignment.Far;
                int lastMinute = -1;
                foreach (LogEntry le in log)
                {
                    if (le.GetType() == typeof(RatesLogEntry))
                    {
                        RatesLogEntry rle = (RatesLogEntry)le;
                        int x = (int)Math.Floor((rle.time - start).TotalSeconds / 20d);
                        if (x >= 0)
                        {
                            int index = 1;
                            foreach (double r in rle.rates)
                            {
                                int y = (index - 1) * hlc;
                                // Shade scales the value against 10000: 0 gives 254 (almost
                                // white), 5000 gives 127, and 10000 gives 0 (pure blue). Red and
                                // green share the level while blue stays 255.
                                int gray = (int)((1d - r / 10000d) * 254d);
                                Color c = Color.FromArgb(gray, gray, 255);
                                for (int hl = 0; hl < hlc; hl++)
                                {
                                    bmp.SetPixel(x, y + hl, c);
                                }
                                index++;
                            }
                            if (rle.time.Minute != lastMinute)
                            {
                                if (rle.time.Minute == 0)
                                {
                                    x = (int)Math.Floor((rle.time - start).TotalSeconds / 20d);
                                    g.DrawLine(pen, x, height, x, height + 12);
                                    g.DrawString(rle.time.ToString("HH:mm"), font, b, x, height + 14, stringFormatCenter);
                                    g.DrawString(Math.Round(rle.angle * 180d / Math.PI) + "°", font, b, x, height + 38, stringFormatCenter);
                                }
                                if (rle.time.Minute == 15 || rle.time.Minute == 45)
                                {
                                    x = (int)Math.Floor((rle.time - start).TotalSeconds / 20d);
                                    g.DrawLine(pen, x, height, x, height + 4);
                                    g.DrawString(Math.Round(rle.angle * 180d / Math.PI) + "°", font, b, x, height + 38, stringFormatCenter);
                                }
                                if (rle.time.Minute == 30)
                                {
                                    x = (int)Math.Floor((rle.time - start).TotalSeconds / 20d);
                                    g.DrawLine(pen, x, height, x, height + 8);
                                    g.DrawString(Math.Round(rle.angle * 180d / Math.PI) + "°", font, b, x, height + 38, stringFormatCenter);
                                }
                            }
                            lastMinute = rle.time.Minute;
                        }
                    }
                }
                g.DrawLine(pen, 1, height, 1, height + 17);
                g.DrawString(start.ToString("HH:mm:ss"), font, b, 0, height + 60);
                g.DrawString(start.ToShortDateString(), font, b, 0, height + 76);
                g.DrawLine(pen, width - 1, height, width - 1, height + 17);
                g.DrawString(end.ToString("HH:mm:ss"), font, b, width, height + 60, stringFormatRight);
                g.DrawString(end.ToShortDateString(), font, b, width, height + 76, stringFormatRight);
            }
            return bmp;
        }

        /// <summary>
        /// Finds the rates entry whose tagged angle is nearest the given angle, with no tolerance
        /// and without skipping entries tagged -1. On a tie the earliest entry wins, because only a
        /// strictly smaller difference replaces the current best.
        /// </summary>
        public RatesLogEntry GetRateLog(double angle)
        {
            // 9e+99 is larger than any real angle difference, so the first candidate always takes
            // over.
            double minDif = 9e+99;
            int index = -1;
            for (int i = 0; i < log.Count; i++)
            {
                LogEntry le = log[i];
                if (le.GetType() == typeof(RatesLogEntry))
                {
                    RatesLogEntry rle = (RatesLogEntry)le;
                    double dif = angle - rle.angle;
                    if (Math.Abs(dif) < minDif)
                    {
                        index = i;
                        minDif = Math.Abs(dif);
                    }
                }
            }
            if (index != -1)
            {
                return (RatesLogEntry)log[index];
            }
            return new RatesLogEntry("");
        }

        /// <summary>
        /// Matches only entries whose runtime type is exactly T, so subclasses don't count, and
        /// skips entries tagged -1. The best match is accepted only within one degree (π/180 ≈
        /// 0.01745 rad); otherwise the result is default(T), which is null for the entry classes.
        /// </summary>
        public T GetLog<T>(double angle)
        {
            double minDif = 9e+99;
            int index = -1;
            for (int i = 0; i < log.Count; i++)
            {
                LogEntry le = log[i];
                if (le.GetType() == typeof(T))
                {
                    double dif = angle - le.angle;
                    if (le.angle != -1 && Math.Abs(dif) < minDif)
                    {
                        index = i;
                        minDif = Math.Abs(dif);
                    }
                }
            }
            if (index != -1 && minDif < 1d * Math.PI / 180)
            {
                // The entry's runtime type already equals T, so this yields the same object and
                // not a converted copy.
                return (T)Convert.ChangeType(log[index], typeof(T));
            }
            return default(T);
        }
    }
}
