/*
 * Static System.Drawing helpers that enlarge, grey, median-filter and sharpen bitmaps. ToGrayScale
 * and RemoveNoise work pixel by pixel through GetPixel and SetPixel. Sharpen instead copies the
 * locked pixel bytes into an array, convolves them and copies them back. TripleSize and
 * RemoveNoise return new bitmaps and leave the input untouched, ToGrayScale changes its input in
 * place, and Sharpen disposes its input and returns a new bitmap.
 */
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MelviTec.Services.Helpers;

public class ImageManipulation
{
    public static Bitmap TripleSize(Bitmap original)
    {
        // Scales by resampling, so 800×250 becomes 2400×750.
        return new Bitmap(original, new Size(original.Width * 3, original.Height * 3));
    }

    public static void ToGrayScale(Bitmap Bmp)
    {
        int rgb;
        Color c;

        for (int y = 0; y < Bmp.Height; y++)
            for (int x = 0; x < Bmp.Width; x++)
            {
                c = Bmp.GetPixel(x, y);
                // The weights sum to 1, so white stays 255; for example, (200, 100, 50) gives 59.8
                // + 58.7 + 5.7 = 124.2, which rounds to 124.
                rgb = (int)Math.Round(.299 * c.R + .587 * c.G + .114 * c.B);
                // The three-argument FromArgb is fully opaque, so any transparency is lost.
                Bmp.SetPixel(x, y, Color.FromArgb(rgb, rgb, rgb));
            }
    }

    /// <summary>
    /// A 3 by 3 median filter: each inner pixel takes the median of its neighbourhood per colour
    /// channel, which removes isolated specks; the border pixels are kept.
    /// </summary>
    public static Bitmap RemoveNoise(Bitmap original)
    {
        Bitmap result = new Bitmap(original);
        int[] r = new int[9], g = new int[9], b = new int[9];
        // Reads always come from original and writes go to result, so each median is taken over
        // unfiltered neighbours.
        for (int y = 1; y < original.Height - 1; y++)
            for (int x = 1; x < original.Width - 1; x++)
            {
                int n = 0;
                for (int dy = -1; dy <= 1; dy++)
                    for (int dx = -1; dx <= 1; dx++, n++)
                    {
                        Color c = original.GetPixel(x + dx, y + dy);
                        r[n] = c.R;
                        g[n] = c.G;
                        b[n] = c.B;
                    }
                Array.Sort(r);
                Array.Sort(g);
                Array.Sort(b);
                // After the nine values are sorted, index 4 holds the median. The arrays are
                // refilled for the next pixel, so sorting them in place doesn't affect later
                // pixels.
                result.SetPixel(x, y, Color.FromArgb(r[4], g[4], b[4]));
            }

        return result;
    }

    public static Bitmap Sharpen(Image image, double strength)
    {
        // The using disposes the caller's bitmap when the method returns.
        using (Bitmap bitmap = image as Bitmap)
        {
            if (bitmap != null)
            {
                Bitmap sharpenImage = bitmap.Clone() as Bitmap;
                int width = image.Width;
                int height = image.Height;

                // The kernel weights sum to 16 (−16 for the outer ring, +16 for the inner ring and
                // 16 at the centre), so on a flat area the weighted sum is 16 times the pixel
                // value.
                double[,] sharpenKernel = { { -1, -1, -1, -1, -1 }, { -1, 2, 2, 2, -1 }, { -1, 2, 16, 2, -1 }, { -1, 2, 2, 2, -1 }, { -1, -1, -1, -1, -1 } };
                // Each output is strength/16 × sum + (1 − strength) × pixel, so flat areas keep
                // their value: for 100, 1600/16 × s + (1 − s) × 100 = 100. At strength 1 the
                // pixel's own term drops out.
                var NewBottom = 1.0 - strength;
                var NewMultiplier = strength / 16;
                Color[,] colorArray = new Color[image.Width, image.Height];
                if (sharpenImage != null)
                {
                    // The buffer uses the Format24bppRgb layout: three bytes per pixel in blue,
                    // green, red order, and Stride bytes per row including padding.
                    BitmapData bmpData = sharpenImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                    int bytes = bmpData.Stride * height;
                    byte[] buffer = new byte[bytes];
                    Marshal.Copy(bmpData.Scan0, buffer, 0, bytes);
                    // A two-pixel border is skipped, so every neighbour index stays inside the
                    // image and the wrap-around adjustments below never change it; border pixels
                    // keep their values.
                    for (int xx = 2; xx < width - 2; ++xx)
                    {
                        for (int yy = 2; yy < height - 2; ++yy)
                        {
                            double Mr = 0;
                            double Mg = 0;
                            double Mb = 0;
                            // sharpen the image
                            for (int xa = 0; xa < 5; xa++)
                            {
                                for (int xb = 0; xb < 5; xb++)
                                {
                                    var twidth = (xx - 2) + xa;
                                    var theight = (yy - 2) + xb;
                                    if (twidth < 0) twidth = twidth + width;
                                    if (theight < 0) theight = theight + height;
                                    if (twidth >= width) twidth = twidth - width;
                                    if (theight >= height) theight = theight - height;
                                    var index = theight * bmpData.Stride + 3 * twidth;
                                    Mr += (buffer[index + 2] * sharpenKernel[xa, xb]);
                                    Mg += (buffer[index + 1] * sharpenKernel[xa, xb]);
                                    Mb += (buffer[index] * sharpenKernel[xa, xb]);
                                }

                                // This block runs after each kernel column. The value stored after
                                // the last column, once all 25 products are summed, is the one
                                // that remains.
                                var iindex = yy * bmpData.Stride + 3 * xx;
                                int rr = Math.Min(Math.Max((int)(NewMultiplier * Mr + (NewBottom * buffer[iindex + 2])), 0), 255);
                                int gg = Math.Min(Math.Max((int)(NewMultiplier * Mg + (NewBottom * buffer[iindex + 1])), 0), 255);
                                int bb = Math.Min(Math.Max((int)(NewMultiplier * Mb + (NewBottom * buffer[iindex])), 0), 255);
                                // set the new value
                                colorArray[xx, yy] = Color.FromArgb(rr, gg, bb);
                            }
                        }
                    }

                    // New values are written back only after every pixel has been computed, so
                    // each sum used unsharpened neighbours.
                    for (int xx = 2; xx < width - 2; ++xx)
                    {
                        for (int yy = 2; yy < height - 2; ++yy)
                        {
                            var index = yy * bmpData.Stride + 3 * xx;
                            buffer[index + 2] = colorArray[xx, yy].R;
                            buffer[index + 1] = colorArray[xx, yy].G;
                            buffer[index] = colorArray[xx, yy].B;
                        }
                    }
                    Marshal.Copy(buffer, 0, bmpData.Scan0, bytes);
                    sharpenImage.UnlockBits(bmpData);
                    return sharpenImage;
                }
            }
        }
        // Reached when the input isn't a Bitmap or the clone fails, and the caller then gets null.
        return null!;
    }
}
