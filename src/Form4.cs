/*
 * A fixed dialog owned by the main window, with a progress bar and a stop button, for long reads
 * on the UI thread. A caller sets Maximum, calls Value per step and polls Abort, which the stop
 * button sets and nothing in the class clears.
 */
using System;
using System.Windows.Forms;

namespace EmAnalyze
{
    /// <summary>
    /// Progress window that Logsheet shows while it reads a log line by line on the UI thread.
    /// </summary>
    public partial class Form4 : Form
    {
        bool abort = false;

        public Form4(Form1 fm)
        {
            InitializeComponent();
            Owner = fm;
        }

        //---------------------------------------------------------------------------
        //  中止ボタンが押されたかどうか
        //---------------------------------------------------------------------------
        public bool Abort
        {
            get { return abort; }
        }

        public void Maximum(int n)
        {
            progressBar1.Maximum = n;
        }

        //---------------------------------------------------------------------------
        //  進行状況を表示し、中止ボタンを押せるようにイベントを処理する
        //---------------------------------------------------------------------------
        public void Value(int n)
        {
            // Values above the maximum are clamped so the bar does not throw; DoEvents then lets
            // the window repaint and a stop click run in the middle of the loop.
            progressBar1.Value = Math.Min(n, progressBar1.Maximum);
            Application.DoEvents();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            abort = true;
        }
    }
}
