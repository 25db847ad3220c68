using System;
using System.Globalization;
using System.Text;
using TALVIDEX.Common.GIS.Objects;
using System.IO;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// Tga Header layout:
    /// 
    /// 
    /// Byte#
    ///       Field#
    ///             Description
    /// 1     Field 1   Number of Characters in ID Field.
    ///                 Legal range is 0 to 255, inclusive.
    /// 2     Field 2   Color Map Type.
    /// 3     Field 3   Image Type Code.
    ///                 Legal values 0 to 11, non-sequential.
    /// 4-5   Field 4   Color Map Origin.
    /// 6-7   Field 4   Color Map Length.
    /// 8     Field 4   Color Map Entry Size.
    /// 9-10  Field 5   X-origin of Image.
    /// 11-12 Field 5   Y-origin of Image.
    /// 13-14 Field 5   Width of Image.
    /// 15-16 Field 5   Height of Image.
    /// 17    Field 5   Image Pixel Size.
    /// 18    Field 5   Image Descriptor Byte (Field 6).
    /// </summary>
    public class TgaApplicationMap
    {
        TALVIDEX.Common.GIS.Objects.Point originTopLeft;

        double imageGSD;

        string imageLocation = "";

        int dataStartPosition;

        //Header:
        byte tgaColorType;
        byte tgaImageType;
        byte[] tgaColorMapSpec;
        int tgaXorigin, tgaYorigin;
        int tgaWidth, tgaHeight;
        byte tgaBitsPerPixel;
        byte tgaAttributeBits;

        private string tgaIDfield;

        public TgaApplicationMap(string filePath)
        {
            if (this.loadImageHeader(filePath))
            {
                imageLocation = filePath;
            }
        }

        #region Public Interfaces
        public string ImageLocation
        {
            get
            {
                return imageLocation;
            }
            set { }
        }

        public string ImageName
        {
            get
            {
                try
                {
                    if (imageLocation != "")
                    {
                        return new FileInfo(imageLocation).Name;
                    }
                    else
                    {
                        return "";
                    }
                }
                catch
                {
                    return "";
                }

            }
            set
            {

            }
        }

        /// <summary>
        /// Returns the ground sample distance of the image.
        /// </summary>
        public string ImageGSD
        {
            get
            {
                return imageGSD.ToString();
            }
            set
            {

            }
        }

        /// <summary>
        /// Returns the centre of the image.
        /// </summary>
        public TALVIDEX.Common.GIS.Objects.Point ImageCentre
        {
            get
            {
                return new TALVIDEX.Common.GIS.Objects.Point(originTopLeft.Easting + (tgaWidth / 2.0) * imageGSD, originTopLeft.Northing - (tgaHeight / 2.0) * imageGSD);
            }
            set
            {

            }
        }

        /// <summary>
        /// Reads the application image TGA header. The georeference (origin and ground sample distance)
        /// is taken from the header's ID field and used to read values off the application image.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool loadImageHeader(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    // Load file:
                    BinaryReader br = new BinaryReader(File.Open(filePath, FileMode.Open));

                    // Load header:
                    //IDLength in bytes
                    byte IDLength = br.ReadByte();
                    byte[] tgaIDfieldBytes = new byte[IDLength];
                    tgaColorType = br.ReadByte();
                    tgaImageType = br.ReadByte();
                    tgaColorMapSpec = br.ReadBytes(5);
                    tgaXorigin = br.ReadUInt16();
                    tgaYorigin = br.ReadUInt16();
                    tgaWidth = br.ReadUInt16();
                    tgaHeight = br.ReadUInt16();
                    tgaBitsPerPixel = br.ReadByte();
                    tgaAttributeBits = br.ReadByte();
                    for (int i = 0; i < IDLength; i++)
                    {
                        tgaIDfieldBytes[i] = br.ReadByte();
                    }
                    ASCIIEncoding ae = new ASCIIEncoding();
                    tgaIDfield = ae.GetString(tgaIDfieldBytes, 0, tgaIDfieldBytes.Length);
                    br.Close();

                    // Get Header length:
                    dataStartPosition = 18 + IDLength;

                    // Extract Georef Info from ID field:
                    String[] tgaIDfieldSegs = tgaIDfield.Split(",".ToCharArray());
                    if (tgaIDfieldSegs.Length >= 4)
                    {
                        // Extract IDField vars:
                        double xOrigin = Double.Parse(tgaIDfieldSegs[0], CultureInfo.InvariantCulture);
                        double yOrigin = Double.Parse(tgaIDfieldSegs[1], CultureInfo.InvariantCulture);
                        double GSD = Double.Parse(tgaIDfieldSegs[2], CultureInfo.InvariantCulture);

                        originTopLeft = new TALVIDEX.Common.GIS.Objects.Point(xOrigin, yOrigin);
                        imageGSD = GSD;

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the value of the image at the position specified.
        /// </summary>
        /// <param name="easting"></param>
        /// <param name="northing"></param>
        /// <returns></returns>
        public double GetValue(double easting, double northing)
        {
            return GetValue(new TALVIDEX.Common.GIS.Objects.Point(easting, northing));
        }

        /// <summary>
        /// Returns the value of the image at the position specified.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public double GetValue(TALVIDEX.Common.GIS.Objects.Point pt)
        {
            Point[] pts = new Point[1];
            pts[0] = pt;
            double[] vals = GetValue(pts);
            if (vals != null && vals.Length > 0)
            {
                return vals[0];
            }
            return Constants.SpecialRates.Ignore;
        }

        /// <summary>
        /// Returns the value of the image at the positions specified.
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        public double[] GetValue(TALVIDEX.Common.GIS.Objects.Point[] pts)
        {
            // Initialise variables:
            byte[] tgaBytes = new byte[2];
            int tgaBytesPer = 2;
            int bytesPerRow = tgaBytesPer * tgaWidth;

            halfFloat hf = new halfFloat();
            double V0, V1, V2, V3;
            double[] retVals = new double[pts.Length];
            int valsPos = 0;

            // Check file:
            if (File.Exists(imageLocation))
            {
                // Declare variables:
                double xPosF, yPosF, rat, rat2;
                int xPos, yPos;

                // Open stream:
                BinaryReader br = null;
                try
                {
                    br = new BinaryReader(File.Open(imageLocation, FileMode.Open));

                    // Loop through the points and get the values back:
                    foreach (Point pt in pts)
                    {
                        // Convert point to image grid coords:
                        xPosF = (pt.Easting - originTopLeft.Easting) / imageGSD;
                        yPosF = (originTopLeft.Northing - pt.Northing) / imageGSD;
                        xPos = (int)Math.Floor(xPosF);
                        yPos = (int)Math.Floor(yPosF);

                        // Check file position:
                        if (xPos < -0.5 || xPos >= tgaWidth || yPos < -0.5 || yPos >= tgaHeight)
                        {
                            // No value, set -1
                            retVals[valsPos] = Constants.SpecialRates.Ignore;
                            valsPos++;
                            // Get outta here!
                            continue;
                        }
                        else
                        {
                            rat = Math.Abs(((double)xPos) - xPosF);
                            rat2 = Math.Abs(((double)yPos) - yPosF);
                            if (xPos < 0)
                            {
                                xPos = 0;
                                rat = 0;
                            }
                            if (yPos < 0)
                            {
                                yPos = 0;
                                rat2 = 0;
                            }
                        }

                        // Move stream to the position:
                        long position = dataStartPosition + (yPos * bytesPerRow) + (xPos * tgaBytesPer);
                        br.BaseStream.Position = position;

                        // Read the 4 points:
                        hf.Value = br.ReadUInt16();
                        V0 = hf.toFloat();


                        if (xPos + 1 < tgaWidth)
                        {
                            hf.Value = br.ReadUInt16();
                            V1 = hf.toFloat();
                        }
                        else
                        {
                            V1 = V0;
                        }

                        if (yPos + 1 < tgaHeight)
                        {
                            br.BaseStream.Position = position + bytesPerRow;
                            hf.Value = br.ReadUInt16();
                            V2 = hf.toFloat();

                            if (xPos + 1 < tgaWidth)
                            {
                                hf.Value = br.ReadUInt16();
                                V3 = hf.toFloat();
                            }
                            else
                            {
                                V3 = V2;
                            }
                        }
                        else
                        {
                            V2 = V0;
                            V3 = V1;
                        }

                        if (V0 == Constants.SpecialRates.Avoid || V1 == Constants.SpecialRates.Avoid || V2 == Constants.SpecialRates.Avoid || V3 == Constants.SpecialRates.Avoid)
                        {
                            retVals[valsPos] = Constants.SpecialRates.Avoid;
                            valsPos++;
                            // Get out of here!
                            continue;
                        }

                        // Work out any 'ignore' situations:
                        if (Math.Round(V0) == Constants.SpecialRates.Ignore)
                        {
                            if (V1 >= 0)
                            {
                                V0 = V1;
                            }
                            else if (V2 >= 0)
                            {
                                V0 = V2;
                            }
                            else if (V3 >= 0)
                            {
                                V0 = V3;
                            }
                            else
                            {
                                // All the others are ignored too, so ignore!
                                retVals[valsPos] = Constants.SpecialRates.Ignore;
                                valsPos++;
                                // Get out of here!
                                continue;
                            }
                        }
                        if (Math.Round(V1) == Constants.SpecialRates.Ignore)
                        {
                            if (V0 >= 0)
                            {
                                V1 = V0;
                            }
                            else if (V3 >= 0)
                            {
                                V1 = V3;
                            }
                            else if (V2 >= 0)
                            {
                                V1 = V2;
                            }
                            else
                            {
                                // All the others are ignored too, so ignore!
                                retVals[valsPos] = Constants.SpecialRates.Ignore;
                                valsPos++;
                                // Get out of here!
                                continue;
                            }
                        }
                        if (Math.Round(V2) == Constants.SpecialRates.Ignore)
                        {
                            if (V0 >= 0)
                            {
                                V2 = V0;
                            }
                            else if (V3 >= 0)
                            {
                                V2 = V3;
                            }
                            else if (V1 >= 0)
                            {
                                V2 = V1;
                            }
                            else
                            {
                                // All the others are ignored too, so ignore!
                                retVals[valsPos] = Constants.SpecialRates.Ignore;
                                valsPos++;
                                // Get out of here!
                                continue;
                            }
                        }
                        if (Math.Round(V3) == Constants.SpecialRates.Ignore)
                        {
                            if (V1 >= 0)
                            {
                                V3 = V1;
                            }
                            else if (V2 >= 0)
                            {
                                V3 = V2;
                            }
                            else if (V0 >= 0)
                            {
                                V3 = V0;
                            }
                            else
                            {
                                // All the others are ignored too, so ignore!
                                retVals[valsPos] = Constants.SpecialRates.Ignore;
                                valsPos++;
                                // Get out of here!
                                continue;
                            }
                        }

                        // Calculate a weighted average:
                        double xVavg1 = (V0 * (1.0 - rat)) + (V1 * rat);
                        double xVavg2 = (V2 * (1.0 - rat)) + (V3 * rat);

                        double val = (xVavg1 * (1.0 - rat2)) + (xVavg2 * rat2);

                        retVals[valsPos] = val;
                        valsPos++;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Close the reader:
                    if (br != null)
                    {
                        br.Close();
                    }
                }
            }

            return retVals;
        }
        #endregion
    }
}
