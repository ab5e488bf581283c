using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace BitmapDetector2
{
    public static class Search_Image
    {
        /// <summary>
        /// Each call overwrites this shared value.
        /// </summary>
        public static Point point;



        //it takes the source BMP and the small image and looks for the small image in the bigger one pixel by pixel, within the given tolerance.
        public static Point search(ref Bitmap source, ref Bitmap small, ref int tol)
        {
            // Work on copies so the caller's bitmaps are never locked or swapped.
            Bitmap smallCopy = new Bitmap(source);
            Bitmap bigCopy = new Bitmap(small);
            // After this, smallCopy is the picture that is not larger, and it goes in as the small
            // one.
            if (smallCopy.Width > bigCopy.Width || smallCopy.Height > bigCopy.Height)
            {
                Bitmap b= bigCopy;
                bigCopy = smallCopy;
                smallCopy = b;
            }

            Rectangle r = autoSearchBitmap(smallCopy, bigCopy, tol);
            smallCopy.Dispose();
            bigCopy.Dispose();

            //if found, returning its top-left position.
            if (r.Width != 0)
            {
                point.X = r.X;
                point.Y = r.Y;
                return point;

            }

            else
            {
                point.X = 0;
                point.Y = 0;
                return point;
            }

        }

        //it uses "searchBitmap" to find the small image.
        public static Rectangle autoSearchBitmap(Bitmap bitmap1, Bitmap bitmap2, int tol2)
        {

            return searchBitmap(bitmap1, bitmap2, tol2);


        }
        //unsafe code
        public static unsafe Rectangle searchBitmap(Bitmap smallBmp, Bitmap bigBmp, int tol3)
        {

            // Locking as 24bpp gives three bytes per pixel whatever the source format, which the
            // byte stepping relies on.
            BitmapData smallData =
              smallBmp.LockBits(new Rectangle(0, 0, smallBmp.Width, smallBmp.Height),
                       ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData bigData =
              bigBmp.LockBits(new Rectangle(0, 0, bigBmp.Width, bigBmp.Height),
                       ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            int smallStride = smallData.Stride;
            int bigStride = bigData.Stride;


            // Number of candidate positions per row, e.g. 100 - 10 + 1 = 91; the small picture
            // must fit fully inside.
            int bigWidth = bigBmp.Width - smallBmp.Width + 1;
            int bigHeight = bigBmp.Height - smallBmp.Height + 1;
            // Compared in bytes, three per pixel, so each colour channel is checked against the
            // margin on its own.
            int smallWidth = smallBmp.Width * 3;
            int smallHeight = smallBmp.Height;
            Rectangle location = Rectangle.Empty;
            // tol is an int, so margin is 0 for tol 0 (exact byte match) and 255 for tol 1 (every
            // byte passes).
            int margin = Convert.ToInt32(255.0 * tol3);

            byte* smallPtr = (byte*)smallData.Scan0.ToPointer();
            byte* bigPtr = (byte*)bigData.Scan0.ToPointer();

            // Bytes to skip after a row of candidate positions to reach the next row's start, e.g.
            // stride 300, bigWidth 91 gives 300 - 273 = 27.
            int bigOffset = bigStride - bigWidth * 3;

            bool matchFound = true;

            for (int yBig = 0; yBig < bigHeight; yBig++)
            {
                for (int xBig = 0; xBig < bigWidth; xBig++)
                {
                    byte* pBigBackup = bigPtr;
                    byte* pSmallBackup = smallPtr;

                    //Look for the small picture.
                    for (int ysmall = 0; ysmall < smallHeight; ysmall++)
                    {

                        matchFound = true;
                        for (int x = 0; x < smallWidth; x++)
                        {

                            int bigByte = *bigPtr;
                            int smallByte = *smallPtr;

                            if (bigByte < smallByte - margin || bigByte > smallByte + margin)
                            {
                                matchFound = false;
                                break;
                            }

                            bigPtr++;
                            smallPtr++;

                        } //end for x

                        if (!matchFound) break;

                        smallPtr = pSmallBackup;
                        bigPtr = pBigBackup;

                        // Both pointers go back to the candidate's start and then step ysmall + 1
                        // strides down, keeping the rows aligned.
                        smallPtr += smallStride * (1 + ysmall);
                        bigPtr += bigStride * (1 + ysmall);
                    } //end for y

                    //If match found, store the location
                    if (matchFound)
                    {
                        location.X = xBig;
                        location.Y = yBig;
                        location.Width = smallBmp.Width;
                        location.Height = smallBmp.Height;
                        break;
                    }
                    //If match not found, restore the pointers
                    else
                    {
                        bigPtr = pBigBackup;
                        smallPtr = pSmallBackup;

                        //Jump to next pixel
                        bigPtr += 3;
                    }
                } //end for x

                // Leaves the row loop too, so the pointers stop at the first match in row-major
                // order.
                if (matchFound) break;

                //Jump to next row
                bigPtr += bigOffset;

            } //end for y

            bigBmp.UnlockBits(bigData);
            smallBmp.UnlockBits(smallData);

            return location;
        }



    }
}
