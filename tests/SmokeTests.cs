using System;
using System.Windows.Forms;
using Xunit;

namespace PrisaTor.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Paths()
        {
            Console.WriteLine("startup " + Application.StartupPath + " exe " + Application.ExecutablePath + " thread " + System.Threading.Thread.CurrentThread.ManagedThreadId + " " + System.Threading.Thread.CurrentThread.GetApartmentState());
            Form1 f = new Form1();
            f.Show();
            Application.DoEvents();
            f.Close();
        }
    }
}
