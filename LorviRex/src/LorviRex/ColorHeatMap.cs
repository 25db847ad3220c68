/*
 * Maps a number to a color on a fixed gradient of seven stops, running from black through blue,
 * cyan, green, yellow and red to white. The constructor fills the stop list using the chosen
 * alpha. GetColorForValue then scales the value, finds the two neighbouring stops it falls
 * between, and blends them linearly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


namespace LorviRex
{
    public class ColorHeatMap
    {
        /// <summary>
        /// The stops take this alpha when they are built, but GetColorForValue reads the current
        /// value for the color it returns.
        /// </summary>
        public byte Alpha = 255;
        public List<Color> ColorsOfMap = new List<Color>();

        public ColorHeatMap()
        {
            initColorsBlocks();
        }

        public ColorHeatMap(byte alpha)
        {
            Alpha = alpha;
            initColorsBlocks();
        }

        private void initColorsBlocks()
        {
            ColorsOfMap.AddRange(new Color[] { Color.FromArgb(Alpha, 0, 0, 0),       //BLACK
                                               Color.FromArgb(Alpha, 0, 0, 255),     //BLUE
                                               Color.FromArgb(Alpha, 0, 255, 255),   //CYAN
                                               Color.FromArgb(Alpha, 0, 255, 0),     //GREEN
                                               Color.FromArgb(Alpha, 255, 255, 0),   //YELLOW
                                               Color.FromArgb(Alpha, 255, 0, 0),     //RED
                                               Color.FromArgb(Alpha, 255, 255, 255)  //WHITE
            }); 
        }

        public Color GetColorForValue(double val, double maxVal)
        {
            // Dividing by maxVal + 1 keeps newVal below 1 for any val up to maxVal, so chunk + 1
            // stays a valid index.
            double newVal = val / (maxVal + 1);   //scale value between 0 and 1
            double weight = 1.0 / (this.ColorsOfMap.Count - 1);
            // Example: with seven stops, weight is 1/6. For val 24 and maxVal 99, newVal is 0.24
            // and chunk is 1 (blue), with age 0.44, so green comes out as about 112, moving toward
            // cyan.
            int chunk = (int)Math.Truncate(newVal / weight);
            double age = (newVal - (chunk * weight)) / weight;
            Color clrY = this.ColorsOfMap[chunk];    // first color
            Color clrX = this.ColorsOfMap[chunk + 1];// next color

            int redDiff = clrX.R - clrY.R;     // calc red difference
            int greenDiff = clrX.G - clrY.G;   // calc green difference
            int blueDiff = clrX.B - clrY.B;    // calc blue difference

            double red = (double)clrY.R + (redDiff * age);
            double green = (double)clrY.G + (greenDiff * age);
            double blue = (double)clrY.B + (blueDiff * age);

            // If FromArgb throws, the first stop is returned instead.
            Color color = this.ColorsOfMap[0];
            try
            {
                color = Color.FromArgb(this.Alpha, (byte)red, (byte)green, (byte)blue);
            }
            catch (Exception)
            {
            }
            return color;
        }
    }
}
