using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

using TALVIDEX.Common;


namespace TALVIDEX.VRI
{
    /// <summary>
    /// This class defines a corner or rounded area.  The canvas angle positions are used as the independent variable in calculating the corner angle.  The
    /// angles are always necessarily in radians and relative to the pipe angle
    /// </summary>
    public class CornerDefinition
    {
        /// <summary>
        /// This class defines a particular angle pair.  The pipe angle has some corner angle
        /// </summary>
        public class CornerAngle : IComparable<CornerAngle>, IEquatable<CornerAngle>
        {
            /// <summary>
            /// Stores one measured pair: the machine position (systemAngle) and the arm angle at
            /// that position (cornerAngle), plus an optional zOuterAngle that is interpolated the
            /// same way.
            /// </summary>
            public CornerAngle(double systemAngle, double cornerAngle, double zOuterAngle)
            {
                this.systemAngle = systemAngle;
                this.cornerAngle = cornerAngle;
                this.zOuterAngle = zOuterAngle;
            }

            /// <summary>
            /// Leaves zOuterAngle at zero, so pairs added through this overload contribute zero to
            /// GetZOuterAngle interpolation.
            /// </summary>
            public CornerAngle(double systemAngle, double cornerAngle)
            {
                this.systemAngle = systemAngle;
                this.cornerAngle = cornerAngle;
                this.zOuterAngle = 0;
            }

            public CornerAngle()
            {
                systemAngle = 0;
                cornerAngle = 0;
                zOuterAngle = 0;
            }

            /// <summary>
            /// Writes the three values as sibling child elements of parent; the caller supplies and
            /// appends the wrapping element. ToString uses the current culture, which LoadFromXML's
            /// double.Parse also uses, so files only round-trip between machines sharing a decimal
            /// separator.
            /// </summary>
            public void AppendData(XmlDocument doc, XmlElement parent)
            {
                XmlElement elem = doc.CreateElement("systemAngle");
                elem.InnerText = systemAngle.ToString();
                parent.AppendChild(elem);

                elem = doc.CreateElement("cornerAngle");
                elem.InnerText = cornerAngle.ToString();
                parent.AppendChild(elem);

                elem = doc.CreateElement("zOuterAngle");
                elem.InnerText = zOuterAngle.ToString();
                parent.AppendChild(elem);
            }

            /// <summary>
            /// A missing element leaves that field at its current value. A parse failure stops
            /// loading at that point and leaves earlier fields already set, because the exception
            /// is swallowed.
            /// </summary>
            public void LoadFromXML(XmlNode node)
            {
                try
                {
                    XmlNode n1 = node.SelectSingleNode("systemAngle");
                    if (n1 != null)
                    {
                        systemAngle = double.Parse(n1.InnerText);
                    }

                    n1 = node.SelectSingleNode("cornerAngle");
                    if (n1 != null)
                    {
                        cornerAngle = double.Parse(n1.InnerText);
                    }
                    n1 = node.SelectSingleNode("zOuterAngle");
                    if (n1 != null)
                    {
                        zOuterAngle = double.Parse(n1.InnerText);
                    }
                }
                catch (Exception ) { }
            }

            /// <summary>
            /// Uses exact floating-point equality on all three fields, so List.Contains in AddAngle
            /// only rejects bit-identical pairs. Two pairs with the same systemAngle but different
            /// arm angles are both kept.
            /// </summary>
            public bool Equals(CornerAngle other)
            {
                return (systemAngle == other.systemAngle && cornerAngle == other.cornerAngle && zOuterAngle == other.zOuterAngle);
            }

            /// <summary>
            /// Orders only by systemAngle, which List.Sort relies on in the Get methods. Ties keep
            /// no defined order because List.Sort is not stable.
            /// </summary>
            public int CompareTo(CornerAngle other)
            {
                return systemAngle.CompareTo(other.systemAngle);
            }

            public double systemAngle;
            public double cornerAngle;
            public double zOuterAngle;
        }

        /// <summary>
        /// Public and mutable; the Get methods sort this list in place every time they are called.
        /// </summary>
        public List<CornerAngle> cornerAngles = new List<CornerAngle>();

        public void ClearAngles()
        {
            cornerAngles.Clear();
        }

