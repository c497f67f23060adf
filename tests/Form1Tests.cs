/*
 * Drives Form1 through its embed, read and personal-details paths against logo.bmp and photo.jpg,
 * which the constructor copies beside Application.StartupPath and Dispose removes again, along
 * with logoOut.bmp and Card.bmp. xUnit builds a new instance for each test, so every test starts
 * with the inputs in place and leaves no outputs behind. Inputs that were already there are
 * neither copied nor deleted, because copied is then false.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WMEmbed;
using Xunit;

namespace WMEmbed.Tests
{
    public class Form1Tests : IDisposable
    {
        // Form1 opens its files beside the program that runs it, which under dotnet test is the
        // test host, away from the files that the build copies beside the tests.
        private readonly bool copied = !File.Exists(Beside("logo.bmp"));

        public Form1Tests()
        {
            if (copied)
            {
                // The source copies sit in the test's own base directory, which is where the build
                // places them.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.bmp"), Beside("logo.bmp"));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "photo.jpg"), Beside("photo.jpg"));
            }
        }

        public void Dispose()
        {
            // File.Delete raises no error for a file that is absent, so tests that never wrote
            // these outputs still get through Dispose.
            File.Delete(Beside("logoOut.bmp"));
            File.Delete(Beside("Card.bmp"));
            if (copied)
            {
                File.Delete(Beside("logo.bmp"));
                File.Delete(Beside("photo.jpg"));
            }
        }

        private static string Beside(string name)
        {
            return Path.Combine(Application.StartupPath, name);
        }

        // logoOut.bmp as Write leaves it, marked through the form behind the licence.
        private static void WriteLogoOut(Form1 form, int idWM)
        {
            Bitmap img = new Bitmap(Beside("logo.bmp"));
            // The test expects 0, meaning success, from an embed at strength 20.
            Assert.Equal(0, form.watermarkEmbed(ref img, idWM, 20));
            img.Save(Beside("logoOut.bmp"));
        }

        [Fact]
        public void WriteStopsAtTheLicenceAndMarksLogoBehindIt()
        {
            Form1 form = new Form1();
            // getIdWM is expected to throw, yet embedding with an id given directly must still
            // succeed.
            Assert.ThrowsAny<Exception>(() => form.getIdWM());

            Bitmap img = new Bitmap(Beside("logo.bmp"));
            int idWM = 0;
            Assert.Equal(0, form.watermarkEmbed(ref img, 100, 20));
            Assert.Equal(0, form.watermarkRead(img, ref idWM));
            Assert.Equal(100, idWM);
        }

        [Fact]
        public void ReadFindsTheMarkInLogoOutAndNoneInTheLogo()
        {
            Form1 form = new Form1();
            WriteLogoOut(form, 150);
            int idWM = 0;

            // The untouched logo must give a nonzero result, so no mark is reported where none was
            // written.
            Assert.NotEqual(0, form.watermarkRead(new Bitmap(Beside("logo.bmp")), ref idWM));
            Assert.Equal(0, form.watermarkRead(new Bitmap(Beside("logoOut.bmp")), ref idWM));
            Assert.Equal(150, idWM);
        }

        [Fact]
        public void SetPersonalDetailsWritesACardThatStillHoldsTheMark()
        {
            Form1 form = new Form1();
            WriteLogoOut(form, 199);
            // Deleted first, so the Card.bmp read below can only be the one this click wrote.
            File.Delete(Beside("Card.bmp"));
            // Shown first, because PerformClick does nothing on a button that cannot be selected,
            // such as one on a hidden form.
            form.Show();
            ((Button)form.Controls["btnSetPersonalDetails"]).PerformClick();
            form.Close();

            Bitmap card = new Bitmap(Beside("Card.bmp"));
            int idWM = 0;
            // Card.bmp must differ from logoOut.bmp at (880, 150), showing that the click drew
            // there, while the mark must still read back as 199.
            Assert.NotEqual(new Bitmap(Beside("logoOut.bmp")).GetPixel(880, 150), card.GetPixel(880, 150));
            Assert.Equal(0, form.watermarkRead(card, ref idWM));
            Assert.Equal(199, idWM);
        }
    }
}
