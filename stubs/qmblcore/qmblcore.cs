// Stand-in for the qmblcore watermarking library, which cannot be had here. It writes and reads a
// mark of its own: the 32-bit id and a 16-bit check value, each bit spread over many 8x8 pixel
// blocks of the image, and read blind from each block's brightness against its neighbours.
// DpiX, DpiY, WpiX, WpiY, ImageFormat and ImageOrientation are carried and go unused: the embed
// always takes BGR 24-bit rows top to bottom, and the reader works on the Bitmap it is handed.
// It holds no licence: GetLicWritingRange always answers an empty range.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace qmblcore
{
    public enum QMBL_IMAGE_FORMAT
    {
        QMBL_IMAGE_FORMAT_BGR_24,
        QMBL_IMAGE_FORMAT_BGR_32,
        QMBL_IMAGE_FORMAT_BGRA_32,
        QMBL_IMAGE_FORMAT_GRAY_8
    }

    public enum QMBL_IMAGE_ORIENTATION
    {
        QMBL_IMAGE_ORIENTATION_TOP_BOTTOM
    }

    public enum QMBL_DETECTION_CODES
    {
        QMBL_WM_COMPLETE
    }

    public struct QMBL_LICENSE_RANGE
    {
    }

    public struct QMBL_IMAGE_PARAMS
    {
        public IntPtr ImageData;
        public int Width;
        public int Height;
        public int DpiX;
        public int DpiY;
        public int WpiX;
        public int WpiY;
        public QMBL_IMAGE_FORMAT ImageFormat;
        public QMBL_IMAGE_ORIENTATION ImageOrientation;
    }

    public struct QMBL_WATERMARK_PARAMS
    {
        public int Id;
        public int Strength;
    }

    public class qmblcore
    {
        // Side of a block, bits in the mark (id and check value), and the fewest blocks a bit needs.
        private const int Block = 8;
        private const int Bits = 48;
        private const int BlocksPerBit = 4;

        public string GetLicWritingRange()
        {
            return "";
        }

        /// <summary>
        /// Moves every pixel of a block up or down by Strength, as the block's bit and sign say.
        /// Returns 1 when the image has too few blocks to hold the mark.
        /// </summary>
        public int EmbedWMBMP24RGB(ref QMBL_WATERMARK_PARAMS wmParams, ref QMBL_IMAGE_PARAMS imageParams)
        {
            int cols = imageParams.Width / Block, rows = imageParams.Height / Block;
            if (cols * rows < Bits * BlocksPerBit)
                return 1;

            int stride = (imageParams.Width * 3 + 3) & ~3;
            byte[] pixels = new byte[stride * imageParams.Height];
            Marshal.Copy(imageParams.ImageData, pixels, 0, pixels.Length);

            long mark = Payload(wmParams.Id);
            for (int k = 0; k < cols * rows; k++)
            {
                int delta = Sign(k) * (((mark >> (k % Bits)) & 1) == 1 ? wmParams.Strength : -wmParams.Strength);
                for (int y = k / cols * Block; y < (k / cols + 1) * Block; y++)
                {
                    for (int x = k % cols * Block * 3; x < (k % cols + 1) * Block * 3; x++)
                    {
                        int i = y * stride + x;
                        pixels[i] = (byte)Math.Max(0, Math.Min(255, pixels[i] + delta));
                    }
                }
            }

            Marshal.Copy(pixels, 0, imageParams.ImageData, pixels.Length);
            return 0;
        }

        /// <summary>
        /// Returns 0 and sets idWM when a mark is found, 1 when none is.
        /// </summary>
        public int ReadWM32_withParams(Bitmap img, QMBL_IMAGE_PARAMS imageParams, ref QMBL_DETECTION_CODES code, ref int idWM, ref int copyNumber)
        {
            int cols = img.Width / Block, rows = img.Height / Block;
            if (cols * rows < Bits * BlocksPerBit)
                return 1;

            double[] means = BlockMeans(img, cols, rows);
            double[] sums = new double[Bits];
            int[] counts = new int[Bits];
            for (int k = 0; k < cols * rows; k++)
            {
                int r = k / cols, c = k % cols, n = 0;
                double around = 0;
                foreach (int j in new[] { r > 0 ? k - cols : -1, r < rows - 1 ? k + cols : -1, c > 0 ? k - 1 : -1, c < cols - 1 ? k + 1 : -1 })
                {
                    if (j >= 0)
                    {
                        around += means[j];
                        n++;
                    }
                }
                sums[k % Bits] += Sign(k) * (means[k] - around / n);
                counts[k % Bits]++;
            }

            // A bit whose blocks move less than half a grey level on average is no mark at all.
            long mark = 0;
            for (int b = 0; b < Bits; b++)
            {
                if (Math.Abs(sums[b]) < counts[b] * 0.5)
                    return 1;
                if (sums[b] > 0)
                    mark |= 1L << b;
            }

            int id = (int)(mark & 0xFFFFFFFF);
            if (Payload(id) != mark)
                return 1;

            idWM = id;
            code = QMBL_DETECTION_CODES.QMBL_WM_COMPLETE;
            return 0;
        }

        private static long Payload(int id)
        {
            long check = ((uint)id * 2654435761u) >> 16;
            return (check << 32) | (uint)id;
        }

        // Which way block k moves for a set bit: +1 or -1, scattered over the image.
        private static int Sign(int k)
        {
            uint h = (uint)k * 2654435761u;
            h ^= h >> 15;
            h *= 2246822519u;
            return (h & 0x10000) == 0 ? 1 : -1;
        }

        // Mean of B, G and R over each block, after drawing the image whatever its format as 24-bit.
        private static double[] BlockMeans(Bitmap img, int cols, int rows)
        {
            byte[] pixels;
            int stride;
            using (Bitmap copy = new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(copy))
                {
                    g.DrawImage(img, 0, 0, img.Width, img.Height);
                }
                BitmapData data = copy.LockBits(new Rectangle(0, 0, copy.Width, copy.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                stride = data.Stride;
                pixels = new byte[stride * copy.Height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                copy.UnlockBits(data);
            }

            double[] means = new double[cols * rows];
            for (int y = 0; y < rows * Block; y++)
            {
                for (int x = 0; x < cols * Block * 3; x++)
                {
                    means[y / Block * cols + x / (Block * 3)] += pixels[y * stride + x] / (Block * Block * 3.0);
                }
            }
            return means;
        }
    }
}
