/*
 * Opens each window of the program and checks that its buttons and labels carry text and fit
 * inside the client area. It also checks that every string in Lable resolves.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PrisaTor.platform;
using PrisaTor.Resources;
using Xunit;

namespace PrisaTor.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Every button and label says something and lies inside the window's client area.
        /// </summary>
        static void AssertReadable(Form form)
        {
            form.Show();
            // Pumping once lets layout settle before positions are read.
            Application.DoEvents();
            foreach (Control control in All(form))
            {
                if (!(control is Button || control is Label))
                    continue;
                Assert.False(string.IsNullOrEmpty(control.Text), control.Name);
                Rectangle bounds = control.Bounds;
                // Bounds are relative to the direct parent, so each container's Location up to the
                // form is added to reach form coordinates.
                for (Control parent = control.Parent; parent != form; parent = parent.Parent)
                    bounds.Offset(parent.Location);
                Assert.True(form.ClientRectangle.Contains(bounds), control.Name + " " + bounds);
            }
            Forms.Close(form);
        }

        /// <summary>
        /// Walks depth first, yielding each control before its children.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in All(control))
                    yield return child;
            }
        }

        [Fact]
        public void EachWindowOpensWithReadableControls()
        {
            Form1 form1 = Forms.NewForm1();
            AssertReadable(form1);
            AssertReadable(new Form2(form1));
            AssertReadable(new Form5(form1));
            // TinyProgrammer reads the Reader singleton, so it is cleared before and after.
            Reader.platformReader = null;
            AssertReadable(new TinyProgrammer());
            Reader.platformReader = null;
        }

        [Fact]
        public void EveryLableTextIsThere()
        {
            // Reads each static non-public string property of Lable; a null marks a missing text.
            foreach (PropertyInfo text in typeof(Lable).GetProperties(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if (text.PropertyType == typeof(string))
                    Assert.NotNull(text.GetValue(null));
            }
        }
    }
}
