/*
 * Unit tests of scoring rules that settings switch: dupe windows, band name shortening, point and
 * multiplier codes, explicit point columns, accepted JARL line layouts, log grouping, summary
 * tags, mail decoding and an array search helper. Most build a Logsheet through TestBase.Score
 * without a mail. Settings changed in the middle of a test are reloaded by TestBase.Dispose.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace EmAnalyze
{
    public class RuleTests : TestBase
    {
        int[] Points(string lines)
        {
            return Score("<LOGSHEET TYPE=JARL>\r\n" + lines + "</LOGSHEET>\r\n").log.Select(q => q.Point).ToArray();
        }

        [Fact]
        public void Dupes()
        {
            string lines = "2026-06-20 21:01 7 SSB JA1ABD 59 10H 59 13M\r\n"
                + "2026-06-20 21:02 7 CW JA1ABD 599 10H 599 13M\r\n"
                + "2026-06-20 21:03 14 CW JA1ABD 599 10H 599 13M\r\n";
            // By default a repeat on the same band is a dupe whatever the mode.
            Assert.Equal(new[] { 1, 0, 1 }, Points(lines));
            Properties.Settings.Default["DupBand"] = 1;
            // With DupBand 1, a repeat on any band counts as a dupe.
            Assert.Equal(new[] { 1, 0, 0 }, Points(lines));
            Properties.Settings.Default["DupBand"] = 0;
            Properties.Settings.Default["DupMode"] = 1;
            // Under DupMode 1 the expected zero moves to the first, SSB, contact while both CW
            // contacts score.
            Assert.Equal(new[] { 0, 1, 1 }, Points(lines));
            Properties.Settings.Default["DupMode"] = 2;
            // DupMode 2 keeps band and mode apart, so only the added fourth line, a second 7 CW
            // contact, is a dupe.
            Assert.Equal(new[] { 1, 1, 1, 0 }, Points(lines + "2026-06-20 21:04 7 CW JA1ABD 599 10H 599 13M\r\n"));
            Properties.Settings.Default["DupMode"] = 0;
            Properties.Settings.Default["NoDupCheck"] = true;
            Assert.Equal(new[] { 1, 1, 1 }, Points(lines));
        }

        [Fact]
        public void BandWithUnitIsTheSameBand()
        {
            // 7MHz is expected to shorten to 7 and so dupe the first line, while 47G is kept as
            // written and is not a dupe.
            Logsheet logsheet = Score("2026-06-20 21:01 7 CW JA1ABD 599 10H 599 13M\r\n2026-06-20 21:05 7MHz CW JA1ABD 599 10H 599 13M\r\n"
                + "2026-06-20 21:06 47G CW JA1ABD 599 10H 599 13M\r\n");
            Assert.Equal("7", logsheet.log[1].Band);
            Assert.Equal("dupe ", logsheet.log[1].Error);
            Assert.Equal("47G", logsheet.log[2].Band);
            Assert.Null(logsheet.log[2].Error);
        }

        [Fact]
        public void PointAndMultiplierRules()
        {
            string sheet = "<SUMMARYSHEET><CATEGORYCODE>XMA</CATEGORYCODE></SUMMARYSHEET>\r\n<LOGSHEET TYPE=JARL>\r\n"
                + "2026-06-20 21:01 7 SSB JA1ABD 59 10H 59 13M\r\n"
                + "2026-06-20 21:02 7 CW JA2ABD 599 10H 599 13H\r\n"
                + "2026-06-20 21:03 14 CW JA3ABD 599 10H 599 13M\r\n"
                + "</LOGSHEET>\r\n";
            // Expected points: the CW contacts get 3 from the Mode rule and the SSB contact gets 2
            // from the category rule; the 13H number yields no first multiplier.
            Properties.Settings.Default["PointCode"] = "Mode;CW;3;CATEGORYCODE;XMA;2";
            Logsheet logsheet = Score(sheet);
            Assert.Equal(new[] { 2, 3, 3 }, logsheet.log.Select(q => q.Point));
            Assert.Equal(new[] { "13", null, "13" }, logsheet.log.Select(q => q.Multi));
            Properties.Settings.Default["MultiCode2Enable"] = true;
            // The second multiplier is the trailing letter of the received number, taken by the
            // regex and its $1 replacement.
            Properties.Settings.Default["MultiCode2"] = @"RecvMulti;^\d+([A-Z])$;$1";
            Properties.Settings.Default["SecondMultiCoeff"] = 2;
            logsheet = Score(sheet);
            Assert.Equal(new[] { "M", "H", "M" }, logsheet.log.Select(q => q.Multi2));
            // Band 7 holds one first multiplier and two second ones, M and H, each second one
            // weighted by the coefficient 2.
            Assert.Equal(1 + 2 * 2, logsheet.total_score()["7"].Multis);
        }

        [Fact]
        public void PointAndMultiplierColumns()
        {
            // Two extra columns follow the received number, a multiplier and a point; the second
            // line's point column is 0, and the third line repeats the first.
            string lines = "2026-06-20 21:01 7 CW JA1ABD 599 10H 599 13M 13 3\r\n2026-06-20 21:02 7 CW JA2ABD 599 10H 599 14M 14 0\r\n"
                + "2026-06-20 21:03 7 CW JA1ABD 599 10H 599 13M 13 3\r\n";
            // By default a 0 in the point column zeroes that contact, and the third line is a
            // dupe.
            Assert.Equal(new[] { 1, 0, 0 }, Points(lines));
            Properties.Settings.Default["PointZeroNotDetected"] = true;
            Assert.Equal(new[] { 1, 1, 0 }, Points(lines));
            Properties.Settings.Default["ReportPointMulti"] = true;
            Logsheet logsheet = Score(lines);
            // With ReportPointMulti the column's 3 becomes the point, and only the first contact
            // keeps its multiplier.
            Assert.Equal(new[] { 3, 0, 0 }, logsheet.log.Select(q => q.Point));
            Assert.Equal(new[] { "13", null, null }, logsheet.log.Select(q => q.Multi));
        }

        [Fact]
        public void JarlLogLines()
        {
            // The first seven lines show accepted date and time layouts, including a QSO split
            // over two lines; the rest cover a bad date, a bad number, an unknown band and a valid
            // line between them.
            Logsheet logsheet = Score("2026-06-20 21:01 7 CW JA1AAA 599 10H 599 13M\r\n"
                + "26/06/20 2102 7 CW JA1AAB 599 10H 599 13M\r\n"
                + "06.20 21:03 7 CW JA1AAC 599 10H 599 13M\r\n"
                + "2026 06-20 2104 7 CW JA1AAD 599 10H 599 13M\r\n"
                + "06 20 2105 7 CW JA1AAE 599 10H 599 13M\r\n"
                + "2026 06 20 2106 7 CW JA1AAF 599 10H 599 13M\r\n"
                + "2026-06-20 21:07 7 CW JA1AAG\r\n599 10H 599 13M\r\n"
                + "2026-13-45 21:10 7 CW JA1AAJ 599 10H 599 13M\r\n"
                + "2026-06-20 21:08 7 CW JA1AAH 599 10H XX\r\n"
                + "2026-06-20 21:09 9 CW JA1AAI 599 10H 599 13M\r\n"
                + "2026-06-20 21:11 7 CW JA1AAK 599 10H 599 13M\r\n"
                + "2026-06-20 21:12 7 CW JA1AAL 599 10H XX\r\n");
            Assert.Equal(Enumerable.Range(1, 7).Select(i => "06-20 21:0" + i), logsheet.log.Take(7).Select(q => q.Time.ToString("MM-dd HH:mm")));
            Assert.Equal(1, logsheet.twolines);
            Assert.Equal("JA1AAG 13M", logsheet.log[6].Call + " " + logsheet.log[6].RecvMulti);
            Assert.Equal("!date ", logsheet.log[7].Error);
            Assert.Equal("!no ", logsheet.log[8].Error);
            Assert.Contains("!mode or band", logsheet.log[9].Error);
            Assert.Equal("JA1AAK", logsheet.log[10].Call);
            Assert.Equal("21:12 !no ", logsheet.log[11].Time.ToString("HH:mm ") + logsheet.log[11].Error);
            Assert.Equal(3, logsheet.noerrors);

            // In SWL mode the second callsign column is expected in SendRst, the next field in
            // RecvRst, and 13 as the multiplier.
            ContactLog swl = Score("2026-06-20 21:01 7 CW JA1ABD JA1XYZ 599 13M\r\n", true).log[0];
            Assert.Equal(new[] { "JA1XYZ", "599", "13" }, new[] { swl.SendRst, swl.RecvRst, swl.Multi });
        }

        [Fact]
        public void LogSortGroups()
        {
            string lines = "2026-06-20 21:00 14 CW JA1AAA 599 10H 599 13M\r\n"
                + "2026-06-20 21:01 7 SSB JA1AAB 59 10H 59 13M\r\n"
                + "2026-06-20 21:02 7 CW JA1AAC 599 10H 599 14M\r\n"
                + "2026-06-20 21:03 7 SSB JA1AAD 59 10H 59 15M\r\n";
            Properties.Settings.Default["LogSort"] = 2;
            string[] text = Score(lines).Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
            // Character 31 of each report line is the callsign's last letter; LogSort 2 groups
            // band 7 before band 14, with blank lines around the groups.
            Assert.Equal(new[] { "", "B", "C", "D", "", "A", "" }, text.Select(l => l == "" ? "" : l.Substring(31, 1)));
            Properties.Settings.Default["LogSort"] = 3;
            text = Score(lines).Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
            // LogSort 3 splits band 7 again by mode, with CW before SSB.
            Assert.Equal(new[] { "", "C", "", "B", "D", "", "A", "" }, text.Select(l => l == "" ? "" : l.Substring(31, 1)));
        }

        [Fact]
        public void SummaryTags()
        {
            Summary summary = new Summary();
            summary.jarl("<SUMMARYSHEET>\r\n<SCORE BAND=7MHz>123</SCORE>\r\n<CALLSIGN>JA1 ABC</CALLSIGN>\r\n<NAME>Taro\r\n</SUMMARYSHEET>");
            // Tags with an attribute are indexed by tag name and by the attribute value in upper
            // case.
            Assert.Equal("123", summary.tag["SCORE", "7MHZ"]);
            Assert.Equal("JA1ABC", summary.tag["CALLSIGN"]);
            Assert.Equal("<NAME> に対応する </NAME>が見つかりません。\r\n", summary.Error);
            summary = new Summary();
            summary.cabrillo("START-OF-LOG: 3.0\r\nCALLSIGN: JA1ABC\r\nSOAPBOX: POWER: 10W\r\nEND-OF-LOG:\r\n");
            Assert.Equal("JA1ABC", summary.tag["CALLSIGN"]);
            // A Cabrillo SOAPBOX line holding a key: value pair is indexed by that key.
            Assert.Equal("10W", summary.tag["SOAPBOX", "POWER"]);
            Assert.Null(summary.Error);
        }

        [Fact]
        public void MailCharsetsAndDotStuffing()
        {
            foreach (int codepage in new[] { 932, 51932, 65001, 50220 })
            {
                // GetCode must recognise each of these code pages from the encoded bytes alone.
                Assert.Equal(codepage, MailBody.GetCode(Encoding.GetEncoding(codepage).GetBytes("コンテストのログです")).CodePage);
            }
            // A bare LF becomes CRLF, and a doubled leading dot is unstuffed to one.
            Assert.Equal("line\r\n.dot\r\n", new Mail(Encoding.ASCII.GetBytes("Subject: x\n\nline\n..dot\n")).Body.Text);
            // 8-bit Latin text and binary attachments fit no Japanese charset.
            Assert.Equal("line\r\n", new Mail(Encoding.GetEncoding(28591).GetBytes("From: Ren\u00e9\n\nline\n")).Body.Text);
            // Bytes that are not valid text still decode to a string of two characters.
            Assert.Equal(2, new MailBody("\r\n\r\n" + Convert.ToBase64String(new byte[] { 0x41, 0xFF })).Decode("Content-Transfer-Encoding: base64").Length);
            // =3D decodes to =, and the trailing soft break is removed.
            Assert.Equal("a=b", new MailBody("\r\n\r\na=3Db=").Decode("Content-Transfer-Encoding: quoted-printable"));
        }

        [Fact]
        public void IndexOfFindsARun()
        {
            Assert.Equal(1, new[] { 1, 2, 3, 2, 3 }.IndexOf(new[] { 2, 3 }));
            Assert.Equal(-1, new[] { 1, 2, 3 }.IndexOf(new[] { 3, 2 }));
        }
    }
}
