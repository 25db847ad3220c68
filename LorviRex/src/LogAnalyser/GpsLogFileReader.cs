/*
 * Parses one GPS log line into a timestamp and the easting and northing of two points, A and B,
 * and gives the bearing from A to B.
 */
using System;
using System.Linq;

namespace LogAnalyser
{
    public class GpsLogEntry : LogEntry
    {
        public double AEasting;
        public double ANorthing;
        public double BEasting;
        public double BNorthing;

        public GpsLogEntry(string line)
        {
            string[] sp = line.Split(" ".ToArray(), StringSplitOptions.RemoveEmptyEntries);

            this.time =
            DateTime.ParseExact(sp[0] + " " + sp[1], "yyyy-MM-dd HH:mm:ss.fff",
            System.Globalization.CultureInfo.InvariantCulture);

            // The line is split on spaces, colons and commas, and tokens 7, 9, 11 and 13 hold the
            // coordinates. Shorter lines leave them zero, and a parse failure keeps any fields
            // already set.
            string[] pa = line.Split(" :,".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            if (pa.Length > 13)
            {
                try
                {
                    AEasting = double.Parse(pa[7]);
                    ANorthing = double.Parse(pa[9]);
                    BEasting = double.Parse(pa[11]);
                    BNorthing = double.Parse(pa[13]);
                }
                catch (Exception)
                { }
            }
        }

        public double getAngle()
        {
            // The angle is measured from east, counterclockwise, and shifted into 0 to 2π: B due
            // north of A gives π/2.
            double ang = Math.Atan2(BNorthing - ANorthing, BEasting - AEasting);
            if (ang < 0)
                ang += Math.PI * 2.0;
            return ang;
        }
    }

    public class LogEntry
    {
        public DateTime time;
        public double angle;
    }
}
