/*
 * End-to-end tests that write a mail to a temp file, open it through Form1, and check the report
 * text, the parsed summary and logsheet, and the saved CSV. Most mails come from JarlMail, a
 * two-part message whose log travels base64-encoded. One test sends a quoted-printable Cabrillo
 * log, and one sends a bare sheet without a summary.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace EmAnalyze
{
    public class FormTests : TestBase
    {
        /// <summary>
        /// The callsign is full-width and lower case; JarlMailIsScored expects the summary to hold
        /// it as JA1ABC.
        /// </summary>
        const string Summary = "<SUMMARYSHEET VERSION=R2.0>\r\n<CONTESTNAME>テスト</CONTESTNAME>\r\n<CATEGORYCODE>XMA</CATEGORYCODE>\r\n"
            + "<CALLSIGN>ｊａ１ａｂｃ</CALLSIGN>\r\n<NAME>山田</NAME>\r\n<ADDRESS>東京都</ADDRESS>\r\n<EMAIL>ja1abc@example.com</EMAIL>\r\n</SUMMARYSHEET>\r\n";

        // A multipart mail as a mailer sends it: an ISO-2022-JP body and the log as a base64 UTF-8
        // attachment, the boundary folded onto a second line and holding regex characters.
        static byte[] JarlMail(string lines)
        {
            string log = Summary + "<LOGSHEET TYPE=JARL>\r\n" + lines + "</LOGSHEET>\r\n";
            return Encoding.ASCII.GetBytes("Subject: log\r\nContent-Type: multipart/mixed;\r\n boundary=\"b+1.x\"\r\n\r\n--b+1.x\r\nContent-Type: text/plain; charset=ISO-2022-JP\r\n\r\n")
                .Concat(Encoding.GetEncoding(50220).GetBytes("ログを送ります。\r\n"))
                .Concat(Encoding.ASCII.GetBytes("--b+1.x\r\nContent-Type: text/plain; charset=UTF-8\r\nContent-Transfer-Encoding: base64\r\n\r\n"
                    + Convert.ToBase64String(Encoding.UTF8.GetBytes(log), Base64FormattingOptions.InsertLineBreaks) + "\r\n--b+1.x--\r\n")).ToArray();
        }

        /// <summary>
        /// The second line repeats the first, the third lacks a callsign and the fourth is on
        /// another band and mode; later assertions pick log entries by these positions.
        /// </summary>
        const string Lines = "2026-06-20 21:01 7 CW JA1ABD 599 10H 599 13M\r\n"
            + "2026-06-20 21:03 7 CW JA1ABD 599 10H 599 13M\r\n"
            + "2026-06-20 21:04 7 CW 599 10H 599 20M\r\n"
            + "2026-06-20 21:10 14 SSB JA2XYZ 59 10H 59 20H\r\n"
            + "2026-06-20 21:15 7 CW JH3AAA 599 10H 599 25M\r\n";

        [Fact]
        public void JarlMailIsScored()
        {
            string result = Open(JarlMail(Lines));
            // The ISO-2022-JP note part is collected too, so the first text box shows both parts.
            Assert.Contains("ログを送ります。", form.Controls["textBox1"].Text);
            Assert.Equal("JA1ABC", form.summary.tag["CALLSIGN"]);
            Total band7 = form.logsheet.total_score()["7"];
            // Four band-7 lines give four stations; the dupe scores nothing, which leaves 3
            // points, with 2 multipliers.
            Assert.Equal(new[] { 4, 3, 2 }, new[] { band7.Stations, band7.Points, band7.Multis });
            ContactLog dupe = form.logsheet.log[1];
            Assert.Equal(0, dupe.Point);
            Assert.Equal("dupe ", dupe.Error);
            Assert.Equal("!call ", form.logsheet.log[2].Error);
            Assert.Contains("SCORE        : 12", result);
        }

        [Fact]
        public void CabrilloMailIsScored()
        {
            // Each QSO line ends in a quoted-printable soft break, so the received number reads
            // 10H only after decoding; the third QSO repeats the first.
            string log = "START-OF-LOG: 3.0\r\nCALLSIGN: JA1ABC\r\n"
                + "QSO:  7010 CW 2026-06-20 2101 JA1ABC        599 13M    JA1ABD        599 10=\r\nH\r\n"
                + "QSO: 14200 PH 2026-06-20 2105 JA1ABC        59  13M    JA2XYZ        59  20=\r\nH\r\n"
                + "QSO:  7012 CW 2026-06-20 2110 JA1ABC        599 13M    JA1ABD        599 10=\r\nH\r\n"
                + "END-OF-LOG:\r\n";
            string result = Open(Encoding.ASCII.GetBytes("Subject: log\r\nContent-Type: text/plain\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n" + log));
            var qsos = form.logsheet.log.Select(q => q.Band + " " + q.Mode + " " + q.RecvMulti + " " + q.Point + " " + q.Multi);
            // PH is expected as SSB and frequencies as band numbers; the repeat scores 0 with an
            // empty multiplier, so the score is 2 points times 2 multipliers, or 4.
            Assert.Equal(new[] { "7 CW 10H 1 10", "14 SSB 20H 1 20", "7 CW 10H 0 " }, qsos);
            Assert.Contains("SCORE        : 4", result);
        }

        [Fact]
        public void MissingSummarySheetIsReported()
        {
            // The mail has no Content-Type at all: the part is still read as text, and the missing
            // sheet and tag are reported.
            string result = Open(Encoding.ASCII.GetBytes("Subject: log\r\n\r\n<LOGSHEET TYPE=JARL>\r\n2026-06-20 21:01 7 CW JA1ABD 599 10H 599 13M\r\n</LOGSHEET>\r\n"));
            Assert.Contains("☆サマリーシート<SUMMARYSHEET> がありません。", result);
            Assert.Contains("☆CALLSIGN がありません。", result);
        }

        [Fact]
        public void CsvIsSaved()
        {
            Open(JarlMail(Lines));
            string file = Path.GetTempFileName();
            form.SaveCsv(file);
            string[] csv = File.ReadAllLines(file, Encoding.Default);
            File.Delete(file);
            Assert.Equal(5, csv.Length);
            // One row per QSO, each starting with the quoted callsign, category code and date.
            Assert.All(csv, line => Assert.StartsWith("\"JA1ABC\",\"XMA\",\"2026-06-20\",", line));
        }

        [Fact]
        public void MultiplierNotInListIsInvalid()
        {
            string list = Path.GetTempFileName();
            // 25 is absent from the list, so the fifth QSO's 25M multiplier is expected to be
            // rejected while 13 still counts.
            File.WriteAllLines(list, new[] { "10", "13", "20" });
            Properties.Settings.Default["MultiListFileEnable"] = true;
            Properties.Settings.Default["MultiListFile"] = list;
            Open(JarlMail(Lines));
            File.Delete(list);
            ContactLog qso = form.logsheet.log[4];
            Assert.Equal(0, qso.Point);
            Assert.Equal("invalid_multi 25", qso.Error);
            Assert.Equal("13", form.logsheet.log[0].Multi);
        }
    }
}
