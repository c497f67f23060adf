/*
 * Entry point of the windowed program: enables visual styles, then runs Form1.
 */
using System;
using System.Windows.Forms;

namespace WMEmbed
{
    static class Start
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Form1());
        }
    }
}
