/*
 * Reads the georeferencing of a GeoTIFF raster through LibTiff and maps pixel coordinates to
 * easting and northing. Open must succeed before ReadGeoAttributes, which fills the pixel scale
 * and computes the raster's top-left model point. PixelsToPosition then uses that state. IsGeoTiff
 * is a standalone check that opens its own handle and closes it again.
 */
using System;
using BitMiracle.LibTiff.Classic;
using TALVIDEX.Common.GIS.Objects;
using System.Windows.Forms;

namespace LorviRex
{
    /// <summary>
    /// Holds one open Tiff handle plus the scale and origin values parsed from it; instances are
    /// not shared between files.
    /// </summary>
    class GeoTiff
    {
        /// <summary>
        /// Set only by a successful Open; ReadGeoAttributes returns false and Close does nothing
        /// while it is false.
        /// </summary>
        bool opened = false;
        Tiff tiff;

        /// <summary>
        /// GeoTIFF tag ids, cast to TiffTag so GetField can query them; a file counts as
        /// georeferenced only when the key directory, tie point and pixel scale tags are all
        /// present.
        /// </summary>
        const TiffTag TIFF_GeoKeyDirectoryTag = (TiffTag)34735;
        const TiffTag TIFF_GeoDoubleParamsTag = (TiffTag)34736;
        const TiffTag TIFF_GeoAsciiParamsTag = (TiffTag)34737;
        const TiffTag TIFF_ModelTiepointTag = (TiffTag)33922;
        const TiffTag TIFF_ModelPixelScaleTag = (TiffTag)33550;

        /// <summary>
        /// Remain zero until ReadGeoAttributes reads a pixel scale tag with exactly three values.
        /// </summary>
        public double scaleX = 0.0;
        public double scaleY = 0.0;
        public double scaleZ = 0;

        /// <summary>
        /// Stays null until a single tie point has been read; PixelsToPosition checks this.
        /// </summary>
        public TALVIDEX.Common.GIS.Objects.Point topLeftPoint;
      
        public GeoTiff()
        {
        }

        /// <summary>
        /// Finalizer releases the LibTiff handle if Open succeeded.
        /// </summary>
        ~GeoTiff()
        {
            Close();
        }

        public double ScaleX
        {
            get
            {
                return this.scaleX;
            }
        }

        public double ScaleY
        {
            get
            {
                return this.scaleY;
            }
        }

        public double ScaleZ
        {
            get
            {
                return this.scaleZ;
            }
        }

        public TALVIDEX.Common.GIS.Objects.Point TopLeftPoint
        {
            get
            {
                return this.topLeftPoint;
            }
        }


        /// <summary>
        /// Returns false instead of throwing when LibTiff returns null or raises; only success
        /// marks the instance as opened.
        /// </summary>
        public bool Open(string filename)
        {
            try
            {
                tiff = Tiff.Open(filename, "r");
                if (tiff == null)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }

            opened = true;
            return true;
        }

        /// <summary>
        /// Returns a default Point when no tie point has been read. Y grows downward in pixels but
        /// northing grows upward, hence the subtraction: with top-left (980, 5040) and scale 2,
        /// pixel (10, 20) gives (1000, 5000).
        /// </summary>
        public TALVIDEX.Common.GIS.Objects.Point PixelsToPosition(double pixX, double pixY)
        {
            TALVIDEX.Common.GIS.Objects.Point point = new TALVIDEX.Common.GIS.Objects.Point();

            if (topLeftPoint != null)
            {
                double easting = topLeftPoint.Easting + (pixX * scaleX);
                double northing = topLeftPoint.Northing  - (pixY * scaleY);

                point = new TALVIDEX.Common.GIS.Objects.Point(easting, northing);
            }

            return point;
        }



        /// <summary>
        /// Scale must be parsed before the tie point, because the top-left calculation multiplies
        /// by scaleX and scaleY. Returns false if the file is not open or a tag has the wrong value
        /// count.
        /// </summary>
        public bool ReadGeoAttributes()
        {
            if ( opened == true )
            {
                FieldValue[] TIFFGeoKeyDirectoryTag = tiff.GetField(TIFF_GeoKeyDirectoryTag);
                FieldValue[] TIFFModelTiepointTag = tiff.GetField(TIFF_ModelTiepointTag);
                FieldValue[] TIFFModelPixelScaleTag = tiff.GetField(TIFF_ModelPixelScaleTag);

                if ((TIFFGeoKeyDirectoryTag != null) && (TIFFModelTiepointTag != null) && (TIFFModelPixelScaleTag != null))
                {
                    //-----------------------------------------------------------------------------
                    // TIFFModelPixelScaleTag
                    if (TIFFModelPixelScaleTag.Length > 1)
                    {
                        // Element 1 of the field carries the values; exactly three (X, Y, Z scale)
                        // are accepted.
                        double[] scale = TIFFModelPixelScaleTag[1].ToDoubleArray();

                        if (scale.Length == 3)
                        {
                            scaleX = scale[0];
                            scaleY = scale[1];
                            scaleZ = scale[2];
                        }
                        else
                        {
                            return false;
                        }
                    }

                    //-----------------------------------------------------------------------------
                    // TIFFModelTiepointTag
                    if (TIFFModelTiepointTag.Length > 1)
                    {
                        // Six values make exactly one tie point, a raster position (px, py, pz)
                        // paired with a model position (x, y, z); any other count returns false.
                        double[] t = TIFFModelTiepointTag[1].ToDoubleArray();

                        if (t.Length == 6)
                        {
                            double px = t[0];
                            double py = t[1];
                            double pz = t[2];
                            double x = t[3];
                            double y = t[4];
                            double z = t[5];

                            // Shifts the tie point back to pixel (0, 0): tie pixel (10, 20) at
                            // (1000, 5000) with scale 2 gives a top-left of (980, 5040).
                            double da = (0 - px) * scaleX;
                            double db = (py - 0) * scaleY;

                            x = x + da;
                            y = y + db;

                            topLeftPoint = new Point(x, y);
                        }
                        else
                        {
                            return false;
                        }
                    }

                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the handle only when Open succeeded.
        /// </summary>
        public void Close()
        {
            if ( ( opened == true ) && (tiff != null) )
            {
                tiff.Close();
            }
        }

        public TALVIDEX.Common.GIS.Objects.Point GetTopLeft()
        {
            return null;
        }

        /// <summary>
        /// Opens a separate handle just to test for all three georeferencing tags; no instance
        /// state is touched.
        /// </summary>
        public static bool IsGeoTiff(string filename)
        {
            bool geotiff = false;

            Tiff tiff = Tiff.Open(filename, "r");
            if (tiff == null)
            {
                return false;
            }

            FieldValue[] TIFFGeoKeyDirectoryTag = tiff.GetField(TIFF_GeoKeyDirectoryTag);
            FieldValue[] TIFFModelTiepointTag = tiff.GetField(TIFF_ModelTiepointTag);
            FieldValue[] TIFFModelPixelScaleTag = tiff.GetField(TIFF_ModelPixelScaleTag);

            // Closed before the null checks, which use only the already fetched field arrays.
            tiff.Close();

            if ((TIFFGeoKeyDirectoryTag != null) && (TIFFModelTiepointTag != null) && (TIFFModelPixelScaleTag != null))
            {
                geotiff = true;
            }

            return (geotiff);
        }

    }
}
