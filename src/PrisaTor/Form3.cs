/*
 * An image-editing dialog that copies the picture named by the main form into an in-memory bitmap
 * `bm`. It lets the user rotate, flip, brighten or zoom that bitmap, then saves it as a .bmp in a
 * tmp folder next to the program. The main form's map entry is then pointed at the saved copy.
 * `bm` is the shared state: each button edits or replaces it, the picture box always displays it,
 * and both OK and closing the form dispose it. The form must be shown so that `Form3_Load` runs
 * before any button can use `bm`.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace PrisaTor
{
    public class Form3 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Source of the image name and the name-to-path map at load time, and the place where OK
        /// saves the bitmap and records the new path.
        /// </summary>
        private Form1 mainForm;
        /// <summary>
        /// Holds 1 while the picture box is in Zoom mode and 0 while it is in Normal mode; only the
        /// Zoom and Mirror handlers change it.
        /// </summary>
        private uint m_bIsZoom = 0;
        /// <summary>
        /// The working picture, and the same object the picture box shows. Rotate and Mirror change
        /// it in place, while Brightness swaps it for a new bitmap.
        /// </summary>
        Bitmap bm;
        private int width_p;
        private int height_p;
        private int width_b;
        private int height_b;

        private string m_sImageName;
        private string m_sImagePath;

        private System.Windows.Forms.PictureBox m_pictureBox1;
        private System.Windows.Forms.Button m_ctlRotate;
        private System.Windows.Forms.Button m_ctlMirror;
        private System.Windows.Forms.Button m_ctlClip;
        private System.Windows.Forms.Button m_ctlBrightness;
        private System.Windows.Forms.RichTextBox m_ctlImageInfo;
        private System.Windows.Forms.Label m_labelImageSize;
        private System.Windows.Forms.Label m_labelImageDesc;
        private System.Windows.Forms.Button m_ctlZoom;
        private System.Windows.Forms.Button m_ctlImageOK;
        private System.ComponentModel.IContainer components = null;

        public Form3(Form1 mainForm)
        {
            this.mainForm = mainForm;
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            InitView();
        }

        /// <summary>
        /// Runs after `InitializeComponent`, so these theme fonts and colours override the values
        /// the designer set.
        /// </summary>
        public void InitView()
        {
            this.BackColor = Color.Black;
            this.Opacity = 0.93;
            this.m_pictureBox1.BackColor = Color.Gray;
            this.m_ctlImageInfo.Font = new System.Drawing.Font("Consolas", 12.0f, this.m_ctlImageInfo.Font.Style);
            this.m_ctlImageInfo.BorderStyle = BorderStyle.None;
            this.m_ctlImageInfo.BackColor = Color.Honeydew;
            this.m_ctlRotate.Font = new System.Drawing.Font("Consolas", 12.0f, this.m_ctlRotate.Font.Style);
            this.m_ctlRotate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_ctlRotate.ForeColor = System.Drawing.Color.White;
            this.m_ctlMirror.Font = new System.Drawing.Font("Consolas", 12.0f, this.m_ctlMirror.Font.Style);
            this.m_ctlMirror.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_ctlMirror.ForeColor = System.Drawing.Color.White;
            this.m_ctlBrightness.Font = new System.Drawing.Font("Consolas", 12.0f, this.m_ctlBrightness.Font.Style);
            this.m_ctlBrightness.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_ctlBrightness.ForeColor = System.Drawing.Color.White;
            this.m_ctlZoom.Font = new System.Drawing.Font("Consolas", 12.0f, this.m_ctlZoom.Font.Style);
            this.m_ctlZoom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_ctlZoom.ForeColor = System.Drawing.Color.White;
            this.m_ctlClip.Font = new System.Drawing.Font("Consolas", 12.0f, this.m_ctlClip.Font.Style);
            this.m_ctlClip.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_ctlClip.ForeColor = System.Drawing.Color.White;
            this.m_ctlImageOK.Font = new System.Drawing.Font("Consolas", 12.0f, this.m_ctlImageOK.Font.Style);
            this.m_ctlImageOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_ctlImageOK.ForeColor = System.Drawing.Color.White;
            this.m_labelImageDesc.Font = new System.Drawing.Font("Consolas", 10.0f, this.m_labelImageDesc.Font.Style);
            this.m_labelImageDesc.ForeColor = Color.White;
            this.m_labelImageSize.Font = new System.Drawing.Font("Consolas", 10.0f, this.m_labelImageSize.Font.Style);
            this.m_labelImageSize.ForeColor = Color.White;
        }

        private void Form3_Load(object sender, EventArgs e)
        {
            this.m_sImageName = mainForm.m_sImageName;
            // Map keyed by the listed name; after an OK on this image, it gives the tmp .bmp
            // instead of the first file.
            this.m_sImagePath = mainForm.maps[this.m_sImageName];

            // The picture is copied out of the file and the file is closed again, so OK can save
            // over it when it is already the edited copy.
            using (Image image = Image.FromFile(this.m_sImagePath))
            {
                bm = new Bitmap(image);
            }
            string s = this.m_sImagePath;
            this.m_labelImageDesc.Text = s;
            // The label reads width then height in pixels, for example "640 x 480".
            s = bm.Width.ToString() + " x " + bm.Height.ToString();
            this.m_labelImageSize.Text = s;

            // Frees any image the box already shows before `bm` takes its place.
            if (m_pictureBox1.Image != null) m_pictureBox1.Image.Dispose();

            width_b = m_pictureBox1.Width;
            height_b = m_pictureBox1.Height;

            width_p = bm.Width;
            height_p = bm.Height;

            // Normal mode draws the bitmap at full size from the top-left corner, so anything past
            // the 455 x 284 box is cut off until Zoom is pressed.
            m_pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            m_pictureBox1.Image = bm;
        }

        private void m_ctlRotate_Click(object sender, EventArgs e)
        {
            if (bm != null)
            {
                // Each press turns the picture 90 degrees clockwise. That swaps width and height, so
                // the size label is refreshed after every press.
                bm.RotateFlip(RotateFlipType.Rotate90FlipNone);
                m_pictureBox1.Image = bm;
                string s = bm.Width.ToString() + " x " + bm.Height.ToString();
                this.m_labelImageSize.Text = s;
            }
        }

        private void m_ctlMirror_Click(object sender, EventArgs e)
        {
            if (bm != null)
            {
                // `Rotate180FlipX` gives the same result as a top-to-bottom flip, so width and
                // height stay the same, although the label is still refreshed.
                bm.RotateFlip(RotateFlipType.Rotate180FlipX);
                // Mirror switches to Zoom mode, so the next Zoom press switches back to Normal.
                m_pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                m_bIsZoom = 1;
                m_pictureBox1.Image = bm;
                string s = bm.Width.ToString() + " x " + bm.Height.ToString();
                this.m_labelImageSize.Text = s;
            }
        }

        private void Form3_FormClosed(object sender, FormClosedEventArgs e)
        {
            bm.Dispose();
        }

        /// <summary>
        /// Toggles between Zoom, which scales the whole picture into the box keeping its aspect,
        /// and Normal; nothing happens before a bitmap is loaded.
        /// </summary>
        private void m_ctlZoom_Click(object sender, EventArgs e)
        {
            if (bm != null)
            {
                if (m_bIsZoom == 1)
                {
                    m_pictureBox1.SizeMode = PictureBoxSizeMode.Normal;
                    m_bIsZoom = 0;
                }
                else
                {
                    m_pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                    m_bIsZoom = 1;
                }
            }
        }

        private void m_ctlBrightness_Click(object sender, EventArgs e)
        {
            if (bm != null)
            {
                // Each press adds 50 to every channel of the current result, so repeated presses
                // keep brightening until channels reach 255.
                bm = this.SetBrightness(bm, 50);

                // The box still holds the previous `bm`, so this frees the old bitmap before the
                // brighter copy is shown.
                if (m_pictureBox1.Image != null) m_pictureBox1.Image.Dispose();

                m_pictureBox1.Image = bm;
            }
        }

        /// <summary>
        /// Draws the whole source stretched into a new bitmap of exactly `size`, so aspect ratio is
        /// not kept. The caller owns both bitmaps.
        /// </summary>
        public static Bitmap ResizeImage(Bitmap imgToResize, Size size)
        {
            Bitmap bitmap = new Bitmap(size.Width, size.Height);

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(imgToResize, 0, 0, size.Width, size.Height);
            }

            return bitmap;
        }

        public Bitmap SetBrightness(Bitmap bm, int brightness)
        {
            // Works on a clone, so the passed bitmap is left unchanged and the caller decides what
            // to free.
            Bitmap bmap = (Bitmap)bm.Clone();
            Color c;

            // Limits the offset to -255..255, so any input can at most saturate every channel.
            if (brightness < -255) brightness = -255;
            if (brightness > 255) brightness = 255;

            for (int i = 0; i < bmap.Width; i++)
            {
                for (int j = 0; j < bmap.Height; j++)
                {
                    c = bmap.GetPixel(i, j);
                    int cR = c.R + brightness;
                    int cG = c.G + brightness;
                    int cB = c.B + brightness;

                    // A channel pushed below 0 becomes 1, and one above 255 becomes 255. For
                    // example, R = 230 with +50 gives 280, stored as 255.
                    if (cR < 0) cR = 1;
                    if (cR > 255) cR = 255;

                    if (cG < 0) cG = 1;
                    if (cG > 255) cG = 255;

                    if (cB < 0) cB = 1;
                    if (cB > 255) cB = 255;

                    // The three-argument `FromArgb` yields an opaque colour, so any transparency
                    // in the source is lost. `GetPixel`/`SetPixel` per pixel makes the cost grow
                    // with width times height.
                    bmap.SetPixel(i, j, Color.FromArgb((byte)cR, (byte)cG, (byte)cB));
                }
            }
            return bmap;
        }

        /// <summary>
        /// Saves the edited bitmap, updates the main form's map, releases the bitmap and closes the
        /// dialog.
        /// </summary>
        private void m_ctlImageOK_Click(object sender, EventArgs e)
        {
            string sSourcePath = MakeAppDir("tmp");
            string filename = Path.GetFileNameWithoutExtension(this.m_sImagePath);
            string sSourceFilename;

            // Only the base name is kept and the extension becomes .bmp. For example, picture.jpg
            // is saved as tmp\picture.bmp under the startup folder, overwriting an earlier copy of
            // the same name.
            sSourceFilename = sSourcePath + Path.DirectorySeparatorChar + filename + ".bmp";
            mainForm.SaveBitmap(bm, sSourceFilename);

            // Points the map entry for the listed name at the saved copy, so opening the same
            // image again shows the edited version.
            mainForm.maps[this.m_sImageName] = this.m_sImagePath = sSourceFilename;
            bm.Dispose();
            this.Close();
        }

        public string GetAppDir()
        {
            return Application.StartupPath;
        }

        /// <summary>
        /// Returns the startup folder joined with `sDirName`, creating it if needed; an existing
        /// folder is left as is.
        /// </summary>
        public string MakeAppDir(string sDirName)
        {
            string szAppDir;

            szAppDir = Application.StartupPath + Path.DirectorySeparatorChar + sDirName;
            Directory.CreateDirectory(szAppDir);

            return szAppDir;
        }

        /// <summary>
        /// Disposes designer components; the working bitmap is released by the OK and FormClosed
        /// handlers instead.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls, and wires Click handlers to the Rotate, Mirror,
        /// Brightness, Zoom and OK buttons plus the form's Load and FormClosed events.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_ctlRotate = new System.Windows.Forms.Button();
            this.m_ctlMirror = new System.Windows.Forms.Button();
            this.m_ctlClip = new System.Windows.Forms.Button();
            this.m_ctlBrightness = new System.Windows.Forms.Button();
            this.m_ctlImageInfo = new System.Windows.Forms.RichTextBox();
            this.m_labelImageSize = new System.Windows.Forms.Label();
            this.m_labelImageDesc = new System.Windows.Forms.Label();
            this.m_ctlZoom = new System.Windows.Forms.Button();
            this.m_ctlImageOK = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // m_pictureBox1
            // 
            this.m_pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pictureBox1.Location = new System.Drawing.Point(22, 43);
            this.m_pictureBox1.Name = "m_pictureBox1";
            this.m_pictureBox1.Size = new System.Drawing.Size(455, 284);
            this.m_pictureBox1.TabIndex = 0;
            this.m_pictureBox1.TabStop = false;
            // 
            // m_ctlRotate
            // 
            this.m_ctlRotate.Location = new System.Drawing.Point(534, 43);
            this.m_ctlRotate.Name = "m_ctlRotate";
            this.m_ctlRotate.Size = new System.Drawing.Size(69, 46);
            this.m_ctlRotate.TabIndex = 1;
            this.m_ctlRotate.Text = "Rotate";
            this.m_ctlRotate.UseVisualStyleBackColor = true;
            this.m_ctlRotate.Click += new System.EventHandler(this.m_ctlRotate_Click);
            // 
            // m_ctlMirror
            // 
            this.m_ctlMirror.Location = new System.Drawing.Point(534, 104);
            this.m_ctlMirror.Name = "m_ctlMirror";
            this.m_ctlMirror.Size = new System.Drawing.Size(69, 46);
            this.m_ctlMirror.TabIndex = 2;
            this.m_ctlMirror.Text = "Mirror";
            this.m_ctlMirror.UseVisualStyleBackColor = true;
            this.m_ctlMirror.Click += new System.EventHandler(this.m_ctlMirror_Click);
            // 
            // m_ctlClip
            // 
            this.m_ctlClip.Location = new System.Drawing.Point(534, 165);
            this.m_ctlClip.Name = "m_ctlClip";
            this.m_ctlClip.Size = new System.Drawing.Size(69, 46);
            this.m_ctlClip.TabIndex = 3;
            this.m_ctlClip.Text = "Clip";
            this.m_ctlClip.UseVisualStyleBackColor = true;
            // 
            // m_ctlBrightness
            // 
            this.m_ctlBrightness.Location = new System.Drawing.Point(534, 226);
            this.m_ctlBrightness.Name = "m_ctlBrightness";
            this.m_ctlBrightness.Size = new System.Drawing.Size(69, 46);
            this.m_ctlBrightness.TabIndex = 4;
            this.m_ctlBrightness.Text = "Brightness";
            this.m_ctlBrightness.UseVisualStyleBackColor = true;
            this.m_ctlBrightness.Click += new System.EventHandler(this.m_ctlBrightness_Click);
            // 
            // m_ctlImageInfo
            // 
            this.m_ctlImageInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_ctlImageInfo.Location = new System.Drawing.Point(22, 368);
            this.m_ctlImageInfo.Name = "m_ctlImageInfo";
            this.m_ctlImageInfo.ReadOnly = true;
            this.m_ctlImageInfo.Size = new System.Drawing.Size(455, 107);
            this.m_ctlImageInfo.TabIndex = 5;
            this.m_ctlImageInfo.Text = "";
            this.m_ctlImageInfo.Visible = false;
            // 
            // m_labelImageSize
            // 
            this.m_labelImageSize.AutoSize = true;
            this.m_labelImageSize.Location = new System.Drawing.Point(22, 340);
            this.m_labelImageSize.Name = "m_labelImageSize";
            this.m_labelImageSize.Size = new System.Drawing.Size(35, 12);
            this.m_labelImageSize.TabIndex = 6;
            this.m_labelImageSize.Text = "? x ?";
            // 
            // m_labelImageDesc
            // 
            this.m_labelImageDesc.AutoSize = true;
            this.m_labelImageDesc.Location = new System.Drawing.Point(20, 17);
            this.m_labelImageDesc.Name = "m_labelImageDesc";
            this.m_labelImageDesc.Size = new System.Drawing.Size(35, 12);
            this.m_labelImageDesc.TabIndex = 7;
            this.m_labelImageDesc.Text = "?????";
            // 
            // m_ctlZoom
            // 
            this.m_ctlZoom.Location = new System.Drawing.Point(534, 288);
            this.m_ctlZoom.Name = "m_ctlZoom";
            this.m_ctlZoom.Size = new System.Drawing.Size(69, 46);
            this.m_ctlZoom.TabIndex = 8;
            this.m_ctlZoom.Text = "Zoom";
            this.m_ctlZoom.UseVisualStyleBackColor = true;
            this.m_ctlZoom.Click += new System.EventHandler(this.m_ctlZoom_Click);
            // 
            // m_ctlImageOK
            // 
            this.m_ctlImageOK.Location = new System.Drawing.Point(534, 429);
            this.m_ctlImageOK.Name = "m_ctlImageOK";
            this.m_ctlImageOK.Size = new System.Drawing.Size(69, 46);
            this.m_ctlImageOK.TabIndex = 14;
            this.m_ctlImageOK.Text = "OK";
            this.m_ctlImageOK.UseVisualStyleBackColor = true;
            this.m_ctlImageOK.Click += new System.EventHandler(this.m_ctlImageOK_Click);
            // 
            // Form3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(652, 499);
            this.Controls.Add(this.m_ctlImageOK);
            this.Controls.Add(this.m_ctlZoom);
            this.Controls.Add(this.m_labelImageDesc);
            this.Controls.Add(this.m_labelImageSize);
            this.Controls.Add(this.m_ctlImageInfo);
            this.Controls.Add(this.m_ctlBrightness);
            this.Controls.Add(this.m_ctlClip);
            this.Controls.Add(this.m_ctlMirror);
            this.Controls.Add(this.m_ctlRotate);
            this.Controls.Add(this.m_pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "Form3";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Form3";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form3_FormClosed);
            this.Load += new System.EventHandler(this.Form3_Load);
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
