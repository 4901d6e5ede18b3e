// Stand-in for the NuGet package "OpenCvSharp4.Extensions" (not served here): the two conversions
// that the 002 program calls, copying pixels between System.Drawing.Bitmap and OpenCvSharp's Mat.
using System.Drawing;
using System.Drawing.Imaging;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        /// <summary>
        /// Copies the bitmap into a new Mat: 24bppRgb and 32bppRgb give CV_8UC3, 32bppArgb and
        /// 32bppPArgb CV_8UC4, 8bpp CV_8UC1.
        /// </summary>
        public static Mat ToMat(this Bitmap bitmap)
        {
            MatType type;
            switch (bitmap.PixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    type = MatType.CV_8UC3;
                    break;
                case PixelFormat.Format8bppIndexed:
                    type = MatType.CV_8UC1;
                    break;
                default:
                    type = MatType.CV_8UC4;
                    break;
            }
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            try
            {
                using (var source = Mat.FromPixelData(bitmap.Height, bitmap.Width, type, data.Scan0, data.Stride))
                {
                    if (bitmap.PixelFormat != PixelFormat.Format32bppRgb)
                    {
                        return source.Clone();
                    }
                    // The fourth byte of 32bppRgb is unused: drop it.
                    var mat = new Mat();
                    Cv2.CvtColor(source, mat, ColorConversionCodes.BGRA2BGR);
                    return mat;
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// Copies the Mat into a new bitmap: CV_8UC1 gives an 8bpp grey bitmap, CV_8UC3 24bppRgb,
        /// CV_8UC4 32bppArgb.
        /// </summary>
        public static Bitmap ToBitmap(this Mat mat)
        {
            PixelFormat format;
            switch (mat.Channels())
            {
                case 1:
                    format = PixelFormat.Format8bppIndexed;
                    break;
                case 3:
                    format = PixelFormat.Format24bppRgb;
                    break;
                default:
                    format = PixelFormat.Format32bppArgb;
                    break;
            }
            var bitmap = new Bitmap(mat.Cols, mat.Rows, format);
            if (format == PixelFormat.Format8bppIndexed)
            {
                var palette = bitmap.Palette;
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                bitmap.Palette = palette;
            }
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, format);
            try
            {
                using (var target = Mat.FromPixelData(mat.Rows, mat.Cols, mat.Type(), data.Scan0, data.Stride))
                {
                    mat.CopyTo(target);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
