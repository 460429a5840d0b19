// Stand-in for the separate LCD firmware demo program that Form1's Demo button starts
// (LCDDemo\LCD_FirmwareDemo.exe beside the tool). That program is not in this repository; this
// one only opens a window that says it started.
using System;
using System.Windows.Forms;

namespace LCDDemo
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Console.WriteLine("LCD firmware demo (stand-in) started");
            Form form = new Form();
            form.Text = "LCD Firmware Demo";
            Label label = new Label();
            label.Text = "LCD firmware demo (stand-in) started.";
            label.Dock = DockStyle.Fill;
            form.Controls.Add(label);
            Application.Run(form);
        }
    }
}
