/*
 * A console entry point that reads a watermark from the image named after -r and prints the id
 * found, or prints Spanish help text otherwise. Main scans the arguments and loads the bitmap.
 * When loading succeeds it calls watermarkRead, which builds image parameters from the bitmap's
 * pixel format and hands both to a new qmblcore instance. getIdWM checks an id against the licence
 * writing range, and watermarkEmbed embeds an id using caller-supplied resolution values; Main
 * calls neither.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace WMEmbed
{
    public class Program
    {
        /// <summary>
        /// Holds the last licence range string read by getIdWM.
        /// </summary>
        private static string test = "";
        static void Main(string[] args)
        {
            
            Bitmap input = null;
            // All flags start false, and only a successful -r load sets Read.
            Boolean  Write=false, Read=false, WM1=false, WM2 = false, WM3 = false;

            // Procesado de argumentos de entrada
            //
            for (int i = 0; i < args.Length; i++)
            {
                // Nombre de la imagen de entrada
                //
                if (args[i] == "-r")
                {
                    // If -r is the last argument, args[i + 1] throws IndexOutOfRangeException,
                    // which is reported the same way as an unreadable path.
                    try
                    {
                        String inputFile = args[i + 1];
                        // When -r appears more than once, each successful load replaces input, so
                        // the last readable path is the one read.
                        input = new System.Drawing.Bitmap(inputFile);
                        Read = true;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Error. Ruta invalida. {0}", e.Message);
                    }
                }                
            }
            
            // LECTURA
            //
            if (Read && !Write)
            {
                // Setting these flags marks the run as handled, which is what makes the help
                // condition below false.
                WM2 = WM3 = WM1 = Write = true;
                int idWM = 0;

                // Reached only after a successful load, so input is not null here.
                int resultWM = watermarkRead(input, ref idWM);
                if (resultWM == 0)
                {
                    Console.WriteLine("Marca encontrada. Watermark ID = " + idWM);
                }
                else
                {
                    Console.WriteLine("Error. Marca no encontrada.");
                }
            }
            
            //  Ayuda del programa
            //

            if (args.Length == 0 || (!Write && !WM2 && !WM3 && !WM1))
            {
                // Shown when there are no arguments or no -r path loaded; an unreadable path
                // prints its error and then this help.
                Console.WriteLine("\nAyuda WMEmbed");
                Console.WriteLine("==================================");
                Console.WriteLine("\nParametros:");
                Console.WriteLine("\nLectura de imagen");
                Console.WriteLine("\t-r: \tRuta absoluta de entrada de la imagen que se desea leer.\n\t\tExtension gif, tiff, jpg.\n\t\tLa ruta debe de ir entre comillas");
                Console.WriteLine("\nEjemplo de uso (Lectura de imagen):");
                Console.WriteLine("wmembed.exe -r  \"C:\\test_watermark.jpg\"");
            }
        }

        /// <summary>
        /// Splits the range string at '-' and parses both parts, with both bounds inclusive: for
        /// "1000-1999", id 1500 returns true and 2000 returns false. A string without '-' or with a
        /// non-numeric part throws instead of returning false.
        /// </summary>
        public static Boolean getIdWM(int id)
        {
            qmblcore.qmblcore core = new qmblcore.qmblcore();
            qmblcore.QMBL_LICENSE_RANGE mLicRange = new qmblcore.QMBL_LICENSE_RANGE();
            string licRange = core.GetLicWritingRange();
            test = licRange;

            string[] SplitRange = licRange.Split('-');
            string MinRange = SplitRange[0];
            string MaxRange = SplitRange[1];

            int Imin = Int32.Parse(MinRange);
            int Imax = Int32.Parse(MaxRange);

            if (id >= Imin && id <= Imax)
                return true;
            return false;
        }

        /// <summary>
        /// Incrustacion del watermark
        /// </summary>
        /// <param name="img">Imagen donde se realiza la incrustacion.</param>
        /// <param name="idWM">Mark id to embed.</param>
        /// <param name="strength">Intensity of embedding (20)</param>
        public static int watermarkEmbed(ref Bitmap img, int idWM, int strength, int dpix, int dpiy, int wpix, int wpiy)
        {

            int retVal = 0;

            // Each static method creates its own qmblcore instance per call, so no library state
            // is carried between them.
            qmblcore.qmblcore core = new qmblcore.qmblcore();
            qmblcore.QMBL_IMAGE_PARAMS imageParams = new qmblcore.QMBL_IMAGE_PARAMS();

            // Locks the whole image in its own pixel format while the library writes through
            // Scan0; the format is declared below as 24-bit BGR, so the bitmap must be 24bpp for
            // the two to agree.
            BitmapData data = img.LockBits(new Rectangle(0, 0, img.Width, img.Height), ImageLockMode.ReadWrite, img.PixelFormat);

            imageParams.ImageData = data.Scan0;
            imageParams.Height = img.Height;
            imageParams.Width = img.Width;
            // Resolution values come from the caller here, whereas Form1.watermarkEmbed fixes them
            // at 75 and 300.
            imageParams.WpiX = wpix;
            imageParams.WpiY = wpiy;
            imageParams.DpiX = dpix;
            imageParams.DpiY = dpiy;

            imageParams.ImageFormat = qmblcore.QMBL_IMAGE_FORMAT.QMBL_IMAGE_FORMAT_BGR_24;
            imageParams.ImageOrientation = qmblcore.QMBL_IMAGE_ORIENTATION.QMBL_IMAGE_ORIENTATION_TOP_BOTTOM;

            qmblcore.QMBL_WATERMARK_PARAMS wmParams = new qmblcore.QMBL_WATERMARK_PARAMS();
            wmParams.Id = idWM;
            wmParams.Strength = strength;

            // The library's code is returned unchanged; 0 is the value the callers in this program
            // treat as success.
            retVal = core.EmbedWMBMP24RGB(ref wmParams, ref imageParams);

            // Unlocked only once the library has written through Scan0.
            img.UnlockBits(data);

            return retVal;
        }

        /// <summary>
        /// Deteccion del watermark
        /// </summary>
        public static int watermarkRead(Bitmap img, ref int idWM)
        {
            qmblcore.qmblcore core = new qmblcore.qmblcore();
            qmblcore.QMBL_DETECTION_CODES wmDetectionCode = qmblcore.QMBL_DETECTION_CODES.QMBL_WM_COMPLETE;
            qmblcore.QMBL_IMAGE_PARAMS imageParams = new qmblcore.QMBL_IMAGE_PARAMS();

            int copyNumber=0, retVal=0;

            imageParams.Height = img.Height;
            imageParams.Width = img.Width;            
            imageParams.ImageOrientation = qmblcore.QMBL_IMAGE_ORIENTATION.QMBL_IMAGE_ORIENTATION_TOP_BOTTOM;

            // Same mapping as Form1.watermarkRead: both 32bpp ARGB formats go to BGRA_32 and
            // 16-bit grayscale to GRAY_8, while other formats leave ImageFormat unset by the
            // switch.
            switch (img.PixelFormat)              
            {
                case PixelFormat.Format24bppRgb:
                    imageParams.ImageFormat = qmblcore.QMBL_IMAGE_FORMAT.QMBL_IMAGE_FORMAT_BGR_24;
                    break;
                case PixelFormat.Format32bppRgb:
                    imageParams.ImageFormat = qmblcore.QMBL_IMAGE_FORMAT.QMBL_IMAGE_FORMAT_BGR_32;
                    break;
                case PixelFormat.Format32bppPArgb:
                    imageParams.ImageFormat = qmblcore.QMBL_IMAGE_FORMAT.QMBL_IMAGE_FORMAT_BGRA_32;
                    break;
                case PixelFormat.Format32bppArgb:
                    imageParams.ImageFormat = qmblcore.QMBL_IMAGE_FORMAT.QMBL_IMAGE_FORMAT_BGRA_32;
                    break;
                case PixelFormat.Format8bppIndexed:
                    imageParams.ImageFormat = qmblcore.QMBL_IMAGE_FORMAT.QMBL_IMAGE_FORMAT_GRAY_8;
                    break;
                case PixelFormat.Format16bppGrayScale:
                    imageParams.ImageFormat = qmblcore.QMBL_IMAGE_FORMAT.QMBL_IMAGE_FORMAT_GRAY_8;
                    break;
            }

            // The Bitmap itself is passed instead of a locked buffer; the detection code and copy
            // number come back by ref, but only idWM and the return value reach the caller.
            retVal = core.ReadWM32_withParams(img, imageParams, ref wmDetectionCode, ref idWM, ref copyNumber);            

            return retVal;
        }
    }
}
