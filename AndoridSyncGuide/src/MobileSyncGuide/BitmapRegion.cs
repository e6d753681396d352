using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MobileSyncGuide
{
    /// <summary>
    /// Clips a control's window region to the non-background area of a bitmap.
    /// </summary>
    public class BitmapRegion
    {
        public static void CreateControlRegion(Control control, Image bitmap)  //wrapper around CalculateControlGraphicsPath
        {
            if (control == null || bitmap == null) return;

            Point ptOriginalLocation = control.Location;
            // The control is moved far off screen while its region is built and then put back.
            control.Location = new Point(-2000, -2000);
            // The cast throws if the image is not a Bitmap.
            GraphicsPath Path = CalculateControlGraphicsPath(control, (Bitmap)bitmap);

            control.Region = new Region(Path);
            Path.Dispose();
            control.Location = ptOriginalLocation;
        }

        static GraphicsPath CalculateControlGraphicsPath(Control control, Bitmap bitmap)
        {
            if (control == null || bitmap == null) return null;
            GraphicsPath graphicsPath = new GraphicsPath(); //initialize the path


            // The top-left pixel is taken as the background colour; every pixel of that exact
            // colour is cut away.
            Color colorTransparent = bitmap.GetPixel(0, 0);
            int repeatedRows = 0;
            // repeatedRows counts repeated rows, and prevStartX and prevEndX hold the previous row's first
            // and last kept columns.
            int prevStartX = -1;
            int prevEndX = -1;

            Point pntLocation = new Point(0, 0);
            Size sizeRegion = new Size(control.Width, control.Height);
            for (int j = 0; j < bitmap.Height; j++)
            {
                int i = 0;
                for (; i < bitmap.Width; i++) //start at the first point
                    if (bitmap.GetPixel(i, j) != colorTransparent) // if the current point we're at is not the transparency color
                    {
                        break;
                    }
                int k = bitmap.Width - 1;
                // The scan stops at column i, so k never goes left of the first kept pixel.
                for (; k > 0 && k > i; k--) // stop when the x value  is > 0 and the x value is greater than the start x ( to save some loop time)
                    if (bitmap.GetPixel(k, j) != colorTransparent)  // is the current pixel at the end of the line not transparent
                    {
                        break; //get out off the loop, all we want is the end value.
                    }
                // Rows that are fully background, or have only one kept pixel, add nothing.
                if (i < k) //if they aren't the same, that means there's a transparent pixel in the line
                {
                    if (prevStartX == i && prevEndX == k) // if the start x and the end x are the same as on the previous line
                    {
                        repeatedRows++; // count the repeated lines
                        // After more than 6 rows in a row with the same span, the top scan stops;
                        // that point becomes the top-left of one block that fills the middle.
                        if (repeatedRows > 6)
                        {
                            pntLocation = new Point(prevStartX, j);
                            sizeRegion.Width = control.Width - prevStartX - (bitmap.Width - prevEndX) + 1;
                            break;
                        }

                        // Width is reduced by the background on both sides, e.g. control 100,
                        // bitmap 100, i=3, k=96 gives a width of 100-(3+4)+1 = 97.
                        graphicsPath.AddRectangle(new Rectangle(i, j, control.Width - (i + bitmap.Width - k) + 1, 1)); //make a rectangle around
                        //       the entire line
                    }
                    else // if they aren't the same
                    {
                        repeatedRows = 0;
                        prevStartX = i;
                        prevEndX = k;
                        graphicsPath.AddRectangle(new Rectangle(i, j, control.Width - (i + bitmap.Width - k) + 1, 1));
                    }

                }
            }

            // The bottom pass works upward and stops at the row where the top pass stopped.
            prevStartX = -1;
            prevEndX = -1;
            for (int j = bitmap.Height - 1; j > 0 && j >= pntLocation.Y; j--) //start at the last line
            {
                int i = 0;
                for (; i < bitmap.Width; i++)
                    if (bitmap.GetPixel(i, j) != colorTransparent) // same as above
                    {
                        break;
                    }

                int k = bitmap.Width - 1;
                for (; k > 0 && k > i; k--)
                    if (bitmap.GetPixel(k, j) != colorTransparent)
                    {
                        break;
                    }

                if (i < k)
                {
                    if (prevStartX == i && prevEndX == k)
                    {
                        repeatedRows++;
                        if (repeatedRows > 6)
                        {
                            // The block reaches from the top stop row down to the current row, so
                            // the middle is filled with one rectangle instead of one per row.
                            sizeRegion.Height = control.Height - (bitmap.Height - j + pntLocation.Y) + 1;
                            graphicsPath.AddRectangle(new Rectangle(pntLocation, sizeRegion));
                            break;
                        }

                        // Rows are placed from the control's bottom edge, which allows for the
                        // control being taller than the bitmap.
                        graphicsPath.AddRectangle(new Rectangle(i, control.Height - (bitmap.Height - j), control.Width - (i + bitmap.Width - k) + 1, 1));

                    }
                    else
                    {
                        repeatedRows = 0;
                        prevStartX = i;
                        prevEndX = k;
                        graphicsPath.AddRectangle(new Rectangle(i, control.Height - (bitmap.Height - j), control.Width - (i + bitmap.Width - k) + 1, 1));
                    }

                }
            }
            return graphicsPath;
        }
    }
}
