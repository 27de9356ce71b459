/*
 * Starts the Windows Forms app: turns on visual styles, keeps GDI-based text rendering for
 * controls, then runs frmMain's message loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace VisionDongleFinder
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
