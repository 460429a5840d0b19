using System;
using System.Windows.Forms;

namespace PrisaTor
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
            // Runs the programmer form on this STA thread; the form's Load handler enforces the
            // single running copy.
            Application.Run(new TinyProgrammer());
        }
    }
}
