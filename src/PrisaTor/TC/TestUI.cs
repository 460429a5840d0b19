/*
 * Form that starts the two test cases from its buttons and serves as their IProgress. setLable
 * only stores text, while updateProgress clamps the percentage, moves to the UI thread if needed,
 * and then shows the stored text and value. The tests run synchronously inside the click handlers
 * on the UI thread.
 */
using System;
using System.Windows.Forms;

namespace PrisaTor.TC
{
    public partial class TestUI : Form,IProgress
    {
        delegate bool updateProgressBarEventHandler(int percent,int stage); 
       
        private string progresslable;
        public TestUI()
        {
            InitializeComponent();

        }

      

        private void bStart_Click(object sender, EventArgs e)
        {
            HT32FTestCase tc = new HT32FTestCase();
            tc.start(this);
        }
        public bool updateProgress(int percent,int stage)
        {
            if (percent > 100)
            {
                percent = 100;
            }
            if (percent < 0)
            {
                percent = 0;
             }
            // When called from another thread, the method re-invokes itself on the UI thread
            // through the delegate and blocks until it returns. percent is already clamped by
            // then, so 150 arrives as 100.
            if (this.progressBar.InvokeRequired)
            {
                updateProgressBarEventHandler ph = new updateProgressBarEventHandler(updateProgress);
                return (Boolean)this.Invoke(ph, new object[] { percent, stage });
              
            }
            else
            {
                this.lInfo.Text = getLable();
                this.progressBar.Value = percent;
                this.lInfo.Refresh();
                return true;
            }
          
           
}
        public string getLable()
        {
            return this.progresslable;
        }
        public bool setLable(String info)
        {
            this.progresslable = info;
            return true;
        }
      

        private void TestUI_Load(object sender, EventArgs e)
        {

        }


        private void bAttach_Click(object sender, EventArgs e)
        {
            AdditionDataTestCase tc = new AdditionDataTestCase();
            tc.start(this);
        }

        

    }
}
