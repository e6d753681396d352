/*
 * Converts between a packed ARGB int (alpha in the top byte, blue in the lowest) and its channel
 * numbers or comma-separated text.
 */
using System;

namespace AndoridSyncGuide.Calendar
{
    public static class ConvertColor
    {

        public static int GetRed(int androidColor)
        {
            return (androidColor >> 16) & 0xFF;
        }

        public static int GetGreen(int androidColor)
        {
            return (androidColor >> 8) & 0xFF;
        }

        public static int GetBlue(int androidColor)
        {
            return (androidColor) & 0xFF;
        }

        public static int getAlpha(int androidColor)
        {
            // For alpha at 0x80 or above the right shift copies the sign bit, and the mask drops
            // those copies, so the result stays 0-255.
            return (androidColor >> 24) & 0xff;
        }
        public static string GetRGB(int androidColor)
        {
            // For 0xFF336699 the channels are 0x33, 0x66 and 0x99, giving "51,102,153"; GetARGB
            // puts alpha in front: "255,51,102,153".
            return string.Format("{0},{1},{2}", GetRed(androidColor), GetGreen(androidColor), GetBlue(androidColor));
        }
        public static string GetARGB(int androidColor)
        {
            return string.Format("{0},{1}", getAlpha(androidColor), GetRGB(androidColor));
        }
        public static int GetAndroidColor(int red, int green, int blue)
        {
            // Alpha is fixed at 255. Components are not masked, so each must already be 0-255 or
            // it spills into the next byte.
            return (0xFF << 24) | (red << 16) | (green << 8) | blue;
        }
        public static int GetAndroidColor(string rgb)
        {
            // Null or empty text returns -1; anything other than exactly three parts throws.
            if (!string.IsNullOrEmpty(rgb))
            {
                string[] rgbs = rgb.Split(new char[] { ',' });
                int[] rgbArray = new int[3];
                int count = rgbs.Length;
                if (count != 3)
                {
                    throw new Exception("RGB格式不正确");
                }
                for (int i = 0; i < count; i++)
                {
                    rgbArray[i] = Convert.ToInt16(rgbs[i]);
                }
                return GetAndroidColor(rgbArray[0], rgbArray[1], rgbArray[2]);
            }
            return -1;
        }
    }
}
