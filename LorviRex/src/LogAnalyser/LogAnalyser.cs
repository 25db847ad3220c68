/*
 * Turns single timestamped log lines into typed entries. Each constructor first reads the leading
 * date and time into the inherited time field. It then re-splits the line on more separators, so
 * the clock's colons break into extra tokens and the first word after the timestamp lands at token
 * 4. NodeLogEntry collects per-node connection flags, RatesLogEntry collects a list of numbers,
 * and SpeedLogEntry scales one value. Lines without the expected keywords keep the defaults, and
 * LogParser sets the inherited angle afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace LogAnalyser
{
    public class Node
    {
        /// <summary>
        /// One-based position of the node within its line, counted while parsing and not read from
        /// the text.
        /// </summary>
        public int index;
        public bool connected;
    }

    public class NodeLogEntry : LogEntry
    {
        public List<Node> nodes = new List<Node>();

        public NodeLogEntry(string line)
        {
            string[] parts = line.Split(" ".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            time = DateTime.ParseExact(parts[0] + " " + parts[1], "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // Splitting on colons too turns HH:mm:ss.fff into three tokens, so tokens 0 to 3 are
            // the timestamp and flags start at token 6. A flag then repeats every third token,
            // e.g. tokens 6, 9 and 12 give nodes 1, 2 and 3.
            parts = line.Split(" :,".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            int i = 1;
            for (int pos = 6; pos < parts.Length; pos += 3)
            {
                Node n = new Node();
                n.index = i;
                // A flag other than Y or N leaves connected at its default false, yet the node is
                // still added and counted.
                if (parts[pos] == "Y")
                {
                    n.connected = true;
                }
                else if (parts[pos] == "N")
                {
                    n.connected = false;
                }
                nodes.Add(n);
                i++;
            }
        }
    }

    public class RatesLogEntry : LogEntry
    {
        public List<double> rates = new List<double>();
        public RatesLogEntry(string line)
        {
            string[] parts = line.Split(" ".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            time = DateTime.ParseExact(parts[0] + " " + parts[1], "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            parts = line.Split(" :,".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 5)
            {
                try
                {
                    // The colon after the keyword is a separator here, so the bare word is
                    // compared. Tokens that Double.TryParse rejects under the current culture are
                    // skipped, so the list can be shorter than the line's values.
                    if (parts[4] == "SprinklerValues")
                    {
                        rates.Clear();
                        for (int i = 5; i < parts.Length; i++)
                        {
                            double r;
                            if (Double.TryParse(parts[i], out r))
                                rates.Add(r);
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        public List<double> getRates()
        {
            return rates;
        }
    }

    public class SpeedLogEntry : LogEntry
    {
        public double speed = 1.0;
        public SpeedLogEntry(string line)
        {
            string[] parts = line.Split(" ".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            time = DateTime.ParseExact(parts[0] + " " + parts[1], "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            parts = line.Split(" :,/".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 6)
            {
                try
                {
                    double s;
                    if (parts[4] == "Mode" && parts[6] == "Speed" && double.TryParse(parts[7], out s))
                    {
                        // The value at token 7 is divided by 60000, e.g. 120000 gives 2.0. A line
                        // without Mode and Speed at tokens 4 and 6 keeps the default 1.0.
                        speed = s / 60000.0;
                    }
                }
                catch (Exception) { }
            }
        }

        public double getSpeed()
        {
            return speed;
        }
    }
}