        /// <summary>
        /// Returns false and adds nothing when an identical pair already exists; zOuterAngle is
        /// stored as zero.
        /// </summary>
        public bool AddAngle(double systemAngle, double cornerAngle)
        {
            CornerAngle newCornerAngle = new CornerAngle(systemAngle, cornerAngle);
            if (!cornerAngles.Contains(newCornerAngle))
            {
                cornerAngles.Add(newCornerAngle);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false and adds nothing when a pair with all three values identical already
        /// exists.
        /// </summary>
        public bool AddAngle(double systemAngle, double cornerAngle, double zOuterAngle)
        {
            CornerAngle newCornerAngle = new CornerAngle(systemAngle, cornerAngle, zOuterAngle);
            if (!cornerAngles.Contains(newCornerAngle))
            {
                cornerAngles.Add(newCornerAngle);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Given a system angle, find the closest corner angle to return.  The distinction here is that the suspect input is not the independent variable
        /// for the angles, rather the angles define the independent variable with the tower angle.  This function linearly interpolates the angle for you.
        /// </summary>
        /// <param name="curSysAngle">The current tower angle we wish to know the physical pipe angle for, from 0 to 2 pi</param>
        /// <returns>The current pipe angle relative to the tower, from 0 to 2pi</returns>
        public double GetCornerAngle(double curSysAngle)
        {
            double rC = 0;
            // Brings the input into the same range as the stored system angles so the comparisons
            // below bracket it correctly.
            curSysAngle = Utilities.NormalizeAngle(curSysAngle);
            // One pair means a constant arm angle at every position; an empty list falls through
            // and returns 0.
            if (cornerAngles.Count == 1)
            {
                return cornerAngles[0].cornerAngle;
            }
            if (cornerAngles.Count > 1)
            {
                // order the corner angles first so we can move along the tower angle
                cornerAngles.Sort();
                // Stays null only when the very first sorted entry already lies above the input,
                // meaning the input is below the smallest stored angle.
                CornerAngle prev = null;
                for (int ii = 0; ii < cornerAngles.Count; ii++)
                {
                    CornerAngle testValue = cornerAngles[ii];
                    if (testValue.systemAngle > curSysAngle || ii == cornerAngles.Count - 1)
                    {
                        if (prev == null)
                        {
                            // Below the smallest stored angle, the bracketing pair wraps round:
                            // interpolate from the largest entry across zero to the smallest.
                            prev = cornerAngles[cornerAngles.Count - 1];
                        }
                        // if we're at the end, then being the one with the largest system angle makes us also the one with the
                        // smallest system angle, but congruent angle (e.g. 350, 0, and 355 system, 0 corner - it's going to get
                        // scooted into the negative range of the 350 and 0
                        if (ii == cornerAngles.Count - 1 && curSysAngle > testValue.systemAngle)
                        {
                            // Above the largest stored angle, interpolate from the largest entry
                            // forward across zero to the first entry.
                            prev = testValue;
                            testValue = cornerAngles[0];
                        }
                        double aSys = prev.systemAngle;
                        double bSys = testValue.systemAngle;

                        // deal with symmetrical angles that are datum in the congruence of zero
                        // if prev corner angle is greater (e.g. 350, 0, 5)
                        if (aSys > bSys)
                        {
                            // Unwraps the lower bound across zero. Example: aSys 350°, bSys 5°
                            // becomes aSys -10°, so the span is 15° instead of -345°.
                            aSys -= 2 * Math.PI;
                        }
                        if (curSysAngle > bSys)
                        {
                            // Puts the input on the same unwrapped scale. Example: input 355°,
                            // bSys 5°, aSys -10° gives input -5° and interp (−5+10)/15 = 1/3.
                            curSysAngle -= 2 * Math.PI;
                        }
                        // Defaults to 1 when both bracketing entries share a systemAngle, which
                        // AddAngle allows when the arm angles differ.
                        double interp = 1.0;
                        if (bSys != aSys)
                        {
                            interp = (curSysAngle - aSys) / (bSys - aSys);
                        }
                        double aCor = prev.cornerAngle;
                        double bCor = testValue.cornerAngle;
                        // Treats a jump of more than 270° between neighbouring arm angles as a
                        // wrap across zero. Example: 350° and 10° become 350° and 370°, so the
                        // midpoint is 360° instead of 180°.
                        if (Math.Abs(aCor - bCor) > ((3 * Math.PI) / 2))
                        {
                            if (aCor > bCor)
                            {
                                bCor += 2 * Math.PI;
                            }
                            else
                            {
                                aCor += 2 * Math.PI;
                            }
                        }
                        double outRes = aCor + (bCor - aCor) * interp;
                        // Only negative results are brought back into range; a result from the
                        // lifted value can reach up to 2π or above and is returned unchanged.
                        if (outRes < 0)
                        {
                            outRes += 2 * Math.PI;
                        }
                        return outRes;
                    }
                    prev = testValue;
                }
            }
            return rC;
        }

        /// <summary>
        /// Given a system angle, find the closest corner angle to return.  The distinction here is that the suspect input is not the independent variable
        /// for the angles, rather the angles define the independent variable with the tower angle.  This function linearly interpolates the angle for you.
        /// </summary>
        /// <param name="curSysPosition">The current tower distance, from 0 to 10 etc</param>
        /// <returns>The current pipe angle relative to the tower, from 0 to 1 pi</returns>
        public double GetCornerAngleLateral(double curSysPosition)
        {
            // Straight-moving variant: systemAngle holds a position along the run, so no
            // normalisation and no wrap-around of positions is applied.
            if (cornerAngles.Count == 1)
            {
                return cornerAngles[0].cornerAngle;
            }
            if (cornerAngles.Count > 1)
            {
                // order the corner angles first so we can move along the tower angle
                cornerAngles.Sort();
                CornerAngle prev = null;
                for (int ii = 0; ii < cornerAngles.Count; ii++)
                {
                    CornerAngle testValue = cornerAngles[ii];
                    if (testValue.systemAngle > curSysPosition || ii == cornerAngles.Count - 1)
                    {
                        if (prev == null)
                        {
                            // Below the first position the first pair is used for both ends, so
                            // interp stays 1 and the first arm angle is returned unchanged.
                            prev = cornerAngles[0];
                        }

                        // if we're at the end, then being the one with the largest system angle makes us also the one with the
                        // smallest system angle, but congruent angle (e.g. 350, 0, and 355 system, 0 corner - it's going to get
                        // scooted into the negative range of the 350 and 0
                        if (ii == cornerAngles.Count - 1 && curSysPosition > testValue.systemAngle)
                        {
                            // Beyond the last position both ends are the last pair, which holds
                            // its arm angle rather than extrapolating.
                            prev = testValue;
                        }
                        double fSys = prev.systemAngle;
                        double bSys = testValue.systemAngle;
                        // Defaults to 1 so equal positions return the later pair's arm angle
                        // instead of dividing by zero.
                        double interp = 1.0;
                        if (bSys != fSys)
                        {
                            // Example: positions 2 and 6 with input 3 give interp 0.25, so the
                            // result is a quarter of the way from the first arm angle to the
                            // second.
                            interp = (curSysPosition - fSys) / (bSys - fSys);
                        }
                        double aCor = prev.cornerAngle;
                        double bCor = testValue.cornerAngle;
                        // The same 270° wrap rule as GetCornerAngle is applied to arm angles even
                        // though positions do not wrap.
                        if (Math.Abs(aCor - bCor) > ((3 * Math.PI) / 2))
                        {
                            if (aCor > bCor)
                            {
                                bCor += 2 * Math.PI;
                            }
                            else
                            {
                                aCor += 2 * Math.PI;
                            }
                        }
                        double outRes = aCor + (bCor - aCor) * interp;
                        if (outRes < 0)
                        {
                            outRes += 2 * Math.PI;
                        }
                        return outRes;
                    }
                    prev = testValue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same interpolation as GetCornerAngle, with the same wrap rules for positions and angles,
        /// applied to zOuterAngle instead of cornerAngle.
        /// </summary>
        public double GetZOuterAngle(double curSysAngle)
        {
            double rC = 0;
            curSysAngle = Utilities.NormalizeAngle(curSysAngle);
            if (cornerAngles.Count == 1)
            {
                return cornerAngles[0].zOuterAngle;
            }
            if (cornerAngles.Count > 1)
            {
                // order the corner angles first so we can move along the tower angle
                cornerAngles.Sort();
                CornerAngle prev = null;
                for (int ii = 0; ii < cornerAngles.Count; ii++)
                {
                    CornerAngle testValue = cornerAngles[ii];
                    if (testValue.systemAngle > curSysAngle || ii == cornerAngles.Count - 1)
                    {
                        if (prev == null)
                        {
                            prev = cornerAngles[cornerAngles.Count - 1];
                        }
                        // if we're at the end, then being the one with the largest system angle makes us also the one with the
                        // smallest system angle, but congruent angle (e.g. 350, 0, and 355 system, 0 corner - it's going to get
                        // scooted into the negative range of the 350 and 0
                        if (ii == cornerAngles.Count - 1 && curSysAngle > testValue.systemAngle)
                        {
                            prev = testValue;
                            testValue = cornerAngles[0];
                        }
                        double aSys = prev.systemAngle;
                        double bSys = testValue.systemAngle;

                        // deal with symmetrical angles that are datum in the congruence of zero
                        // if prev corner angle is greater (e.g. 350, 0, 5)
                        if (aSys > bSys)
                        {
                            aSys -= 2 * Math.PI;
                        }
                        if (curSysAngle > bSys)
                        {
                            curSysAngle -= 2 * Math.PI;
                        }
                        double interp = 1.0;
                        if (bSys != aSys)
                        {
                            interp = (curSysAngle - aSys) / (bSys - aSys);
                        }
                        double aCor = prev.zOuterAngle;
                        double bCor = testValue.zOuterAngle;
                        if (Math.Abs(aCor - bCor) > ((3 * Math.PI) / 2))
                        {
                            if (aCor > bCor)
                            {
                                bCor += 2 * Math.PI;
                            }
                            else
                            {
                                aCor += 2 * Math.PI;
                            }
                        }
                        double outRes = aCor + (bCor - aCor) * interp;
                        if (outRes < 0)
                        {
                            outRes += 2 * Math.PI;
                        }
                        return outRes;
                    }
                    prev = testValue;
                }
            }
            return rC;
        }

        /// <summary>
        /// Given a system angle, find the closest corner angle to return.  The distinction here is that the suspect input is not the independent variable
        /// for the angles, rather the angles define the independent variable with the tower angle.  This function linearly interpolates the angle for you.
        /// </summary>
        /// <param name="curSysPosition">The current tower distance, from 0 to 10 etc</param>
        /// <returns>The current pipe angle relative to the tower, from 0 to 1 pi</returns>
        public double GetZOuterAngleLateral(double curSysPosition)
        {
            // Same interpolation as GetCornerAngleLateral, with the same clamping at both ends,
            // applied to zOuterAngle.
            if (cornerAngles.Count == 1)
            {
                return cornerAngles[0].zOuterAngle;
            }
            if (cornerAngles.Count > 1)
            {
                // order the corner angles first so we can move along the tower angle
                cornerAngles.Sort();
                CornerAngle prev = null;
                for (int ii = 0; ii < cornerAngles.Count; ii++)
                {
                    CornerAngle testValue = cornerAngles[ii];
                    if (testValue.systemAngle > curSysPosition || ii == cornerAngles.Count - 1)
                    {
                        if (prev == null)
                        {
                            prev = cornerAngles[0];
                        }

                        // if we're at the end, then being the one with the largest system angle makes us also the one with the
                        // smallest system angle, but congruent angle (e.g. 350, 0, and 355 system, 0 corner - it's going to get
                        // scooted into the negative range of the 350 and 0
                        if (ii == cornerAngles.Count - 1 && curSysPosition > testValue.systemAngle)
                        {
                            prev = testValue;
                        }
                        double fSys = prev.systemAngle;
                        double bSys = testValue.systemAngle;
                        double interp = 1.0;
                        if (bSys != fSys)
                        {
                            interp = (curSysPosition - fSys) / (bSys - fSys);
                        }
                        double aCor = prev.zOuterAngle;
                        double bCor = testValue.zOuterAngle;
                        if (Math.Abs(aCor - bCor) > ((3 * Math.PI) / 2))
                        {
                            if (aCor > bCor)
                            {
                                bCor += 2 * Math.PI;
                            }
                            else
                            {
                                aCor += 2 * Math.PI;
                            }
                        }
                        double outRes = aCor + (bCor - aCor) * interp;
                        if (outRes < 0)
                        {
                            outRes += 2 * Math.PI;
                        }
                        return outRes;
                    }
                    prev = testValue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Emits one cornerAngle element per pair in the list's current order. That order is sorted
        /// only if a Get method has run since the last change.
        /// </summary>
        public void AppendData(XmlDocument doc, XmlElement parent)
        {
            for (int ii = 0; ii < cornerAngles.Count; ii++)
            {
                CornerAngle ang = cornerAngles[ii];
                XmlElement elem = doc.CreateElement("cornerAngle");
                ang.AppendData(doc, elem);
                parent.AppendChild(elem);
            }
        }

        /// <summary>
        /// Replaces the list before reading, so a failure part-way keeps only the pairs loaded so
        /// far and the previous pairs are lost. An empty node yields an empty list.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            try
            {
                cornerAngles = new List<CornerAngle>();
                XmlNodeList nList = node.SelectNodes("cornerAngle");
                foreach (XmlNode n2 in nList)
                {
                    CornerAngle newAngle = new CornerAngle();
                    newAngle.LoadFromXML(n2);
                    cornerAngles.Add(newAngle);
                }
            }
            catch (Exception )
            {
            }
        }
    }
}
