using System;
using System.Windows.Forms;

namespace XSOC_Gui
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [System.STAThread]
        static void Main()
        {
            // Visual styles must be enabled before any form or control is created, so this stays
            // ahead of Application.Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new guiForm());
        }
    }
}
