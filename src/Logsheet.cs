/*
 * Turns contest log text into a list of ContactLog entries and scores them. Two input forms are
 * handled: Cabrillo-style "QSO:" lines between START-OF-LOG and END-OF-LOG, and a free-form
 * logsheet between LOGSHEET tags. Each line is made uppercase and narrow-width, then split into
 * the shared item token list. A chain of checkers (datetimecheck, freqmodechk, callchk, testnochk,
 * modnochk) each take the tokens they recognise from the front and fill the shared qso entry, so
 * their order matters. point_detect and multi_detect then score the entry against entries already
 * in log, and both must run before the entry is added. total_score, Text, Logcsv and LastQsoTime
 * report on the finished log.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using System.Linq;

namespace EmAnalyze
{
    /// <summary>
    /// Parsing state lives in instance fields (item, qso, qsotime, logsheet_line) that many methods
    /// read and change in turn. Every parse call on one instance shares these fields.
    /// </summary>
    class Logsheet
    {
        /// <summary>
        /// Progress window. Each parse method creates it on demand, closes it at the end and sets
        /// it back to null.
        /// </summary>
        private Form4 progressForm = null;
        /// <summary>
        /// Body text found between the start and end markers, or the whole input when jarl finds no
        /// LOGSHEET tag.
        /// </summary>
        private String logsheet_line;
        /// <summary>
        /// Tokens of the line being parsed. Each checker removes the tokens it recognises, so later
        /// checkers only see what is left; multi_detect reads what remains at the very end.
        /// </summary>
        private List<String> item = new List<String>();
        /// <summary>
        /// Parsed entries in the order they were added. point_detect and multi_detect scan it for
        /// earlier duplicates, so at that moment it must hold only entries before the current one.
        /// </summary>
        public List<ContactLog> log = new List<ContactLog>();
        /// <summary>
        /// One capture group per alternative. Group k+1 pairs with replacement[k], and the first
        /// group that succeeds picks the band. For example, "14.025" succeeds on the fourth group
        /// and maps to replacement[3] = "14", and "40" succeeds on group 19 and maps to
        /// replacement[18] = "7".
        /// </summary>
        private String pattern = "(^1\\.[89]\\d{0,2}$)|(^3\\.5\\d{0,2}$)|(^7\\.\\d{0,3}$)|(^14\\.\\d{0,3}$)|(^21\\.\\d{0,3}$)|(^2[89]\\.\\d{0,3}$)|(^5[0123].\\d{0,3}$)|(^14[45].\\d{0,3}$)|(^43\\d\\.\\d{0,3}$)|(^12\\d{2}.\\d{0,3}$)|(^24\\d{2}\\.\\d{0,3}$)|(^56\\d{2}\\.\\d{0,3}$)|(^10\\.[1245]\\d{0,2})|(1\\.2G)|(2\\.4G)|(5\\.6G)|(^160$)|(^80$)|(^40$)|(^20$)|(^15$)|(^10$)|(^35\\d{2}$)|(^1[89]\\d{2}$)|(^7\\d{3}$)|(^14\\d{3}$)|(^21\\d{3}$)|(^2[89]\\d{3}$)|(^14[45]$)|(^43\\d$)|(^12\\d{2}$)|(^24\\d{2}$)|(^56\\d{2}$)|(^24\\.\\d{0,3}G)|(^47\\.\\d{0,3}G)|(^7[78]\\.\\d{0,3}G)|(^13[456]\\.\\d{0,3}G)|(^2[45][890]\\.\\d{0,3}G)|(^24G)|(^47G)|(^7[78]G)|(^13[456]G)|(^2[45][890]G)";
        /// <summary>
        /// 43 band names, one for each capture group of pattern, in the same order. The kHz, MHz,
        /// metre-band and GHz spellings all collapse to the same band names.
        /// </summary>
        private string[] replacement = { "1.9", "3.5", "7", "14", "21", "28", "50", "144", "430", "1200", "2400", "5600", "10G", "1200", "2400", "5600", "1.9", "3.5", "7", "14", "21", "28", "3.5", "1.9", "7", "14", "21", "28", "144", "430", "1200", "2400", "5600", "24G", "47G", "77G", "135G", "249G", "24G", "47G", "77G", "135G", "249G" };
        /// <summary>
        /// Entry under construction. A new ContactLog replaces it each time the current one is
        /// added to log.
        /// </summary>
        private ContactLog qso;
        private Summary summary;
        private Form1 fm;
        /// <summary>
        /// Time from the last successful settime. DateTime.MinValue means no time is held; it is
        /// reset to that after each entry is stored.
        /// </summary>
        private DateTime qsotime;
        /// <summary>
        /// When set, testnochk also accepts a callsign where the sent report would be.
        /// </summary>
        public bool SWL { get; set; }
        /// <summary>
        /// Messages are appended with +=, so the value grows across calls and starts out null.
        /// </summary>
        public String Error { get; set; }
        /// <summary>
        /// PointCode, MultiCode and MultiCode2 hold semicolon-separated rule triples: template,
        /// regex, result. point_regex and multi_detect read them.
        /// </summary>
        public String PointCode { get; set; }
        public String MultiCode { get; set; }
        public String MultiCode2 { get; set; }
        /// <summary>
        /// Allowed multiplier values. They are only consulted when the MultiListFileEnable setting
        /// is on.
        /// </summary>
        public List<string> multilist { get; set; }
        /// <summary>
        /// callerrors, noerrors, moderrors and twolines are counters that only jarl increments;
        /// they accumulate over calls.
        /// </summary>
        public int callerrors { get; set; }
        public int noerrors { get; set; }
        public int moderrors{ get; set; }
        public int twolines { get; set; }


        /// <summary>
        /// Copies the rule strings from settings once. Later changes to the settings are not seen
        /// unless these properties are reassigned.
        /// </summary>
        public Logsheet(Summary summary, Form1 fm)
        {
            this.summary = summary;
            this.fm = fm;
            this.PointCode = Properties.Settings.Default.PointCode;
            this.MultiCode = Properties.Settings.Default.MultiCode;
            this.MultiCode2 = Properties.Settings.Default.MultiCode2;
            try
            {
                // The setting is stored escaped, so for example "\t" becomes a real tab, and every
                // character of the result is a separate delimiter. If Unescape throws, delimiter
                // stays null, and String.Split with a null separator array splits on white space.
                delimiter = Regex.Unescape(Properties.Settings.Default.LogItemDemiliter).ToCharArray();
            }
            catch
            {
            }
        }
        private char[] delimiter;
        //Cabrillo Format

        public void cabrillo(String data)
        {
            // Cabrillo parser: only lines tagged QSO inside the START-OF-LOG body are read, and
            // each is mapped by fixed token position. Any line that lacks a field or has a bad
            // date is silently dropped.
            if (progressForm == null || progressForm.IsDisposed)
            {
                progressForm = new Form4(fm);
                progressForm.Show();
            }

            progressForm.Activate();
            // Group 2 is the text after START-OF-LOG. Without that marker the match fails,
            // Groups[2].Value is empty and the loop below reads nothing.
            Match m1 = Regex.Match(data, @"(START-OF-LOG:)(((?!<END-OF-LOG:).)*)(END-OF-LOG:)?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            logsheet_line = m1.Groups[2].Value;
            // Splitting on "QSO:" roughly counts the QSO lines, which gives the progress bar its
            // range.
            progressForm.Maximum(logsheet_line.Split(new string[] { "QSO:" }, StringSplitOptions.RemoveEmptyEntries).Count());
            int l = 0;
            String str;
            int qsono = 0;
            StringReader reader = new StringReader(logsheet_line);
                data = Microsoft.VisualBasic.Strings.StrConv(data, Microsoft.VisualBasic.VbStrConv.Narrow, 1041);
                while ((str = reader.ReadLine()) != null)
                {
                    progressForm.Value(l);
                    if (progressForm.Abort)
                    {
                        break;
                    }
                    // The text before the first colon must be exactly "QSO"; header lines inside
                    // the body are skipped.
                    if (Regex.Match(str, @"^([^:]+):(.*)", RegexOptions.IgnoreCase).Groups[1].Value == "QSO")
                    {
                        l++;
                        qso = new ContactLog();
                        qso.No = qsono++;
                        str = Microsoft.VisualBasic.Strings.StrConv(str, Microsoft.VisualBasic.VbStrConv.Uppercase | Microsoft.VisualBasic.VbStrConv.Narrow, 1041);
                        // Expected token layout: [0] "QSO:", [1] frequency, [2] mode, [3] date,
                        // [4] time, [5] own call (not read), [6] sent RST, [7] sent exchange, [8]
                        // received call, [9] received RST, [10] received exchange.
                        item = new List<string>(str.Trim().Split(delimiter, StringSplitOptions.RemoveEmptyEntries));
                        // A short line throws on the first missing index; the catch drops that
                        // line and parsing continues.
                        try
                        {
                            // The date uses year-month-day with dashes, and the time is four
                            // digits with no colon, parsed with the invariant culture.
                            qso.Time = DateTime.ParseExact(item[3] + " " + item[4], "yyyy-MM-dd HHmm", System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None);
                            qso.Band = item[1];
                            // A frequency that matches no group keeps its raw text as the band.
                            Match m = Regex.Match(qso.Band, pattern, RegexOptions.IgnoreCase);
                            for (int i = 0; i < replacement.Count(); i++)
                            {
                                if (m.Groups[i + 1].Success)
                                {
                                    qso.Band = replacement[i];

                                    break;
                                }
                            }
                            // Replace works on substrings, so any "PH" inside the mode text
                            // becomes "SSB".
                            qso.Mode = item[2].Replace("PH", "SSB");
                            qso.Call = item[8];
                            qso.SendRst = item[6];    //Report_Sent
                            qso.SendMulti = item[7];  // Exchange_Sent
                            qso.RecvRst = item[9];    //Report_Received
                            qso.RecvMulti = item[10]; // Exchange_Received
                            qso.Send = item[6]+" "+ item[7];
                            qso.Recv = item[9] + " " + item[10];
                            // point_detect must come first: multi_detect reads qso.Point and gives
                            // no multiplier when it is zero. Here item still starts with "QSO:",
                            // so point_detect skips its token scan and uses the PointCode rules.
                            point_detect();
                            multi_detect();

                            qso.No = qsono++;
                            log.Add(qso);
                        }
                        catch
                        {
                        }
                    }
                }
                progressForm.Update();
                progressForm.Close();                    
            
            // Dropped so the next parse creates a fresh window.
            progressForm = null;
        }

        // Special Log Format

        public void jarl(String data)
        {            
            // Free-form logsheet parser. A line that starts with a date/time opens a new entry. If
            // that entry fails a check, it is held with its flags set, so the next line can be
            // merged with it as a continuation. "QSO:" lines inside the sheet take the
            // Cabrillo-style path at the bottom.
            if (progressForm == null || progressForm.IsDisposed)
            {
                progressForm = new Form4(fm);
                progressForm.Show();
            }
            progressForm.Activate();
            progressForm.Update();
            // Missing tags only add a message to Error; parsing still goes on with whatever text
            // is there.
            if (data != null && data != "")
            {
                if (!Regex.IsMatch(data, @"<LOGSHEET", RegexOptions.IgnoreCase))
                {
                    Error += "☆ログシート<LOGSHEET>がありません。\r\n";
                }
                if (!Regex.IsMatch(data, @"</LOGSHEET>", RegexOptions.IgnoreCase))
                {
                    Error += "☆ログシートが</LOGSHEET>で終わっていません。\r\n";
                }
            }
            // Group 3 is an optional TYPE attribute value and group 4 is the body up to the
            // closing tag.
            Match m1 = Regex.Match(data, @"(<LOGSHEET)(\s+TYPE=['""]?([^/^>^<^'^""]*)['""]?)?>(((?!</LOGSHEET>).)*)(</LOGSHEET>)?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m1.Success)
            {
                logsheet_line = m1.Groups[4].Value;
            }
            else
            {
                logsheet_line = data;
            }
            int l = 0;

            // The progress range is the number of lines in the body.
            progressForm.Maximum(logsheet_line.Split('\n').Count());

            String str;
            // Holds the previous line after StrConv, so the continuation branch can join it to the
            // current line.
            string before = null;
            // Created before the loop because the first branch writes qso.Time before any entry
            // exists.
            qso = new ContactLog();
            int qsono = 0;
            StringReader reader = new StringReader(logsheet_line);
            // These flags record which checks failed on the last dated line; the entry stays
            // pending while any is set.
            bool callError=false;
           bool numberError=false;
                bool modeError=false;
                bool pointError=false;
                data = Microsoft.VisualBasic.Strings.StrConv(data, Microsoft.VisualBasic.VbStrConv.Narrow, 1041);

            while ((str = reader.ReadLine()) != null)
            {
                progressForm.Value(l++);
               if (progressForm.Abort)
                {
                    break;
                }
                str = Microsoft.VisualBasic.Strings.StrConv(str, Microsoft.VisualBasic.VbStrConv.Uppercase | Microsoft.VisualBasic.VbStrConv.Narrow, 1041);
                // A leading '>' is stripped before splitting.
                item = new List<string>(str.Trim().TrimStart('>').Split(delimiter, StringSplitOptions.RemoveEmptyEntries));
                if (item.Count > 0 && item[0].ToUpper() != "QSO:")
                {
                    // The time from the previous line is written first, so a pending entry
                    // committed just below keeps the time it was parsed with.
                    qso.Time = qsotime;
                    // On success the date/time tokens are removed and qsotime is set, so this line
                    // starts a new entry.
                    if (datetimecheck())
                    {
                        // A pending failed entry from earlier is now stored with its error tags
                        // before this line is parsed. pointError alone adds no tag and no counter.
                        if (callError||numberError||modeError||pointError)
                        {
                            if (callError)
                            { 
                                callerrors++;
                                qso.Error += "!call ";
                            }
                            if (numberError)
                            {
                                noerrors++;
                                qso.Error += "!no ";
                            }
                            if (modeError)
                            {
                                moderrors++;
                                qso.Error += "!mode or band";
                            }
                            qso.No = qsono++;
                            log.Add(qso);

                            qso = new ContactLog();
                        }
                        callError=false;
                        numberError=false;
                        modeError=false;
                        pointError=false;
                        // Order matters. freqmodechk removes the band and mode, callchk removes
                        // the call when it is first, testnochk removes the exchange tokens,
                        // modnochk splits joined report/number pairs by mode, and point_detect
                        // removes the point and what follows. Whatever is left is read as
                        // multipliers.
                        if (!freqmodechk())
                        {
                            modeError = true;

                        }
                        if (!callchk())
                        {
                            callError = true;
                        }
                        if (!testnochk())
                        {
                            numberError = true;
                        }
                        if (!modnochk())
                        {
                            numberError = true;
                        }

                        if (!point_detect())
                        {
                            pointError = true;
                        }
                        // If every check passed, the entry is stored now; otherwise it stays in
                        // qso with its flags set and waits for the next line.
                        if(!callError && !numberError && !modeError && !pointError)
                        {
                            qso.No = qsono++;
                            qso.Time = qsotime;
                            multi_detect();
                            log.Add(qso);

                            qso = new ContactLog();
                            qsotime = DateTime.MinValue;
                        }
                    }
                    else if (callError || numberError || modeError || pointError)
                    {
                        callError = false;
                        numberError = false;
                        modeError = false;
                        pointError = false;
                        // The previous line and this one are tokenised again together, and
                        // datetimecheck must succeed on the joined list. Every check is re-run;
                        // failures add tags and counters, but the entry is stored either way.
                        item = new List<string>((before + " " + str).Trim().Split(delimiter, StringSplitOptions.RemoveEmptyEntries));
                        if (item.Count > 0 && datetimecheck())
                        {
                            if (!freqmodechk())
                            {
                                moderrors++;
                                qso.Error += "!mode or band";
                            }
                            if (!callchk())
                            {
                                callerrors++;
                                qso.Error += "!call ";
                            }
                            if (!testnochk())
                            {
                                noerrors++;
                                qso.Error += "!no ";
                            }
                            if (!modnochk())
                            {
                                noerrors++;
                                qso.Error += "!no ";
                            }
                            twolines++;
                            qso.No = qsono++;
                            qso.Time = qsotime;
                            point_detect();
                            multi_detect();
                            log.Add(qso);

                            qso = new ContactLog();
                            qsotime = DateTime.MinValue;
                        }
                        else
                        {
                            // Skipping here also skips the update of before, so before still holds
                            // the older line.
                            continue;
                        }
                    }
                    else
                    {
                        // A line with no date and no pending entry is still kept when it has a
                        // band/mode and a call; it is tagged "!date" and is not scored.
                        if (freqmodechk() && callchk())
                        {
                            qso.Error += "!date ";
                            qso.No = qsono++;
                            log.Add(qso);

                            qso = new ContactLog();
                            qsotime = DateTime.MinValue;
                        }
                    }
                }
                else
                {
                    // A "QSO:" line inside the sheet is read with the same fixed positions as the
                    // Cabrillo parser; a short or malformed line throws and is skipped.
                    try
                    {
                        qsotime = DateTime.ParseExact(item[3] + " " + item[4], "yyyy-MM-dd HHmm", System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None);
                        qso.Time = qsotime;
                        qso.Band = item[1];
                        Match m = Regex.Match(qso.Band, pattern, RegexOptions.IgnoreCase);
                        for (int i = 0; i < replacement.Count(); i++)
                        {
                            if (m.Groups[i + 1].Success)
                            {
                                qso.Band = replacement[i];

                                break;
                            }
                        }
                        qso.Mode = item[2].Replace("PH", "SSB");
                        qso.Call = item[8];
                        qso.SendRst = item[6];    //Report_Sent
                        qso.SendMulti = item[7];  // Exchange_Sent
                        qso.RecvRst = item[9];    //Report_Received
                        qso.RecvMulti = item[10]; // Exchange_Received
                        qso.Send = item[6] + " " + item[7];
                        qso.Recv = item[9] + " " + item[10];
                        qso.No = qsono++;
                        point_detect();
                        multi_detect();

                        log.Add(qso);
                        qso = new ContactLog();
                        qsotime = DateTime.MinValue;
                    }
                    catch
                    {
                    }
                }
                // Remembered for a possible continuation on the next line.
                before = str;
            }
            // After the last line, a still-pending failed entry is stored with its tags, the same
            // way as at the start of a new dated line.
            if (callError || numberError || modeError || pointError)
            {
                qso.Time = qsotime;
                if (callError)
                {
                    callerrors++;
                    qso.Error += "!call ";
                }
                if (numberError)
                {
                    noerrors++;
                    qso.Error += "!no ";
                }
                if (modeError)
                {
                    moderrors++;
                    qso.Error += "!mode or band";
                }
                qso.No = qsono++;
                log.Add(qso);
            }
            progressForm.Close();

            progressForm = null;
        }

        /// <summary>
        /// Tries five date/time layouts on the leading tokens, in order: "Y/M/D" then time; year,
        /// "M/D" or "MMDD", time; "M/D" then time; month, day, time; year, month, day, time. The
        /// year may be two or four digits and the separators can be '/', '-' or '.'. Time is "HMM",
        /// "HHMM" or "HH:MM" with an optional trailing J. On success the matched tokens are
        /// removed.
        /// </summary>
        private Boolean datetimecheck()
        {
            // Four tokens are needed because the last layout reads item[3]. This also keeps every
            // item[2] access in range.
            if (item.Count < 4)
            {
                return false;
            }

            Match m1 = Regex.Match(item[0], @"^(?<yh>2[0-9])?(?<yl>\d{2})[\/\-\.](?<m>[01]?[0-9])[\/\-\.](?<d>[0123]?[0-9])$", RegexOptions.IgnoreCase);
            Match m2 = Regex.Match(item[1], @"^(?<h>\d?\d):?(?<i>\d{2})J?$", RegexOptions.IgnoreCase);
            if (m1.Success)
            {
                if (m2.Success)
                {
                    if (settime(m1.Groups["yh"].Value, m1.Groups["yl"].Value, m1.Groups["m"].Value, m1.Groups["d"].Value, m2.Groups["h"].Value, m2.Groups["i"].Value))
                    {
                        item.RemoveAt(0);
                        item.RemoveAt(0);
                        return true;
                    }
                }
            }
            // If settime rejected the first layout, its two tokens are still present, so the later
            // layouts are tried on the same list.
            Match m3 = Regex.Match(item[0], @"^(?<yh>2[0-9])?(?<yl>\d{2}$)", RegexOptions.IgnoreCase);
            Match m4 = Regex.Match(item[1], @"^(?<m>[01]?[0-9])[\/\-\.]?(?<d>[0123]?[0-9]$)", RegexOptions.IgnoreCase);
            Match m5 = Regex.Match(item[2], @"^(?<h>\d?\d):?(?<i>\d{2})[J]?$", RegexOptions.IgnoreCase);
            if (m3.Success)
            {
                if (m4.Success)
                {
                    if (m5.Success)
                    {
                        if (settime(m3.Groups["yh"].Value, m3.Groups["yl"].Value, m4.Groups["m"].Value, m4.Groups["d"].Value, m5.Groups["h"].Value, m5.Groups["i"].Value))
                        {
                            item.RemoveAt(0);
                            item.RemoveAt(0);
                            item.RemoveAt(0);
                            return true;
                        }
                    }
                }
            }
            Match m6 = Regex.Match(item[0], @"^(?<m>[01]?[0-9])[\/\-\.]?(?<d>[0123]?[0-9])$", RegexOptions.IgnoreCase);
            Match m7 = Regex.Match(item[1], @"^(?<h>\d?\d):?(?<i>\d{2})[J]?$", RegexOptions.IgnoreCase);
            if (m6.Success)
            {
                if (m7.Success)
                {
                    if (settime("", "", m6.Groups["m"].Value, m6.Groups["d"].Value, m7.Groups["h"].Value, m7.Groups["i"].Value))
                    {
                        item.RemoveAt(0);
                        item.RemoveAt(0);
                        return true;
                    }
                }
            }
            Match m8 = Regex.Match(item[0], @"^(?<m>[01]?[0-9])$", RegexOptions.IgnoreCase);
            Match m9 = Regex.Match(item[1], @"^(?<d>[0123]?[0-9])$", RegexOptions.IgnoreCase);
            Match m10 = Regex.Match(item[2], @"^(?<h>\d?\d):?(?<i>\d{2})[J]?$", RegexOptions.IgnoreCase);
            if (m8.Success)
            {
                if (m9.Success)
                {
                    if (m10.Success)
                    {
                        if (settime("", "", m8.Groups["m"].Value, m9.Groups["d"].Value, m10.Groups["h"].Value, m10.Groups["i"].Value))
                        {
                            item.RemoveAt(0);
                            item.RemoveAt(0);
                            item.RemoveAt(0);
                            return true;
                        }
                    }
                }
            }
            
            Match m11 = Regex.Match(item[0], @"^(?<yh>2[0-9])?(?<yl>\d{2})$", RegexOptions.IgnoreCase);
            Match m12 = Regex.Match(item[1], @"^(?<m>[01]?[0-9])$", RegexOptions.IgnoreCase);
            Match m13 = Regex.Match(item[2], @"^(?<d>[0123]?[0-9])$", RegexOptions.IgnoreCase);
            Match m14 = Regex.Match(item[3], @"^(?<h>\d?\d):?(?<i>\d{2})[J]?$", RegexOptions.IgnoreCase);
            if (m11.Success)
            {
                if (m12.Success)
                {
                    if (m13.Success)
                    {
                        if (m14.Success)
                        {
                            if (settime(m11.Groups["yh"].Value, m11.Groups["yl"].Value, m12.Groups["m"].Value, m13.Groups["d"].Value, m14.Groups["h"].Value, m14.Groups["i"].Value))
                            {
                                item.RemoveAt(0);
                                item.RemoveAt(0);
                                item.RemoveAt(0);
                                item.RemoveAt(0);
                                return true;
                            }
                        }
                    }
                }
            }
            // Every layout failed, so any time left from an earlier line is cleared.
            qsotime = DateTime.MinValue;
            return false;
        }
        /// <summary>
        /// Builds a date from text parts and stores it in qsotime. An empty year part is filled in
        /// from the current year, or from the year before when the month/day has not yet been
        /// reached this year. Returns false, with qsotime cleared, when parsing fails.
        /// </summary>
        private Boolean settime(String yh, String yl, String m, String d, String h, String i)
        {
            try
            {
                String str = string.Format("{0}/{1}", m, d);
                // DateTime.Parse puts "m/d" in the current year using the current culture. If that
                // date lies in the future, the log is taken to come from last year. For example, a
                // run early in January reading "12/31" uses the previous year.
                DateTime now = DateTime.Now < DateTime.Parse(str) ? DateTime.Now.AddYears(-1) : DateTime.Now;
                if (yh == "")
                {
                    // yh gets the first two digits of the year and yl the last two.
                    yh = now.Year.ToString().Substring(0, 2);
                }
                if (yl == "")
                {
                    yl = now.Year.ToString().Substring(2, 2);
                }
                // This gives a string such as "2024/5/4 9:30" for DateTime.Parse. Bad months, days
                // or hours throw, and the catch turns that into false.
                String dtstr = string.Format("{0}{1}/{2}/{3} {4}:{5}", yh, yl, m, d, h, i);
                qsotime = DateTime.Parse(dtstr);
                return true;
            }
            catch
            {
                qsotime = DateTime.MinValue;
                return false;
            }
        }
        /// <summary>
        /// Finds a mode token at index 1 or later whose preceding token is a known band. Both are
        /// then removed and Band and Mode are set. The mode regex has no end anchor, so only the
        /// matched prefix is stored as Mode. Band and Mode are cleared first, so they stay null on
        /// failure.
        /// </summary>
        private Boolean freqmodechk()
        {
            qso.Band = null;
            qso.Mode = null;
            for (int i = 1; i < item.Count; i++)
            {
                Match m1 = Regex.Match(item[i], @"^([SLU]SB|CW|FM|AM|A3J|A1|F3|A3|PONE|PH|RY|SSTV|RTTY)", RegexOptions.IgnoreCase);
                if (m1.Success)
                {
                    qso.Mode = m1.Value;
                    try
                    {
                        // The band token is normalised through pattern and written back in place.
                        // For example, "7.050" before "CW" becomes "7" and then passes the
                        // canonical check below.
                        Match m = Regex.Match(item[i - 1], pattern, RegexOptions.IgnoreCase);
                        for (int l = 0; l < replacement.Count(); l++)
                        {
                            if (m.Groups[l + 1].Success)
                            {
                                qso.Band = replacement[l];
                                item[i - 1] = replacement[l];
                                break;
                            }
                        }
                        // A canonical band with an optional "MHz" or "M" suffix is accepted here
                        // too; the stored Band leaves out the suffix.
                        Match m2 = Regex.Match(item[i - 1], @"^(1\.9|3\.5|7|14|21|28|50|144|430|1200|2400|5600|10G|24G|47G|77G|135G|249G)(MHz|M)?$", RegexOptions.IgnoreCase);
                        if (m2.Success)
                        {
                            qso.Band = m2.Groups[1].Value;
                            // The mode is removed before the band, so index i-1 still points at
                            // the band token.
                            item.RemoveAt(i);
                            item.RemoveAt(i - 1);
                            return true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Takes the first token anywhere in the list that starts like a callsign: an optional
        /// digit, one or two letters, a digit or I/O, then 1 to 6 letters or digits with an
        /// optional '/' part. The match is a prefix, so trailing characters are ignored.
        /// </summary>
        private Boolean callchk()
        {
            for (int i = 0; i < item.Count; i++)
            {

                    try
                    {
                        Match m1 = Regex.Match(item[i], @"^([0-9]?[A-Z]{1,2}[0-9IO][A-Z0-9]{1,6}\/*[\/\w]*)", RegexOptions.IgnoreCase);
                        if (m1.Success)
                        {
                            qso.Call = m1.Value;
                            // Only a leading call is removed. A call found later stays in place,
                            // together with any tokens before it, and testnochk sees those next.
                            if (i == 0)
                            {
                                item.RemoveAt(0);
                            }
                            return true;
                        }
                    }
                    catch
                    {
                    }
            }
            qso.Call = null;
            return false;
        }
        /// <summary>
        /// Reads the exchange from the leading tokens. A report is two or three digits starting
        /// with 1 to 5, and the number forms are regex fragments from the SendNoDetect and
        /// RecvNoDetect settings. The layouts are tried from four separate tokens down to two
        /// joined tokens. A joined report+number goes into Send or Recv, and modnochk splits it
        /// later.
        /// </summary>
        private Boolean testnochk()
        {
            // Cleared so values from an earlier attempt on the same entry do not survive.
            qso.Send = null;
            qso.SendRst = null;
            qso.SendMulti = null;
            qso.Recv = null;
            qso.RecvRst = null;
            qso.RecvMulti = null;
            if (item.Count >= 4)
            {
                // Four-token layout: sent report, sent number, received report, received number.
                Match m1 = Regex.Match(item[0], @"^([1-5][0-9]{1,2})$", RegexOptions.IgnoreCase);
                Match m2 = Regex.Match(item[1], @"^("+Properties.Settings.Default.SendNoDetect+@")$", RegexOptions.IgnoreCase);
                Match m3 = Regex.Match(item[2], @"^([1-5][0-9]{1,2})$", RegexOptions.IgnoreCase);
                Match m4 = Regex.Match(item[3], @"^(" + Properties.Settings.Default.RecvNoDetect + @")$", RegexOptions.IgnoreCase);
                if (m1.Success && m2.Success && m3.Success && m4.Success)
                {
                    qso.SendRst = m1.Value;
                    qso.SendMulti = m2.Value;
                    qso.RecvRst = m3.Value;
                    qso.RecvMulti = m4.Value;
                    item.RemoveAt(0);
                    item.RemoveAt(0);
                    item.RemoveAt(0);
                    item.RemoveAt(0);
                    return true;
                }
            }
            if (item.Count >= 3)
            {
                Match m1 = Regex.Match(item[0], @"^([1-5][0-9]{1,2})$", RegexOptions.IgnoreCase);
                Match m2 = Regex.Match(item[1], @"^("+Properties.Settings.Default.SendNoDetect+@")$", RegexOptions.IgnoreCase);
                // Three-token layout with the received report and number written as one token,
                // stored whole in Recv.
                Match m3 = Regex.Match(item[2], @"^([1-5][0-9]{1,2}" + Properties.Settings.Default.RecvNoDetect + @")$", RegexOptions.IgnoreCase);
                if (m1.Success && m2.Success && m3.Success)
                {
                    qso.SendRst = m1.Value;
                    qso.SendMulti = m2.Value;
                    qso.Recv = m3.Value;
                    item.RemoveAt(0);
                    item.RemoveAt(0);
                    item.RemoveAt(0);
                    return true;
                }
                // Three-token layout with the sent side joined and the received side separate.
                m1 = Regex.Match(item[0], @"^([1-5][0-9]{1,2}"+Properties.Settings.Default.SendNoDetect+")$", RegexOptions.IgnoreCase);
                m2 = Regex.Match(item[1], @"^([1-5][0-9]{1,2})$", RegexOptions.IgnoreCase);
                m3 = Regex.Match(item[2], @"^("+Properties.Settings.Default.RecvNoDetect+")$", RegexOptions.IgnoreCase);
                if (m1.Success && m2.Success && m3.Success)
                {
                    qso.Send = m1.Value;
                    qso.RecvRst = m2.Value;
                    qso.RecvMulti = m3.Value;
                    item.RemoveAt(0);
                    item.RemoveAt(0);
                    item.RemoveAt(0);
                    return true;
                }
            }
             if(item.Count>=2)
            {

               // Two-token layout: both sides joined, for example "59" followed by the number in a
               // single token.
               Match m1 = Regex.Match(item[0], @"^([1-5][0-9]{1,2}"+ Properties.Settings.Default.SendNoDetect + @")$", RegexOptions.IgnoreCase);
                Match m2 = Regex.Match(item[1], @"^([1-5][0-9]{1,2}"+ Properties.Settings.Default.RecvNoDetect + @")$", RegexOptions.IgnoreCase);
                if (m1.Success&& m2.Success)
               {
                   qso.Send= m1.Value;
                   qso.Recv=m2.Value;
                    item.RemoveAt(0);
                    item.RemoveAt(0);
                    return true;
                }

            }

            // In SWL mode the first token can be a callsign, which is stored in Send in place of a
            // sent report.
            if (SWL)
            {
                if (item.Count >= 3)
                {
                    Match m1 = Regex.Match(item[0], @"^([0-9]?[A-Z]{1,2}[0-9IO][A-Z0-9]{1,6}\/*[\/\w]*)", RegexOptions.IgnoreCase);
                    Match m2 = Regex.Match(item[1], @"^([1-5][0-9]{1,2})$", RegexOptions.IgnoreCase);
                    Match m3 = Regex.Match(item[2], @"^(" + Properties.Settings.Default.RecvNoDetect + @")$", RegexOptions.IgnoreCase);
                    if (m1.Success && m2.Success && m3.Success)
                    {
                        qso.Send = m1.Value;
                        qso.RecvRst = m2.Value;
                        qso.RecvMulti = m3.Value;
                        item.RemoveAt(0);
                        item.RemoveAt(0);
                        item.RemoveAt(0);
                        return true;
                    }
                }
                if (item.Count >= 2)
                {

                    Match m1 = Regex.Match(item[0], @"^([0-9]?[A-Z]{1,2}[0-9IO][A-Z0-9]{2,6}\/*[\/\w]*)", RegexOptions.IgnoreCase);
                    Match m2 = Regex.Match(item[1], @"^([1-5][0-9]{1,2}" + Properties.Settings.Default.RecvNoDetect + @")$", RegexOptions.IgnoreCase);
                    if (m1.Success && m2.Success)
                    {
                        qso.Send = m1.Value;
                        qso.Recv = m2.Value;
                        item.RemoveAt(0);
                        item.RemoveAt(0);
                        return true;
                    }

                }
            }
            // No layout matched, so the first four tokens are kept as raw values but the check
            // still fails. With fewer than four tokens, the fields assigned before the missing
            // index keep their values.
            try
             {
                 qso.SendRst = item[0];
                 qso.SendMulti = item[1];
                 qso.RecvRst = item[2];
                 qso.RecvMulti = item[3];
             }
            catch
             {
                 return false;
             }

            return false;
        }

        /// <summary>
        /// Splits joined Send/Recv values into report and number. CW and A1 use a three-digit
        /// report and other modes a two-digit one. For example, Send "59910" in CW gives "599" and
        /// "10", and "5910" in SSB gives "59" and "10". Text that does not fit is kept whole as the
        /// report.
        /// </summary>
        private Boolean modnochk()
        {
            
            try
            {
                Regex reg;
                // When Mode is null, IsMatch throws; the catch skips all splitting and the values
                // from testnochk stay as they are.
                if (Regex.IsMatch(qso.Mode, "(CW|A1)", RegexOptions.IgnoreCase))
                {
                    reg = new Regex(@"^([1-5][0-9][0-9])(\w+)$", RegexOptions.IgnoreCase);
                }
                else
                {
                    reg = new Regex(@"^([1-5][0-9])(\w+)$", RegexOptions.IgnoreCase);
                }

                if (qso.Send != null)
                {
                    Match m1 = reg.Match(qso.Send);
                    if (m1.Success)
                    {
                        qso.SendRst = m1.Groups[1].Value;
                        qso.SendMulti = m1.Groups[2].Value;
                    }
                    else
                    {
                        qso.SendRst = qso.Send;
                        qso.SendMulti = null;
                    }
                }
                if (qso.Recv != null)
                {
                    Match m1 = reg.Match(qso.Recv);
                    if (m1.Success)
                    {
                        qso.RecvRst = m1.Groups[1].Value;
                        qso.RecvMulti = m1.Groups[2].Value;
                    }
                    else
                    {
                        qso.RecvRst = qso.Recv;
                        qso.RecvMulti = null;
                    }
                }
            }
            catch
            {
            }
            // Only an empty-string report fails; null reports still return true.
            if (qso.SendRst == "" || qso.RecvRst == "")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Sets Multi, and Multi2 when enabled, for the current entry. The values come either
        /// straight from the leftover tokens or from the MultiCode rules. A rule result is dropped
        /// when an earlier entry on the same band already holds it, so each band counts a
        /// multiplier once. Callers must run point_detect first.
        /// </summary>
        public void multi_detect()
        {
            // Entries with no points, such as dupes, never get a multiplier.
            if (qso.Point == 0)
            {
                qso.Multi = null;
                return;
            }

            // With this setting, the first leftover token is the multiplier and the second is the
            // second multiplier; no rules and no duplicate check are used.
            if (Properties.Settings.Default.ReportPointMulti)
            {
                qso.Multi = null; 
                if (item.Count >= 1)
                {
                    Match m1 = Regex.Match(item[0], @"^([\w\*]+)$", RegexOptions.IgnoreCase);
                    if (m1.Success)
                    {
                        qso.Multi = m1.Value;
                    }
                }
                if (item.Count >= 2 && Properties.Settings.Default.MultiCode2Enable)
                {
                    Match m1 = Regex.Match(item[1], @"^([\w\*]+)$", RegexOptions.IgnoreCase);
                    if (m1.Success)
                    {
                        qso.Multi2 = m1.Value;
                    }
                }
            }
            else
            {
                // Multi1
                String multi = null;
                try
                {
                    // Rules come in triples. In the template, names separated by '|' or '_' are
                    // replaced by the entry's field of that name, by "Time", or by a summary tag.
                    // For example, the rule "RecvMulti;^(\d\d)$;$1" with RecvMulti "10" turns the
                    // template into "10", which matches, so multi becomes "10". The first rule
                    // that matches wins.
                    String[] multicode = MultiCode.Trim().Replace("\r", "").Replace("\n", "").Split(new char[] { ';' });
                    for (int i = 0; i < multicode.Length; i += 3)
                    {
                        String str = multicode[i];
                        foreach (String para in multicode[i].Split(new char[] { '|', '_' }))
                        {
                            if (para == "Time")
                            {
                                str = str.Replace(para, qsotime.ToString("yyyy-MM-dd HH:mm"));
                            }
                            else if (qso[para] != null)
                            {
                                str = str.Replace(para, qso[para]);
                            }
                            else if (summary.tag[para] != null)
                            {
                                str = str.Replace(para, summary.tag[para]);
                            }
                        }
                        // An incomplete trailing triple throws an index exception. The catch below
                        // then leaves qso.Multi unchanged.
                        Regex regexp = new Regex(multicode[i + 1]);
                        if (regexp.IsMatch(str))
                        {
                            multi += regexp.Replace(str, multicode[i + 2]);
                            break;
                        }
                    }
                    int Dupecheck = 0;
                    // When second multipliers are enabled and MultiCodeDup is off, a value already
                    // used as either multiplier on this band counts as taken.
                    if (Properties.Settings.Default.MultiCode2Enable && !Properties.Settings.Default.MultiCodeDup)
                    {
                        Dupecheck = (from x in log.AsEnumerable() where (x.Multi == multi || x.Multi2 == multi) && x.Band == qso.Band select x).Count();
                    }
                    else
                    {
                        Dupecheck = (from x in log.AsEnumerable() where x.Multi == multi && x.Band == qso.Band select x).Count();
                    }
                    // A value missing from multilist zeroes the entry's points and replaces its
                    // Error text.
                    if (Properties.Settings.Default.MultiListFileEnable && (from x in multilist.AsEnumerable() where x == multi select x).Count() == 0)
                    {
                        qso.Point = 0;
                        qso.Error = "invalid_multi " + multi;
                        multi = null;
                    }

                    // Any earlier holder of the value on this band means this entry gets no
                    // multiplier.
                    qso.Multi = Dupecheck == 0 ? multi : null;
                }
                catch
                {
                }

                // Multi2
                String multi2 = null;
                if (Properties.Settings.Default.MultiCode2Enable)
                {
                    try
                    {
                        // Second multiplier, built from the MultiCode2 rules the same way as the
                        // first.
                        String[] multicode2 = MultiCode2.Trim().Replace("\r", "").Replace("\n", "").Split(new char[] { ';' });
                        for (int i = 0; i < multicode2.Length; i += 3)
                        {
                            String str = multicode2[i];
                            foreach (String para in multicode2[i].Split(new char[] { '|', '_' }))
                            {
                                if (para == "Time")
                                {
                                    str = str.Replace(para, qsotime.ToString("yyyy-MM-dd HH:mm"));
                                }
                                else if (qso[para] != null)
                                {
                                    str = str.Replace(para, qso[para]);
                                }
                                else if (summary.tag[para] != null)
                                {
                                    str = str.Replace(para, summary.tag[para]);
                                }
                            }
                            Regex regexp = new Regex(multicode2[i + 1]);
                            if (regexp.IsMatch(str))
                            {
                                multi2 += regexp.Replace(str, multicode2[i + 2]);
                                break;
                            }
                        }
                        int Dupecheck = 0;
                        // With MultiCodeDup2 on, Dupecheck stays 0 and every match is kept.
                        if (!Properties.Settings.Default.MultiCodeDup2)
                        {
                            if (!Properties.Settings.Default.MultiCodeDup) // any combination including multi1
                            {
                                Dupecheck = (from x in log.AsEnumerable() where (x.Multi == multi2 || x.Multi2 == multi2) && x.Band == qso.Band select x).Count();
                                if (multi == multi2) // special case: same multiplier was calculated with different calculation formula
                                {
                                    Dupecheck++;
                                }
                            }
                            else // same type combination
                            {
                                Dupecheck = (from x in log.AsEnumerable() where (x.Multi2 == multi2) && x.Band == qso.Band select x).Count();
                            }
                        }
                        if (Properties.Settings.Default.MultiListFileEnable && (from x in multilist.AsEnumerable() where x == multi2 select x).Count() == 0)
                        {
                            qso.Point = 0;
                            qso.Error = "invalid_multi " + multi2;
                            multi2 = null;
                        }
                        qso.Multi2 = Dupecheck == 0 ? multi2 : null;
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Marks a duplicate call and then sets the points. Dupes are earlier scoring entries with
        /// the same call on the same band, or any band when DupBand is 1. DupMode 2 only counts a
        /// dupe within the same class (CW/A1 against the rest). A point number among the tokens is
        /// used when ReportPointMulti is on; otherwise the PointCode rules decide. Returns false
        /// only when a reported point is expected but missing, or on an exception.
        /// </summary>
        public Boolean point_detect()
        {
            // Dup
            if (!Properties.Settings.Default.NoDupCheck)
                foreach (ContactLog i in log)
                {
                    if (i.Call == qso.Call && i.Point > 0)
                    {
                        if (Properties.Settings.Default.DupBand == 1 || i.Band == qso.Band)
                        {
                            // With DupMode 1, a CW contact takes the points of an earlier non-CW
                            // contact with the same call. That earlier entry then has zero points,
                            // so the check below does not mark the new one.
                            if (Properties.Settings.Default.DupMode == 1)
                            {
                                if (qso.Mode == "CW" || qso.Mode == "A1")
                                {
                                    if (i.Mode != "CW" && i.Mode != "A1")
                                    {
                                        i.Point = 0;
                                    }
                                }
                            }
                            if (Properties.Settings.Default.DupMode != 2 || ((qso.Mode == "CW" || qso.Mode == "A1") && (i.Mode == "CW" || i.Mode == "A1") || (qso.Mode != "CW" && qso.Mode != "A1" && i.Mode != "CW" && i.Mode != "A1")))
                            {
                                // Only an earlier entry that still scores makes this one a dupe;
                                // Zero stays set and stops a reported point from overriding it.
                                if (i.Point > 0)
                                {
                                    qso.Point = 0;
                                    qso.Zero = true;
                                    qso.Error = "dupe ";
                                }
                            }
                        }
                    }
                }
            //item_count>0
            if (item.Count > 0 && item[0] != "QSO:")
            {
                // Scans from the end for a one- or two-digit number from 0 to 99.
                for (int i = item.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        if (item[i].Length == 1 || item[i].Length == 2)
                        {
                            int point;
                            if (int.TryParse(item[i], out point) && point >= 0 && point <= 99)
                            {
                                // point detected: drop it and everything after it
                                for (int j = item.Count - 1; j >= i; j--)
                                {
                                    item.RemoveAt(j);
                                }
                                // points taken from the log sheet
                                if (Properties.Settings.Default.ReportPointMulti)
                                {
                                    // A dupe keeps zero even when the sheet reports points.
                                    qso.Point = qso.Zero ? 0 : point;
                                    return true;
                                }
                                else
                                {
                                    // zero point entry
                                    if (!Properties.Settings.Default.PointZeroNotDetected && point == 0)
                                    {
                                        qso.Zero = true;
                                        qso.Point = 0;
                                        qso.Multi = null;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
                // points taken from the log sheet, but none found
                if (Properties.Settings.Default.ReportPointMulti)
                {
                    // ReportPointMulti is on but no point number was found, so the check fails.
                    return false;
                }
            }
            // Reached for Cabrillo entries and for rule-based scoring; point_regex sets qso.Point
            // from PointCode.
            point_regex();
            return true;
        }
        public void dupe_detect()
        {
        }
        /// <summary>
        /// Points default to 1. The PointCode triples work like the multiplier rules, but the third
        /// element is an integer. For example, "Mode;CW;2" with Mode "CW" turns the template into
        /// "CW", which matches and gives 2 points. Bad rules or a non-integer result leave the
        /// default.
        /// </summary>
        public void point_regex()
        {
            int point = 1;
            try
            {
                String[] pointcode = PointCode.Trim().Replace("\r", "").Replace("\n", "").Split(new char[] { ';' });
                for (int i = 0; i < pointcode.Length; i += 3)
                {
                    String str = pointcode[i];
                    foreach (String para in pointcode[i].Split(new char[] { '|', '_' }))
                    {
                        if (para == "Time")
                        {
                            str = str.Replace(para, qsotime.ToString("yyyy-MM-dd HH:mm"));
                        }
                        else if (qso[para] != null)
                        {
                            str = str.Replace(para, qso[para]);
                        }
                        else if (summary.tag[para] != null)
                        {
                            str = str.Replace(para, summary.tag[para]);
                        }
                    }
                    Regex regexp = new Regex(pointcode[i + 1]);
                    if (regexp.IsMatch(str))
                    {
                        point = int.Parse(pointcode[i + 2]);
                        break;
                    }
                }
            }
            catch
            {
            }
            // Any error text, including "dupe " or tags set while parsing, forces zero points.
            if (qso.Error != null)
            { 
                point = 0; 
            }
            qso.Point = point;
        }
        /// <summary>
        /// Per-band totals keyed by band name. Every entry with a band counts as a station, even
        /// with zero points. Multis adds 1 for each first multiplier and SecondMultiCoeff for each
        /// second. For example, two entries on "7", one with Multi "10" and each with 1 point, give
        /// Stations 2, Multis 1 and Points 2.
        /// </summary>
        public Dictionary<String, Total> total_score()
        {
            Dictionary<String, Total> t = new Dictionary<string, Total>();
            foreach (ContactLog i in log)
            {
                if (i.Band != null)
                {
                    if (!t.ContainsKey(i.Band))
                    {
                        t.Add(i.Band, new Total());
                    }
                    t[i.Band].Band = i.Band;
                    t[i.Band].Stations += 1;
                    if (i.Multi != null && i.Multi != "")
                    {
                        t[i.Band].Multis += 1;
                    }
                    if (i.Multi2 != null && i.Multi2 != "")
                    {
                        t[i.Band].Multis += Properties.Settings.Default.SecondMultiCoeff;
                    }
                    t[i.Band].Points += i.Point;
                    
                }
            }

            return t;
        }
        /// <summary>
        /// Sorts log in place with Compare, then prints one fixed-width line per entry. A blank
        /// line is inserted whenever the band (LogSort 2) or the band and mode (LogSort 3) changes.
        /// A missing multiplier prints as "-". An empty log returns null, and the setter ignores
        /// its value.
        /// </summary>
        public String Text
        {
            get
            {
                log.Sort(new Comparison<ContactLog>(this.Compare));
                String str = null;
                String before = "";

                foreach (ContactLog l1 in this.log)
                {
                    switch (Properties.Settings.Default.LogSort)
                    {
                        case 2:
                            if (before != l1.Band)
                            {
                                str += "\r\n";
                            }
                            before = l1.Band;
                            break;
                        case 3:
                            if (before != l1.Band + l1.Mode)
                            {
                                str += "\r\n";
                            }
                            before = l1.Band + l1.Mode;
                            break;
                    }
                    str += l1.Time.ToString("yyyy-MM-dd HH:mm ") + String.Format("{0,4} {1,3} {2,-10} {3,3} {4,-7} {5,3} {6,-7} {7,-7}", l1.Band, l1.Mode, l1.Call, l1.SendRst, l1.SendMulti, l1.RecvRst, l1.RecvMulti, l1.Multi != null ? l1.Multi : "-");
                    if (Properties.Settings.Default.MultiCode2Enable)
                    {
                        str += String.Format(" {0,-7}", l1.Multi2 != null ? l1.Multi2 : "-");
                    }
                    str += String.Format(" {0,2} {1} {2}\r\n", l1.Point, l1.Comment, l1.Error);
                }

                return str;
            }
            set { }
        }
        /// <summary>
        /// Same sorting and grouping as Text, but each entry becomes a row of quoted fields led by
        /// the summary's CALLSIGN and CATEGORYCODE tags. An empty log returns null.
        /// </summary>
        public String Logcsv
        {
            get
            {
                log.Sort(new Comparison<ContactLog>(this.Compare));
                String str = null;
                String before = "";

                foreach (ContactLog l1 in this.log)
                {
                    switch (Properties.Settings.Default.LogSort)
                    {
                        case 2:
                            if (before != l1.Band)
                            {
                                str += "\r\n";
                            }
                            before = l1.Band;
                            break;
                        case 3:
                            if (before != l1.Band + l1.Mode)
                            {
                                str += "\r\n";
                            }
                            before = l1.Band + l1.Mode;
                            break;
                    }
                    str += string.Format("\"{0}\",\"{1}\",\"{2}\",\"{3}\"",
                        summary.tag["CALLSIGN"], summary.tag["CATEGORYCODE"], l1.Time.ToString("yyyy-MM-dd"), l1.Time.ToString("HH:mm"));
                    str += string.Format(",\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\",\"{6}\",\"{7}\",\"{8}\"", l1.Band, l1.Mode, l1.Call, l1.SendRst, l1.SendMulti, l1.RecvRst, l1.RecvMulti, l1.Multi, l1.Multi2);
                    str += string.Format(",\"{0,2}\",\"{1}\",\"{2}\"", l1.Point, l1.Comment, l1.Error);
                    str += "\r\n";
                }

                return str;
            }
            set { }
        }
        /// <summary>
        /// Ordering for the sorted views, chosen by LogSort. 0 or any unknown value orders by entry
        /// number and 1 by time. 2 orders by band position in the list below, then time. 3 orders
        /// by band, then mode (ignoring case), then time. A band that is not in the list gets index
        /// -1 and sorts before all listed bands; for example, "7" (2) minus "14" (3) is -1, so 7
        /// comes first.
        /// </summary>
        public int Compare(ContactLog x, ContactLog y)
        {
            String[] band = new String[] { "1.9", "3.5", "7", "14", "21", "28", "50", "144", "430", "1200", "2400", "5600", "10G", "24G", "47G", "77G", "135G", "249G" };
            switch (Properties.Settings.Default.LogSort)
            {
                case 0:
                default:
                    return (x.No - y.No);
                case 1:
                    return (x.Time.CompareTo(y.Time));
                case 2:
                    if (Array.IndexOf(band, x.Band) - Array.IndexOf(band, y.Band) == 0)
                    {
                        return (x.Time.CompareTo(y.Time));
                    }
                    else
                    {
                        return (Array.IndexOf(band, x.Band) - Array.IndexOf(band, y.Band));
                    }
                case 3:
                    if (Array.IndexOf(band, x.Band) - Array.IndexOf(band, y.Band) == 0)
                    {
                        if (String.Compare(x.Mode, y.Mode, true) == 0)
                        {
                            return (x.Time.CompareTo(y.Time));
                        }
                        else
                        {
                            return (String.Compare(x.Mode, y.Mode, true));
                        }
                    }
                    else
                    {
                        return (Array.IndexOf(band, x.Band) - Array.IndexOf(band, y.Band));
                    }
            }
        }
        /// <summary>
        /// Latest time among scoring entries, formatted as date plus four-digit time with a
        /// trailing space. Max throws when no entry scores, and "---" is returned instead.
        /// </summary>
        public String LastQsoTime
        {
            get
            {
                try
                {
                    DateTime time = (from x in log.AsEnumerable() where x.Point > 0 select x.Time).Max();
                    return time.ToString("yyyy-MM-dd HHmm ");
                }
                catch
                {
                }
                return "---";
            }
        }
    }
}
