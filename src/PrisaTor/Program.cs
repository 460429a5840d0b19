/*
 * Enables visual styles, then runs TinyProgrammer as the main window when Writer.isTinyProgramer()
 * returns true, and Form1 otherwise.
 */
using System;
using System.Windows.Forms;

namespace PrisaTor
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created.
            Application.SetCompatibleTextRenderingDefault(false);
            Writer writer = new Writer();
            if (writer.isTinyProgramer())
                Application.Run(new TinyProgrammer());
            else
                Application.Run(new Form1 ());
        }
    }
}
