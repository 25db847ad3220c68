/*
 * Models one node: its MAC, distance from A, PWM timing, packet counters, sprinkler groups and
 * feature list, plus a smoothed GPS position. Positions fed to AddToGpsPositionArray are aged out
 * after ten seconds, capped at the three most recent and averaged while skipping zero coordinates,
 * and GpsPosition returns that average. AppendData and LoadFromXML write and read the same element
 * names, with each sprinkler group handled by SprinklerGroup itself. Browsable(false) keeps the
 * acknowledgement flags and GPS position out of property-grid views.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.GIS;

namespace TALVIDEX.VRI
{
    public class Node
    {
        /// <summary>
        /// Cap on samples averaged; with 3, adding a fourth position drops the oldest.
        /// </summary>
        private const int MAX_POINTS_IN_AVERAGE = 3;
        /// <summary>
        /// Stored positions whose time is 10 seconds or more before now are discarded on the next
        /// add.
        /// </summary>
        private const int MAX_POSITION_AGE = 10;  // seconds

        /// <summary>
        /// Recomputed from gpsPosArray on every AddToGpsPositionArray call.
        /// </summary>
        private TALVIDEX.Common.GIS.Objects.Point averageGpsPosition;
        private MAC mac = new MAC();
        private double distanceFromA = 0.0;
        private int packetsAcked = 0;
        private int packetsTotal = 0;
        private List<TALVIDEX.Common.GIS.Objects.Point> gpsPosArray = new List<TALVIDEX.Common.GIS.Objects.Point>();

        // Public available structures
        public List<SprinklerGroup> sprinklerGroups = new List<SprinklerGroup>();
        public List<NodeFeature> features = new List<NodeFeature>();

        public Node()
        {
            // The lists are already empty from their initialisers; the node then starts with
            // ValveControl as its only feature and all four acknowledgement flags set.
            sprinklerGroups.Clear();
            features.Clear();
            features.Add(NodeFeature.ValveControl);
            AckStatus = AckGps = AckRate = AckFreq = true;
        }

        /// <summary>
        /// Returns the live list, not a copy, so a caller's changes alter this node's groups and
        /// what AppendData writes.
        /// </summary>
        public List<SprinklerGroup> GetSprinklers()
        {
            return sprinklerGroups;
        }

        public List<NodeFeature> GetFeatures()
        {
            return features;
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_Text")]
        [GlobalProperty("NodeVRI_GPA_Text")]
        public string Text
        {
            get
            {
                // Example: Number 3 and DistanceFromA 12.34 give "Node 3: 12.3".
                return "Node " + Number + ": " + Math.Round(DistanceFromA, 1);
            }
            // Writes are accepted and ignored, since the text is derived from Number and
            // DistanceFromA.
            set
            {
                // no-op
            }
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_MAC")]
        [GlobalProperty("NodeVRI_GPA_MAC")]
        public string MAC
        {
            get
            {
                return mac.ToString();
            }
            set
            {
                mac.setMAC(value);
            }
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_Features")]
        [GlobalProperty("NodeVRI_GPA_Features")]
        public List<NodeFeature> Features
        {
            get
            {
                return features;
            }
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_DistanceFromA")]
        [GlobalProperty("NodeVRI_GPA_DistanceFromA")]
        public double DistanceFromA
        {
            get { return distanceFromA; }
            set { distanceFromA = value; }
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_PwmFrequency")]
        [GlobalProperty("NodeVRI_GPA_PwmFrequency")]
        public double PwmFrequency
        {
            get;
            set;
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_PwmPeriod")]
        [GlobalProperty("NodeVRI_GPA_PwmPeriod")]
        public UInt16 PwmPeriod
        {
            // Period is 1 / PwmFrequency seconds, capped at 600, scaled by 10 and truncated.
            // Example: 0.5 Hz gives 2 s, sent as 20; 0 Hz gives infinity, capped to 6000; 25 Hz
            // gives 0.04 s, scaled to 0.4, which truncates to 0.
            get
            {
                double periodToSend = 1.0 / this.PwmFrequency;
                if (periodToSend > 600.0)
                {
                    periodToSend = 600.0;    // make sure we are not going above the max that will overflow the int
                }
                return ((UInt16)(periodToSend * 10));
            }
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_PacketsFailed")]
        [GlobalProperty("NodeVRI_GPA_PacketsFailed")]
        public int PacketsAcked
        {
            get { return packetsAcked; }
            set { packetsAcked = value; }
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_PacketsTotal")]
        [GlobalProperty("NodeVRI_GPA_PacketsTotal")]
        public int PacketsTotal
        {
            get { return packetsTotal; }
            set { packetsTotal = value; }
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_Voltage")]
        [GlobalProperty("NodeVRI_GPA_Voltage")]
        public double Voltage
        {
            get;
            set;
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_Available")]
        [GlobalProperty("NodeVRI_GPA_Available")]
        public bool Available
        {
            get;
            set;
        }

        [GlobalCategory("GCA__General")]
        [GlobalDescription("NodeVRI_GDA_Number")]
        [GlobalProperty("NodeVRI_GPA_Number")]
        public int Number
        {
            get;
            set;
        }
        
        [System.ComponentModel.Browsable(false)]
        public bool AckRate
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public bool AckFreq
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public bool AckGps
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public bool AckStatus
        {
            get;
            set;
        }

        public bool FindFeature(NodeFeature feature)
        {
            // Linear scan that returns on the first match, so duplicate entries do not change the
            // result.
            foreach (var item in features)
            {
                if (item == feature)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddToGpsPositionArray(TALVIDEX.Common.GIS.Objects.Point pt)
        {
            // Survivors go into a new list because removing from gpsPosArray inside the foreach
            // would invalidate its enumerator.
            List<TALVIDEX.Common.GIS.Objects.Point> check = new List<TALVIDEX.Common.GIS.Objects.Point>();
            // first clean up any old points
            foreach (var item in gpsPosArray)
            {
                // Point times are compared directly with DateTime.Now, so they are expected to be
                // local times.
                if ((DateTime.Now - item.time).TotalSeconds < MAX_POSITION_AGE)
                {
                    check.Add(item);
                }
            }
            gpsPosArray = check;

            // The new point gets no age check of its own; points are appended in order, so index 0
            // is the oldest one dropped when the cap is exceeded.
            gpsPosArray.Add(pt);
            if (gpsPosArray.Count > MAX_POINTS_IN_AVERAGE)
            {
                gpsPosArray.RemoveAt(0);
            }

            // take the average;
            averageGpsPosition = AveragePos(gpsPosArray);
        }

        [System.ComponentModel.Browsable(false)]
        public TALVIDEX.Common.GIS.Objects.Point GpsPosition
        {
            get
            {
                return averageGpsPosition;
            }
        }
        private TALVIDEX.Common.GIS.Objects.Point AveragePos(List<TALVIDEX.Common.GIS.Objects.Point> pts)
        {
            double x = 0, y = 0, z = 0;
            int nonZeroCount = 0;
            foreach (var item in pts)
            {
                // A point counts only when both Easting and Northing are non-zero; Altitude is not
                // checked. Example: (100, 200), (0, 50) and (110, 210) average to (105, 205).
                if (item.Easting != 0 && item.Northing != 0)
                {
                    x += item.Easting;
                    y += item.Northing;
                    z += item.Altitude;
                    ++nonZeroCount;
                }
            }
            TALVIDEX.Common.GIS.Objects.Point averagePoint = new TALVIDEX.Common.GIS.Objects.Point();
            // With no usable points the result is a new Point left at its defaults.
            if (nonZeroCount > 0)
            {
                averagePoint.Easting = x / nonZeroCount;
                averagePoint.Northing = y / nonZeroCount;
                averagePoint.Altitude = z / nonZeroCount;
            }
            return averagePoint;
        }

        // Method to retrieve mac class from node class
        public MAC GetMAC()
        {
            return mac;
        }

        // Xml
        public void AppendData(XmlDocument doc, XmlElement parent)
        {
            // Writes macAddress, distanceFromA, one channel per sprinkler group, then one feature
            // element per feature name, matching what LoadFromXML reads.
            XmlElement ele = doc.CreateElement("macAddress");
            ele.InnerText = this.MAC.ToString();
            parent.AppendChild(ele);

            ele = doc.CreateElement("distanceFromA");
            // Written in the current culture and read back by Double.Parse in the current culture,
            // so a file moved between cultures with different decimal separators may not reload
            // the same value.
            ele.InnerText = this.DistanceFromA.ToString();
            parent.AppendChild(ele);

            for (int i = 0; i < this.sprinklerGroups.Count; i++)
            {
                XmlElement ele2 = doc.CreateElement("channel");
                // A null group still yields an empty channel element; on load only
                // channel/sprinklerGroup children create groups, so an empty channel adds none.
                if (this.sprinklerGroups[i] != null)
                {
                    this.sprinklerGroups[i].AppendData(doc, ele2);
                }

                parent.AppendChild(ele2);
            }

            foreach (var item in this.features)
            {
                XmlElement ele2 = doc.CreateElement("feature");
                ele2.InnerText = item.ToString();
                parent.AppendChild(ele2);
            }
        }

        public void LoadFromXML(XmlNode node)
        {
            // Any exception, such as a malformed distance, ends loading silently: values set
            // before it keep their new contents and the rest keep their old ones.
            try
            {
                XmlNode ele = node.SelectSingleNode("macAddress");
                if (ele != null)
                {
                    this.MAC = ele.InnerText;
                }

                ele = node.SelectSingleNode("distanceFromA");
                if (ele != null)
                {
                    this.DistanceFromA = Double.Parse(ele.InnerText);
                }

                // Groups are appended to the existing list, which is not cleared first, while
                // features below are replaced.
                foreach (XmlNode node2 in node.SelectNodes("channel/sprinklerGroup"))
                {
                    SprinklerGroup group = new SprinklerGroup();
                    group.LoadFromXML(node2);
                    sprinklerGroups.Add(group);
                }

                int i = 0;
                // Clearing removes the constructor's default ValveControl, so XML with no feature
                // elements leaves the node with no features.
                features.Clear();
                foreach (XmlNode node2 in node.SelectNodes("feature"))
                {
                    if (node2 != null)
                    {
                        string str = node2.InnerText;
                        // Each name is matched against every NodeFeature value; an unknown name
                        // adds nothing, and a name listed twice is added twice.
                        foreach (var item in Common.Utilities.GetEnumValues(typeof(NodeFeature)))
                        {
                            if (item.ToString() == str)
                            {
                                features.Add((NodeFeature)item);
                            }
                        }
                    }
                    ++i;
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
