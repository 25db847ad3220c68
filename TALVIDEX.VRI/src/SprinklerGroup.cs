/*
 * Gathers SprinklerGeneric objects into one unit whose displayed values are derived from its
 * members: total flow, mean offsets and a combined spray radius across the X extent. Point
 * generation and XML saving pass the same base point, span angle or parent element to each
 * sprinkler in list order. The list is a public field and Get() returns it directly, so callers
 * share the same instance, and reading SprayRadius reorders it in place. LoadFromXML replaces the
 * contents with sprinklers rebuilt from sprinklerGeneric children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Localiser;

namespace TALVIDEX.VRI
{
    public class SprinklerGroup
    {
        public List<SprinklerGeneric> sprinklers = new List<SprinklerGeneric>();
        bool visible = true;

        public SprinklerGroup()
        {
            // Only ApplicationValue gets a starting value here; the other auto-properties begin at
            // their type defaults.
            ApplicationValue = 10000;
        }

        public override string ToString()
        {
            return string.Format("Group ({0} spks)", sprinklers.Count);
        }

        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SprinklerGroupVRI_GDA_Text")]
        [GlobalPropertyAttribute("SprinklerGroupVRI_GPA_Text")]
        public string Text
        {
            get
            {
                return this.ToString();
            }
        }

        /// <summary>
        /// Half the width from the left edge of the first sprinkler's coverage to the right edge of
        /// the last, after sorting by X offset. X −5 radius 3 and X 5 radius 4 give (5 − (−5) + 3 +
        /// 4) / 2 = 8.5; an empty group gives 0.
        /// </summary>
        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SprinklerGroupVRI_GDA_SprayRadius")]
        [GlobalPropertyAttribute("SprinklerGroupVRI_GPA_SprayRadius")]
        public double SprayRadius
        {
            get
            {
                double val = 0;
                if (sprinklers.Count > 0)
                {
                    // Sorting reorders the shared list itself, which later index-based calls such
                    // as Get(int) and Remove(int) will see.
                    sprinklers.Sort(SprinklerGeneric.PositionComparison);

                    SprinklerGeneric firstSp = sprinklers[0];
                    SprinklerGeneric lastSp = sprinklers[sprinklers.Count - 1];

                    val = ((lastSp.XOffset - firstSp.XOffset + (firstSp.SprayRadius+lastSp.SprayRadius)) / 2.0);
                }
                return val;
            }
        }

        /// <summary>
        /// Mean of the members' X offsets; with no sprinklers this is 0.0 / 0, which evaluates to
        /// NaN rather than throwing.
        /// </summary>
        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SprinklerGroupVRI_GDA_XOffset")]
        [GlobalPropertyAttribute("SprinklerGroupVRI_GPA_XOffset")]
        public double XOffset
        {
            get
            {
                double tot = 0;
                int count = 0;
                foreach (SprinklerGeneric sp in sprinklers)
                {
                    tot += sp.XOffset;
                    ++count;
                }
                return tot / count;
            }
        }

        /// <summary>
        /// Same averaging over Y offsets, also NaN for an empty group.
        /// </summary>
        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SprinklerGroupVRI_GDA_YOffset")]
        [GlobalPropertyAttribute("SprinklerGroupVRI_GPA_YOffset")]
        public double YOffset
        {
            get
            {
                double tot = 0;
                int count = 0;
                foreach (SprinklerGeneric sp in sprinklers)
                {
                    tot += sp.YOffset;
                    ++count;
                }
                return tot / count;
            }
        }

        /// <summary>
        /// Reading sums every member's flow; writing takes effect only when the group holds exactly
        /// one sprinkler and is otherwise ignored.
        /// </summary>
        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SprinklerGroupVRI_GDA_FlowRate")]
        [GlobalPropertyAttribute("SprinklerGroupVRI_GPA_FlowRate")]
        public double FlowRate
        {
            get
            {
                double tot = 0;
                foreach (SprinklerGeneric sp in sprinklers)
                {
                    tot += sp.FlowRate;
                }
                return tot;
            }

            set
            {
                if (sprinklers.Count == 1)
                {
                    sprinklers[0].FlowRate = value;
                }
            }
        }

        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SprinklerGroupVRI_GDA_TargetFlowRate")]
        [GlobalPropertyAttribute("SprinklerGroupVRI_GPA_TargetFlowRate")]
        public double TargetFlowRate { get; set; }

        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SprinklerGroupVRI_GDA_ApplicationRate")]
        [GlobalPropertyAttribute("SprinklerGroupVRI_GPA_ApplicationRate")]
        public double ApplicationRate { get; set; }

        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SprinklerGroupVRI_GDA_ApplicationValue")]
        [GlobalPropertyAttribute("SprinklerGroupVRI_GPA_ApplicationValue")]
        public ushort ApplicationValue { get; set; }

        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SprinklerGroupVRI_GDA_SprinklerCount")]
        [GlobalPropertyAttribute("SprinklerGroupVRI_GPA_SprinklerCount")]
        public int SprinklerCount
        {
            get
            {
                return sprinklers.Count;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }


        [System.ComponentModel.Browsable(false)]
        public bool ToggleOn { get; set; }

        /// <summary>
        /// Null is skipped, so this method never adds an empty entry.
        /// </summary>
        public void Add(SprinklerGeneric sp)
        {
            if (sp != null)
            {
                sprinklers.Add(sp);
            }
        }
        /// <summary>
        /// RemoveAt throws ArgumentOutOfRangeException for an index outside the list.
        /// </summary>
        public void Remove(int spIndex)
        {
            sprinklers.RemoveAt(spIndex);
        }
        /// <summary>
        /// Removes the first matching entry; a sprinkler not in the list leaves it unchanged.
        /// </summary>
        public void Remove(SprinklerGeneric sp)
        {
            if(sprinklers.Contains(sp))
            {
                sprinklers.Remove(sp);
            }
        }
        /// <summary>
        /// Returns the live list, so changes made through it change the group.
        /// </summary>
        public List<SprinklerGeneric> Get()
        {
            return sprinklers;
        }
        /// <summary>
        /// Negative indexes throw, while indexes at or past the end return null.
        /// </summary>
        public SprinklerGeneric Get(int index)
        {
            if (index < 0) throw new ArgumentOutOfRangeException("index","index less than zero");
            if(index<sprinklers.Count)
            {
                return sprinklers[index];
            }
            return null;
        }

        public void Clear()
        {
            sprinklers.Clear();
        }


        /// <summary>
        /// Concatenates each sprinkler's points in list order, 1 or 13 per sprinkler depending on
        /// its arc.
        /// </summary>
        public List<Point> GetDistributionPoints(Point basePt, double spanAngleRad)
        {
            List<Point> pts = new List<Point>();
            foreach(SprinklerGeneric sp in sprinklers)
            {
                pts.AddRange(sp.GetDistributionPoints(basePt, spanAngleRad));
            }
            return pts;
        }
        public List<Point> GetMaskPoints(Point basePt, double spanAngleRad)
        {
            List<Point> pts = new List<Point>();
            foreach (SprinklerGeneric sp in sprinklers)
            {
                pts.AddRange(sp.GetMaskPoints(basePt, spanAngleRad));
            }
	        return pts;
        }

        /// <summary>
        /// Writes one sprinklerGroup element holding each sprinkler's output, skipping null entries
        /// that can reach the public list directly.
        /// </summary>
        public void AppendData(XmlDocument doc, XmlElement parent)
        {
            XmlElement eleSpkGrowp = doc.CreateElement("sprinklerGroup");

            foreach (SprinklerGeneric sp in sprinklers)
            {
                if (sp != null)
                {
                    sp.AppendData(doc, eleSpkGrowp);
                }
            }

            parent.AppendChild(eleSpkGrowp);
        }

        /// <summary>
        /// Clears first so loading replaces rather than appends. Each sprinklerGeneric child
        /// becomes a plain SprinklerGeneric whose parse errors are caught inside its own
        /// LoadFromXML, so a bad value does not stop later sprinklers from loading.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            try
            {
                sprinklers.Clear();
                foreach (XmlNode xmlSp in node.SelectNodes("sprinklerGeneric"))
                {
                    SprinklerGeneric sp = new SprinklerGeneric();
                    sp.LoadFromXML(xmlSp);
                    sprinklers.Add(sp);
                }
            }
            catch (Exception) { }
        }

    }
}
