using System;
using System.IO;
using System.Windows.Forms;

namespace LightMonitor.UI
{
    static class Program
    {
        /// <summary>
        /// The profiles and the Save folder are found relative to the working folder, so it is set to
        /// the program's own folder first.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
