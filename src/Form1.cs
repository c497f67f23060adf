/*
 * A Windows Forms front end that drives one qmblcore instance from three buttons, all working on
 * files in the application's startup folder. Write loads logo.bmp, takes a mark id from the low
 * end of the licence writing range and passes the locked pixel buffer to the library to embed it.
 * It saves logoOut.bmp only when the library returns 0. Read reopens logoOut.bmp and shows the id
 * detected. The third button draws a resized photo and a line of text onto logoOut.bmp and saves
 * Card.bmp, so both Read and that button expect Write to have run first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;


namespace WMEmbed
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created once in the constructor and shared by getIdWM, watermarkEmbed and watermarkRead.
        /// </summary>
        qmblcore.qmblcore _core;

        public Form1()
        {
            InitializeComponent();
            _core = new qmblcore.qmblcore();
        }

        private void btnWrite_Click(object sender, EventArgs e)
        {
            // getIdWM runs before the try block, so an exception it throws reaches the caller
            // instead of the message box below.
            int idWM = getIdWM();
            int strength = 20;
            int retVal = -1;

            Bitmap img = null;

            try
            {
                img = new System.Drawing.Bitmap(Path.Combine(Application.StartupPath, "logo.bmp"));
                // Passed by ref, but watermarkEmbed never reassigns img; the library changes the
                // pixel memory in place, so the same Bitmap is saved below.
                retVal = watermarkEmbed(ref img, idWM, strength);

                // Only a return of 0 counts as success; any other value is shown to the user as
                // the error code.
                if (retVal == 0)
                {
                    img.Save(Path.Combine(Application.StartupPath, "logoOut.bmp"));
                }
                else
                {
                    MessageBox.Show("Error. No se ha podido marcar la imagen.\nCódigo de error: " + retVal);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Input File. " + ex.Message);
            }
            finally
            {
                // Runs on every path, including when the Bitmap constructor threw and img is still
                // null, which the ?. operator guards against.
                img?.Dispose();
            }

        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            int idWM = 0;
            try
            {
                // The using block releases logoOut.bmp whether or not detection succeeds.
                using (Bitmap img = new Bitmap(Path.Combine(Application.StartupPath, "logoOut.bmp")))
                {
                    // idWM is filled by the library through ref and is shown only when the result
                    // is 0.
                    int resultWM = watermarkRead(img, ref idWM);
                    if (resultWM == 0)
                    {
                        MessageBox.Show("Marca encontrada. Watermark ID = " + idWM);
                    }
                    else
                    {
                        MessageBox.Show("Error. Marca no encontrada.");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error File. " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the lower bound of the licence writing range: for a range string "1000-1999",
        /// Split gives ["1000","1999"] and the result is 1000. A string without '-' makes
        /// SplitRange[1] throw IndexOutOfRangeException, and a non-numeric lower part makes
        /// Int32.Parse throw FormatException.
        /// </summary>
        public int getIdWM()
        {
            int idWM = -1;

            qmblcore.QMBL_LICENSE_RANGE mLicRange = new qmblcore.QMBL_LICENSE_RANGE();
            string licRange = _core.GetLicWritingRange();
            string[] SplitRange = licRange.Split('-');
            string MinRange = SplitRange[0];
            string MaxRange = SplitRange[1];

            int Imin = Int32.Parse(MinRange);

            idWM = Imin;

            return idWM;

        }

        /// <summary>
        /// Incrustacion del watermark
        /// </summary>
        /// <param name="img">Imagen donde se realiza la incrustacion.</param>
        /// <param name="idWM">Mark id to embed.</param>
        /// <param name="strength">Intensity of embedding (20)</param>
        public int watermarkEmbed(ref Bitmap img, int idWM, int strength)
        {
            
            int retVal = 0;

            qmblcore.QMBL_IMAGE_PARAMS imageParams = new qmblcore.QMBL_IMAGE_PARAMS();
            
            // Locks the whole image for read and write in its own pixel format; Scan0 then points
            // at the first row, which the library reads and writes directly.
            BitmapData data = img.LockBits(new Rectangle(0, 0, img.Width, img.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, img.PixelFormat);
            
            imageParams.ImageData = data.Scan0;
            imageParams.Height = img.Height;
            imageParams.Width = img.Width;
            // Resolution values are fixed here, unlike Program.watermarkEmbed, which takes them as
            // parameters.
            imageParams.WpiX = 75;
            imageParams.WpiY = 75;
            imageParams.DpiX = 300;
            imageParams.DpiY = 300;

            // The format is always declared as 24-bit BGR while the lock above uses
            // img.PixelFormat, so logo.bmp is expected to be 24 bits per pixel for the two to
            // agree.
            imageParams.ImageFormat = qmblcore.QMBL_IMAGE_FORMAT.QMBL_IMAGE_FORMAT_BGR_24;
            imageParams.ImageOrientation = qmblcore.QMBL_IMAGE_ORIENTATION.QMBL_IMAGE_ORIENTATION_TOP_BOTTOM;
        
            qmblcore.QMBL_WATERMARK_PARAMS wmParams = new qmblcore.QMBL_WATERMARK_PARAMS();
            wmParams.Id = idWM;
            wmParams.Strength = strength;

            // The library's return code is passed back unchanged; btnWrite_Click treats 0 as
            // success.
            retVal = _core.EmbedWMBMP24RGB(ref wmParams, ref imageParams);            

            // The buffer is unlocked after EmbedWMBMP24RGB has written through Scan0.
            img.UnlockBits(data);

            return retVal;
        }

        /// <summary>
        /// Deteccion del watermark
        /// </summary>
        public int watermarkRead(Bitmap img, ref int idWM)
        {
            // Passed by ref to the library; only the return value and idWM leave this method.
            qmblcore.QMBL_DETECTION_CODES wmDetectionCode = qmblcore.QMBL_DETECTION_CODES.QMBL_WM_COMPLETE;
            qmblcore.QMBL_IMAGE_PARAMS imageParams = new qmblcore.QMBL_IMAGE_PARAMS();

            int copyNumber=0, retVal=0;

            // No ImageData is set here, because the Bitmap itself is handed to the library
            // together with these parameters.
            imageParams.Height = img.Height;
            imageParams.Width = img.Width;            
            imageParams.ImageOrientation = qmblcore.QMBL_IMAGE_ORIENTATION.QMBL_IMAGE_ORIENTATION_TOP_BOTTOM;

            // Maps GDI+ pixel formats to library formats: both 32bpp ARGB variants map to BGRA_32
            // and 16-bit grayscale maps to GRAY_8. Any other format leaves ImageFormat unset by
            // this switch.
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

            retVal = _core.ReadWM32_withParams(img, imageParams, ref wmDetectionCode, ref idWM, ref copyNumber);            

            return retVal;
        }

        /// <summary>
        /// Composes a card image from logoOut.bmp: draws photo.jpg scaled to 70x106 pixels at
        /// (850,100) and a fixed bold 9-point sans-serif text line at (100,200), then saves
        /// Card.bmp. The nested using statements dispose the graphics object, font and bitmaps even
        /// if a step throws, and Graphics.FromImage throws for an indexed pixel format, which the
        /// catch reports.
        /// </summary>
        private void btnSetPersonalDetails_Click(object sender, EventArgs e)
        {
            try
            {
                using (Bitmap img = new Bitmap(Path.Combine(Application.StartupPath, "logoOut.bmp")))
                using (Graphics G = Graphics.FromImage(img))
                using (Image photo_img = new Bitmap(Path.Combine(Application.StartupPath, "photo.jpg")))
                using (Bitmap photo = new Bitmap(photo_img, new Size(70,106)))
                {
                    // Anything drawn beyond the image edge is clipped, so the photo appears only
                    // if logoOut.bmp is wider than 850 pixels.
                    G.DrawImage(photo, /*x,y*/ 850, 100);

                    using (StringFormat format = new StringFormat())
                    using (Font font = new Font(System.Drawing.FontFamily.GenericSansSerif, 9, FontStyle.Bold))
                    {
                        format.Alignment = StringAlignment.Near;

                        G.DrawString("LUCIA MARTA SOLER PRADO", font, System.Drawing.Brushes.Black,
                        new Point(100, 200), format);
                    }

                    // Saves to a different path from the one loaded, because GDI+ keeps
                    // logoOut.bmp open while this Bitmap exists.
                    img.Save(Path.Combine(Application.StartupPath, "Card.bmp"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Set personal details Error. " + ex.Message);
            }
        }
    }
}
