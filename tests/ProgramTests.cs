/*
 * Exercises Program in two ways: through its non-public Main, invoked by reflection with
 * Console.Out captured, and through its static watermarkEmbed, watermarkRead and getIdWM. Parallel
 * test runs are turned off for the whole assembly, because Run swaps the process-wide Console.Out
 * and Form1Tests writes files beside the startup path. Marked images are saved as JPEG, PNG and
 * GIF to check whether the mark survives lossy and palette encoding, and the Spanish messages that
 * Main prints are matched exactly.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using WMEmbed;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WMEmbed.Tests
{
    public class ProgramTests
    {
        // A 24bpp picture with gradients, so that the mark is not read off a flat image.
        private static Bitmap Picture()
        {
            // At 320x240 the picture holds 40 × 30 = 1200 blocks of 8 by 8 pixels, well above the
            // 48 × 4 = 192 blocks that qmblcore needs.
            Bitmap img = new Bitmap(320, 240, PixelFormat.Format24bppRgb);
            for (int y = 0; y < img.Height; y++)
            {
                for (int x = 0; x < img.Width; x++)
                {
                    // The modulo keeps each channel within 0 to 255; for example, red at x = 40, y
                    // = 0 is 280 % 256 = 24, so neighbouring blocks differ.
                    img.SetPixel(x, y, Color.FromArgb((x * 7 + y) % 256, y % 256, (x + 2 * y) % 256));
                }
            }
            return img;
        }

        private static string Run(params string[] args)
        {
            TextWriter before = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Exceptions thrown inside Main reach the caller wrapped in
                // TargetInvocationException.
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                // Restored in finally, so a Main that throws does not leave later tests writing
                // into this StringWriter.
                Console.SetOut(before);
            }
            return output.ToString();
        }

        [Fact]
        public void ReaderPrintsTheIdOfAMarkedImageAndNotFoundForAnUnmarkedOne()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            Bitmap img = Picture();
            // Saved before the embed, since the embed changes img in place; this file serves as
            // the unmarked control.
            img.Save(Path.Combine(dir, "plain.bmp"), ImageFormat.Bmp);
            Assert.Equal(0, Program.watermarkEmbed(ref img, 4321, 20, 300, 300, 75, 75));
            img.Save(Path.Combine(dir, "marked.jpg"), ImageFormat.Jpeg);
            img.Save(Path.Combine(dir, "marked.png"), ImageFormat.Png);
            img.Save(Path.Combine(dir, "marked.gif"), ImageFormat.Gif);

            // Trim ignores the whitespace and line ending around the printed message.
            Assert.Equal("Marca encontrada. Watermark ID = 4321", Run("-r", Path.Combine(dir, "marked.jpg")).Trim());
            Assert.Equal("Marca encontrada. Watermark ID = 4321", Run("-r", Path.Combine(dir, "marked.png")).Trim());
            Assert.Equal("Error. Marca no encontrada.", Run("-r", Path.Combine(dir, "plain.bmp")).Trim());
            // A palette may cost the mark, but the reader still answers.
            Assert.Matches("^(Marca encontrada|Error. Marca no encontrada)", Run("-r", Path.Combine(dir, "marked.gif")));
            Directory.Delete(dir, true);
        }

        [Theory]
        [InlineData("-r")]
        [InlineData("-r", "/no/such/image.png")]
        public void BadPathPrintsTheReasonThenTheHelp(params string[] args)
        {
            string output = Run(args);
            // With no path after -r, or with a path that does not exist, the output must open with
            // the invalid-path line followed by its reason, and then contain the help.
            Assert.Matches(@"^Error\. Ruta invalida\. \S", output);
            Assert.Contains("Ayuda WMEmbed", output);
        }

        [Fact]
        public void NoArgumentsPrintsOnlyTheHelp()
        {
            // Removing carriage returns lets the check hold for either line ending; the help must
            // begin with an empty line.
            Assert.StartsWith("\nAyuda WMEmbed", Run().Replace("\r", ""));
        }

        [Fact]
        public void EmbedMarksTheBitmapInPlace()
        {
            Bitmap img = Picture();
            Color before = img.GetPixel(5, 5);
            int idWM = 0;

            Assert.Equal(0, Program.watermarkEmbed(ref img, 77, 20, 300, 300, 75, 75));
            // Pixel (5, 5) lies in the first block, and it must change, which shows the Bitmap
            // passed by ref was marked in place.
            Assert.NotEqual(before, img.GetPixel(5, 5));
            Assert.Equal(0, Program.watermarkRead(img, ref idWM));
            Assert.Equal(77, idWM);
        }

        [Fact]
        public void LicenceNeverGrantsAnId()
        {
            // getIdWM is expected to throw, even for id 1.
            Assert.ThrowsAny<Exception>(() => Program.getIdWM(1));
        }
    }
}
