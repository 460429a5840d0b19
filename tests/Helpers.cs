using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace PrisaTor.Tests
{
    /// <summary>
    /// A fresh stand-in board for one test: PRISATOR_BOARD names a new flash file.
    /// </summary>
    sealed class TestBoard : IDisposable
    {
        public readonly string FilePath = Path.Combine(Path.GetTempPath(), "prisator-" + Guid.NewGuid().ToString("N") + ".board");

        public TestBoard()
        {
            Environment.SetEnvironmentVariable("PRISATOR_BOARD", FilePath);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PRISATOR_BOARD", null);
            File.Delete(FilePath);
        }
    }

    /// <summary>
    /// Records what a programming run reports.
    /// </summary>
    class ProgressLog : IProgress
    {
        public string Lable;

        public bool updateProgress(int percent, int stage)
        {
            return true;
        }

        public bool setLable(string info)
        {
            Lable = info;
            return true;
        }
    }

    static class Ui
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Any).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Any).SetValue(target, value);
        }

        /// <summary>
        /// Calls a handler or other method the form keeps private.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Runs run while a timer answers each modal window that opens (the timer ticks inside
        /// the modal loop).
        /// </summary>
        public static void WhileModal(Action<Form> answer, Action run)
        {
            HashSet<Form> answered = new HashSet<Form>();
            Timer timer = new Timer();
            timer.Interval = 300;
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.Modal && answered.Add(form))
                    {
                        answer(form);
                        return;
                    }
                }
            };
            timer.Start();
            try
            {
                run();
            }
            finally
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Pumps messages until done holds or the time runs out.
        /// </summary>
        public static bool Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return done();
        }
    }

    static class Pictures
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "prisator-pictures");

        /// <summary>
        /// Saves a picture whose pixels come from color; the extension picks png or bmp.
        /// </summary>
        public static string Make(string name, int width, int height, Func<int, int, Color> color)
        {
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, name);
            using (Bitmap bmp = new Bitmap(width, height))
            {
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        bmp.SetPixel(x, y, color(x, y));
                bmp.Save(path, name.EndsWith(".png") ? ImageFormat.Png : ImageFormat.Bmp);
            }
            return path;
        }

        /// <summary>
        /// The version record as Form1 builds it: 0x08, three zeros, 'V', the tag, two zeros.
        /// </summary>
        public static byte[] VersionRecord(string tag)
        {
            return new byte[] { 0x08, 0, 0, 0, 0x56 }.Concat(tag.Select(c => (byte)c)).Concat(new byte[2]).ToArray();
        }

        public static readonly Color[] Colors = { Color.Red, Color.Lime, Color.Blue, Color.White, Color.Black, Color.Yellow };

        /// <summary>
        /// RGB565 of a color, low byte first: 5 bits red, 6 green, 5 blue.
        /// </summary>
        public static byte[] Rgb565(Color c)
        {
            int v = ((c.R & 0xF8) << 8) | ((c.G & 0xFC) << 3) | (c.B >> 3);
            return new byte[] { (byte)v, (byte)(v >> 8) };
        }
    }

    static class Forms
    {
        static string Config
        {
            get { return Path.Combine(Application.StartupPath, "config.ini"); }
        }

        /// <summary>
        /// A Form1 on its defaults: no config.ini beside the program.
        /// </summary>
        public static Form1 NewForm1()
        {
            File.Delete(Config);
            return new Form1();
        }

        /// <summary>
        /// Puts pictures into the image list as Add does: the bare name listed, mapped to its path.
        /// </summary>
        public static void AddPictures(Form1 form, params string[] paths)
        {
            ListBox list = Ui.Get<ListBox>(form, "m_ctlImage");
            foreach (string path in paths)
            {
                list.Items.Add(Path.GetFileName(path));
                form.maps.Add(Path.GetFileName(path), path);
            }
        }

        /// <summary>
        /// Opens Options as the user does, sets it and presses OK.
        /// </summary>
        public static void Options(Form1 form, Action<Form2> set)
        {
            Ui.WhileModal(dialog =>
            {
                set((Form2)dialog);
                Ui.Find<Button>(dialog, "m_ctlOptionOK").PerformClick();
            }, () => Ui.Call(form, "m_ctlOption_Click", null, EventArgs.Empty));
        }

        /// <summary>
        /// Closes a form and lets the program's closing handlers run.
        /// </summary>
        public static void Close(Form form)
        {
            // The downloader releases its single-instance mutex on closing; closing the handle
            // too lets a later downloader in this process be the first again.
            System.Threading.Mutex mutex = form is TinyProgrammer ? Ui.Get<System.Threading.Mutex>(form, "mutex") : null;
            form.Close();
            Application.DoEvents();
            if (mutex != null)
                mutex.Dispose();
        }
    }
}
