/*
 * Options dialog that edits settings held in public fields of the Form1 passed to its constructor.
 * When the form loads, UpdateComponent(0) copies Form1's resize, header and endian flags, resize
 * width and height, and BMP type into the controls. The OK button calls UpdateComponent(1) to copy
 * the control values back into Form1 and then closes the dialog. The compression controls are
 * built here but are not read or written by UpdateComponent.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PrisaTor
{
  ///<summary>
  /// Form2 class used to provide more options to the main form.
  ///<summary>
  public class Form2 : Form
  {
    /// Variable for storing the information from the Form1
    private Form1 mainForm;

    public Form2(Form1 mainForm)
    {
      // The reference is stored first. InitializeComponent must run before Init, because InitView
      // sets fonts on controls that InitializeComponent creates; in the other order those controls
      // would still be null and InitView would throw.
      this.mainForm = mainForm;
      InitializeComponent();
      this.Init();
    }

    public void Init()
    {
      this.InitView();
    }

    public void InitView()
    {
      this.BackColor = System.Drawing.Color.FromArgb(244, 245, 246);
      // Each font keeps the control's current style and changes only the size to 12 points and the
      // family name, which comes from the same lookup call on every line.
      this.m_groupBox1.Font = new System.Drawing.Font(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(3004), 12f, this.m_groupBox1.Font.Style);
      this.m_groupBox2.Font = new System.Drawing.Font(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(3004), 12f, this.m_groupBox2.Font.Style);
      this.m_groupBox3.Font = new System.Drawing.Font(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(3004), 12f, this.m_groupBox3.Font.Style);
      this.m_ctlHeader.Font = new System.Drawing.Font(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(3004), 12f, this.m_ctlHeader.Font.Style);
      this.m_ctlEndian.Font = new System.Drawing.Font(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(3004), 12f, this.m_ctlEndian.Font.Style);
      this.m_labelWidth.Font = new System.Drawing.Font(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(3004), 12f, this.m_labelWidth.Font.Style);
      this.m_labelHeight.Font = new System.Drawing.Font(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(3004), 12f, this.m_labelHeight.Font.Style);
      this.m_ctlOptionOK.Font = new System.Drawing.Font(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(3004), 12f, this.m_ctlOptionOK.Font.Style);
      this.m_ctlOptionOK.FlatStyle = FlatStyle.Flat;
      this.m_ctlOptionOK.BackColor = System.Drawing.Color.Green;
      this.m_ctlOptionOK.ForeColor = System.Drawing.Color.White;
    }

    ///<summary>
    /// Event handler for loading the form from the GUI
    ///<summary>
    private void Form2_Load(object sender, EventArgs e)
    {
      // Runs on Load, so Form1's current values fill the controls each time the dialog is shown.
      this.UpdateComponent(0u);
    }

    ///<summary>
    /// Eventhandler for the OK button event. Save the options and close the form
    ///<summary>
    private void m_ctlOptionOK_Click(object sender, EventArgs e)
    {
      // Values are copied back before Close so the controls are read while they still exist.
      this.UpdateComponent(1u);
      this.Close();
    }

    ///<summary>
    /// Auxiliary function used to update each component's value
    ///<summary>
    private void UpdateComponent(uint bSaveAndValidate)
    {
      // A value of 1 copies from the controls into Form1; any other value copies from Form1 into
      // the controls. Flags are stored as 1u or 0u.
      if (bSaveAndValidate == 1u)
      {
        if (this.m_ctlResize.Checked)
          this.mainForm.m_bIsResize = 1u;
        else
          this.mainForm.m_bIsResize = 0u;
        if (this.m_ctlHeader.Checked)
          this.mainForm.m_bIsHeader = 1u;
        else
          this.mainForm.m_bIsHeader = 0u;
        if (this.m_ctlEndian.Checked)
          this.mainForm.m_bIsEndian = 1u;
        else
          this.mainForm.m_bIsEndian = 0u;
        uint size;
        // uint.TryParse sets size to 0 on failure, so empty text, "abc", "-5" or "4294967296" all
        // store a width of 0.
        uint.TryParse(this.m_ctlResizeWidth.Text, out size);
        this.mainForm.m_dwResize_Width = size;
        uint.TryParse(this.m_ctlResizeHeight.Text, out size);
        this.mainForm.m_dwResize_Height = size;
        // If neither BMP radio button is checked, m_iBMPType keeps its old value. The early return
        // skips nothing, since this is the last step.
        if (this.m_ctlBmpType1.Checked)
        {
          this.mainForm.m_iBMPType = 1;
        }
        else
        {
          if (!this.m_ctlBmpType2.Checked)
            return;
          this.mainForm.m_iBMPType = 2;
        }
      }
      else
      {
        // Any value other than 1 unchecks the box.
        if (this.mainForm.m_bIsResize == 1u)
          this.m_ctlResize.Checked = true;
        else
          this.m_ctlResize.Checked = false;
        if (this.mainForm.m_bIsHeader == 1u)
          this.m_ctlHeader.Checked = true;
        else
          this.m_ctlHeader.Checked = false;
        if (this.mainForm.m_bIsEndian == 1u)
          this.m_ctlEndian.Checked = true;
        else
          this.m_ctlEndian.Checked = false;
        this.m_ctlResizeWidth.Text = System.Convert.ToString(this.mainForm.m_dwResize_Width);
        this.m_ctlResizeHeight.Text = System.Convert.ToString(this.mainForm.m_dwResize_Height);
        // For any m_iBMPType other than 1 or 2, neither radio button is set here, so both keep the
        // state the designer gave them.
        if (this.mainForm.m_iBMPType == 1)
        {
          this.m_ctlBmpType1.Checked = true;
        }
        else
        {
          if (this.mainForm.m_iBMPType != 2)
            return;
          this.m_ctlBmpType2.Checked = true;
        }
      }
    }

    private void m_btnSaveBinPath_Click(object sender, EventArgs e)
    {
      new SaveFileDialog()
      {
        // Offers two filter entries, both matching every file; entry 1 is selected.
        Filter = "File(*.*)|*.*|All(*.*)|*.*",
        FilterIndex = 1,
        RestoreDirectory = true
      }.ShowDialog();
    }

    private void m_btnLoadBinPath_Click(object sender, EventArgs e)
    {
    }

    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components;

    private GroupBox m_groupBox1;
    private GroupBox m_groupBox2;
    public RadioButton m_ctlBmpType1;
    public RadioButton m_ctlBmpType2;
    private GroupBox m_groupBox3;
    public CheckBox m_ctlHeader;
    public CheckBox m_ctlEndian;
    public CheckBox m_ctlResize;
    public TextBox m_ctlResizeHeight;
    public TextBox m_ctlResizeWidth;
    public Label m_labelHeight;
    public Label m_labelWidth;
    private Button m_ctlOptionOK;
    private GroupBox groupBox1;
    /// <summary>
    /// compressRLE starts checked, as set in InitializeComponent.
    /// </summary>
    public RadioButton compressRLE2;
    public RadioButton compressRLE;
    public RadioButton compressNONE;
    public CheckBox isCompress;

    ///<summary> 
    /// Free resources
    ///<summary>
    ///<param name="disposing">TRUE if should free managed resources</param>
    protected override void Dispose(bool disposing)
    {
      // Owned components are released only on explicit disposal, not when called from a finalizer.
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    ///<summary>
    /// Required Method Using GUI. To modify, use GUI !
    ///<summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (Form2));
      this.m_groupBox1 = new GroupBox();
      this.m_ctlBmpType2 = new RadioButton();
      this.m_ctlBmpType1 = new RadioButton();
      this.m_groupBox2 = new GroupBox();
      this.m_ctlResizeHeight = new TextBox();
      this.m_ctlResizeWidth = new TextBox();
      this.m_labelHeight = new Label();
      this.m_labelWidth = new Label();
      this.m_ctlResize = new CheckBox();
      this.m_groupBox3 = new GroupBox();
      this.m_ctlEndian = new CheckBox();
      this.m_ctlHeader = new CheckBox();
      this.m_ctlOptionOK = new Button();
      this.groupBox1 = new GroupBox();
      this.isCompress = new CheckBox();
      this.compressRLE2 = new RadioButton();
      this.compressRLE = new RadioButton();
      this.compressNONE = new RadioButton();
      this.m_groupBox1.SuspendLayout();
      this.m_groupBox2.SuspendLayout();
      this.m_groupBox3.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      this.m_groupBox1.Controls.Add(this.m_ctlBmpType2);
      this.m_groupBox1.Controls.Add(this.m_ctlBmpType1);
      componentResourceManager.ApplyResources(this.m_groupBox1, "m_groupBox1");
      this.m_groupBox1.Name = "m_groupBox1";
      this.m_groupBox1.TabStop = false;
      componentResourceManager.ApplyResources(this.m_ctlBmpType2, "m_ctlBmpType2");
      this.m_ctlBmpType2.Name = "m_ctlBmpType2";
      this.m_ctlBmpType2.TabStop = true;
      this.m_ctlBmpType2.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources(this.m_ctlBmpType1, "m_ctlBmpType1");
      this.m_ctlBmpType1.Name = "m_ctlBmpType1";
      this.m_ctlBmpType1.TabStop = true;
      this.m_ctlBmpType1.UseVisualStyleBackColor = true;
      this.m_groupBox2.Controls.Add(this.m_ctlResizeHeight);
      this.m_groupBox2.Controls.Add(this.m_ctlResizeWidth);
      this.m_groupBox2.Controls.Add(this.m_labelHeight);
      this.m_groupBox2.Controls.Add(this.m_labelWidth);
      this.m_groupBox2.Controls.Add(this.m_ctlResize);
      componentResourceManager.ApplyResources(this.m_groupBox2, "m_groupBox2");
      this.m_groupBox2.Name = "m_groupBox2";
      this.m_groupBox2.TabStop = false;
      componentResourceManager.ApplyResources(this.m_ctlResizeHeight, "m_ctlResizeHeight");
      this.m_ctlResizeHeight.Name = "m_ctlResizeHeight";
      componentResourceManager.ApplyResources(this.m_ctlResizeWidth, "m_ctlResizeWidth");
      this.m_ctlResizeWidth.Name = "m_ctlResizeWidth";
      componentResourceManager.ApplyResources(this.m_labelHeight, "m_labelHeight");
      this.m_labelHeight.Name = "m_labelHeight";
      componentResourceManager.ApplyResources(this.m_labelWidth, "m_labelWidth");
      this.m_labelWidth.Name = "m_labelWidth";
      componentResourceManager.ApplyResources(this.m_ctlResize, "m_ctlResize");
      this.m_ctlResize.Name = "m_ctlResize";
      this.m_ctlResize.UseVisualStyleBackColor = true;
      this.m_groupBox3.Controls.Add(this.m_ctlEndian);
      this.m_groupBox3.Controls.Add(this.m_ctlHeader);
      componentResourceManager.ApplyResources(this.m_groupBox3, "m_groupBox3");
      this.m_groupBox3.Name = "m_groupBox3";
      this.m_groupBox3.TabStop = false;
      componentResourceManager.ApplyResources(this.m_ctlEndian, "m_ctlEndian");
      this.m_ctlEndian.Name = "m_ctlEndian";
      this.m_ctlEndian.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources(this.m_ctlHeader, "m_ctlHeader");
      this.m_ctlHeader.Name = "m_ctlHeader";
      this.m_ctlHeader.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources(this.m_ctlOptionOK, "m_ctlOptionOK");
      this.m_ctlOptionOK.Name = "m_ctlOptionOK";
      this.m_ctlOptionOK.UseVisualStyleBackColor = true;
      this.m_ctlOptionOK.Click += new EventHandler(this.m_ctlOptionOK_Click);
      this.groupBox1.Controls.Add(this.isCompress);
      this.groupBox1.Controls.Add(this.compressRLE2);
      this.groupBox1.Controls.Add(this.compressRLE);
      this.groupBox1.Controls.Add(this.compressNONE);
      componentResourceManager.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      componentResourceManager.ApplyResources(this.isCompress, "isCompress");
      this.isCompress.Name = "isCompress";
      this.isCompress.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources(this.compressRLE2, "compressRLE2");
      this.compressRLE2.Name = "compressRLE2";
      this.compressRLE2.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources(this.compressRLE, "compressRLE");
      this.compressRLE.Checked = true;
      this.compressRLE.Name = "compressRLE";
      this.compressRLE.TabStop = true;
      this.compressRLE.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources(this.compressNONE, "compressNONE");
      this.compressNONE.Name = "compressNONE";
      this.compressNONE.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.m_ctlOptionOK);
      this.Controls.Add(this.m_groupBox3);
      this.Controls.Add(this.m_groupBox2);
      this.Controls.Add(this.m_groupBox1);
      this.FormBorderStyle = FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.Name = "Form2";
      this.TopMost = true;
      this.Load += new EventHandler(this.Form2_Load);
      this.m_groupBox1.ResumeLayout(false);
      this.m_groupBox1.PerformLayout();
      this.m_groupBox2.ResumeLayout(false);
      this.m_groupBox2.PerformLayout();
      this.m_groupBox3.ResumeLayout(false);
      this.m_groupBox3.PerformLayout();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
