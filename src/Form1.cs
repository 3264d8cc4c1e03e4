/*
 * Reads a saved mail file, walks its MIME parts depth first to collect the plain-text and
 * octet-stream bodies, and joins them with CRLF into the raw text shown in textBox1. That text is
 * parsed as Cabrillo or as a JARL sheet into new summary and logsheet objects. A report with
 * per-band totals, score and error counts then goes to textBox2. The two objects outlive the call
 * and feed the CSV save, which the save button allows only after an analysis ends without an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace EmAnalyze
{
    /// <summary>
    /// Main window: opens a saved mail, scores the log it carries, shows the result and saves it
    /// as CSV.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Replaced by each analyze call and read by button2_Click, SaveCsv and the tests; both are
        /// null until the first analysis.
        /// </summary>
        internal Summary summary;
        internal Logsheet logsheet;

        public Form1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Open(openFileDialog1.FileName);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // summary is set by the time this runs because button2 is enabled only at the end of a
            // successful Open.
            saveFileDialog1.FileName = summary.tag["CALLSIGN"] + ".csv";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                SaveCsv(saveFileDialog1.FileName);
            }
        }

        //---------------------------------------------------------------------------
        //  メールファイルを読み込み、ログを集計して結果を表示する
        //---------------------------------------------------------------------------
        public void Open(string filename)
        {
            // Disabling and clearing first means any exception below leaves the save button off;
            // textBox1 may still show the text if the failure happens inside analyze.
            button2.Enabled = false;
            textBox1.Text = "";
            textBox2.Text = "";
            try
            {
                Mail mail = new Mail(File.ReadAllBytes(filename));
                List<string> texts = new List<string>();
                read(mail.Header, mail.Body, texts);
                string text = string.Join("\r\n", texts);
                textBox1.Text = text;
                analyze(text);
                button2.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("☆" + filename + " を読み込めません。\r\n" + ex.Message, Text);
            }
        }

        //---------------------------------------------------------------------------
        //  text/plain または添付ファイルの本文をデコードして集める
        //  multipart は各パートを順にたどる
        //---------------------------------------------------------------------------
        void read(MailHeader header, MailBody body, List<string> texts)
        {
            if (body.Multiparts.Length > 0)
            {
                foreach (Multipart part in body.Multiparts)
                {
                    read(part.Header, part.Body, texts);
                }
            }
            else if (Regex.IsMatch(header["Content-Type"], @"^(Content-Type:\s*(text/plain|application/octet-stream)\b.*)?$", RegexOptions.IgnoreCase))
            {
                texts.Add(body.Decode(header["Content-Transfer-Encoding"]));
            }
        }

        //---------------------------------------------------------------------------
        //  サマリーシートとログシートを分析し、集計結果を表示する
        //---------------------------------------------------------------------------
        void analyze(string text)
        {
            summary = new Summary();
            logsheet = new Logsheet(summary, this);
            logsheet.SWL = checkBox1.Checked;
            if (Properties.Settings.Default.MultiListFileEnable)
            {
                // Path.Combine returns the second path unchanged when it is rooted, so the setting
                // may hold an absolute path, as in the tests; a missing file throws and Open
                // reports it.
                logsheet.multilist = new List<string>(File.ReadAllLines(Path.Combine(Application.StartupPath, Properties.Settings.Default.MultiListFile)));
            }
            // The marker may appear anywhere in the joined text, in any case; without it the whole
            // text is treated as a JARL sheet.
            bool cabrillo = Regex.IsMatch(text, @"START-OF-LOG:", RegexOptions.IgnoreCase);
            if (cabrillo)
            {
                summary.cabrillo(text);
                logsheet.cabrillo(text);
            }
            else
            {
                summary.jarl(text);
                logsheet.jarl(text);
            }

            string str = summary.Error + logsheet.Error;
            if (!cabrillo)
            {
                // Required summary tags come from one setting separated by |, and only JARL sheets
                // are checked against them.
                foreach (string name in Properties.Settings.Default.SummaryRequired.Split('|'))
                {
                    if (summary.tag[name] == "")
                    {
                        str += "☆" + name + " がありません。\r\n";
                    }
                }
            }
            str += "\r\nCALLSIGN     : " + summary.tag["CALLSIGN"] + "\r\n";
            str += "CATEGORYCODE : " + summary.tag["CATEGORYCODE"] + "\r\n\r\n";
            string format = "{0,-6} {1,6} {2,6} {3,6}\r\n";
            str += String.Format(format, "BAND", "QSO", "POINT", "MULTI");
            int stations = 0, points = 0, multis = 0;
            // Rows follow the enumeration order of the dictionary total_score returns; the totals
            // are summed here rather than read from it.
            foreach (Total t in logsheet.total_score().Values)
            {
                str += String.Format(format, t.Band, t.Stations, t.Points, t.Multis);
                stations += t.Stations;
                points += t.Points;
                multis += t.Multis;
            }
            str += String.Format(format, "TOTAL", stations, points, multis);
            // The score multiplies the overall point and multiplier totals, not per-band products;
            // in FormTests, 4 points and 3 multipliers give 12.
            str += "SCORE        : " + (points * multis) + "\r\n";
            str += "最終交信時刻 : " + logsheet.LastQsoTime + "\r\n";
            str += String.Format("コールサインエラー {0}  ナンバーエラー {1}  モード・バンドエラー {2}  2行のQSO {3}\r\n\r\n", logsheet.callerrors, logsheet.noerrors, logsheet.moderrors, logsheet.twolines);
            str += logsheet.Text;
            textBox2.Text = str;
        }

        //---------------------------------------------------------------------------
        //  集計したログを CSV で保存する
        //---------------------------------------------------------------------------
        public void SaveCsv(string filename)
        {
            try
            {
                File.WriteAllText(filename, logsheet.Logcsv, Encoding.Default);
            }
            catch (Exception ex)
            {
                MessageBox.Show("☆" + ex.Message, Text);
            }
        }
    }
}
