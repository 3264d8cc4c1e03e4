using System;
using System.IO;
using Xunit;

// Tests share Properties.Settings.Default and open windows, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EmAnalyze
{
    /// <summary>
    /// A main window for each test; the settings a test changes are read anew afterwards.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        internal Form1 form = new Form1();

        internal string Open(byte[] mail)
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, mail);
            form.Open(file);
            File.Delete(file);
            return form.Controls["textBox2"].Text;
        }

        internal Logsheet Score(string text, bool swl = false)
        {
            Summary summary = new Summary();
            Logsheet logsheet = new Logsheet(summary, form);
            logsheet.SWL = swl;
            summary.jarl(text);
            logsheet.jarl(text);
            return logsheet;
        }

        public void Dispose()
        {
            Properties.Settings.Default.Reload();
            form.Dispose();
        }
    }
}
