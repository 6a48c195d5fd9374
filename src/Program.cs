using System;
using System.Windows.Forms;

namespace GDIExplorerUI
{
    public static class Program
    {
        /// <summary>
        /// Opens the main window, with the image named by the first argument, if any.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }
}
