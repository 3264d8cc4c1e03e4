/*
 * Reads a contest log summary, either Cabrillo text or a JARL summary sheet in tag form, and
 * stores each item in the shared Tag object. Problems are appended as message lines to Error,
 * which stays null when none arise. For the tag form, jarl calls tag_open, c_data and tag_close in
 * that order for each opening tag, and the current name, attribute and text pass between them
 * through private fields.
 */
using System;
using Microsoft.VisualBasic;
using System.Text.RegularExpressions;
using System.IO;

namespace EmAnalyze
{
    class Summary
    {
        public string Error { get; set; }
        public Tag tag = new Tag();
        /// <summary>
        /// Text between the start and end markers, or the whole input when no start marker matches.
        /// </summary>
        string summary_line;
        string _name;     // Tag 名称
        string _attr;     // Tag 属性
        string _data;     // Tag <tag></tag> の間の文字列データ
        string[] required;
        string[] cutspace;

        //---------------------------------------------------------------------------
        //  初期化
        //  必須項目とスペースを削除する項目を設定から読み込む
        //--------------------------------------------------------------------------- 
        public Summary()
        {
            required = Properties.Settings.Default.SummaryRequired.Split('|');
            cutspace = Properties.Settings.Default.SummaryCutSpace.Split('|');
        }

        //---------------------------------------------------------------------------
        // フォーマット Cabrillo format の分析
        //--------------------------------------------------------------------------- 
        public void cabrillo(string data)
        {
            // A missing marker is only reported, and parsing goes on with whatever text is there.
            // Empty input reports nothing.
            if (data != "" && !Regex.IsMatch(data, @"START-OF-LOG:", RegexOptions.IgnoreCase | RegexOptions.Multiline))
            {
                Error += "☆cabrilloフォーマット START-OF-LOG: がありません。\r\n";
            }
            if (data != "" && !Regex.IsMatch(data, @"END-OF-LOG:", RegexOptions.IgnoreCase | RegexOptions.Multiline))
            {
                Error += "☆cabrilloフォーマット END-OF-LOG: がありません。\r\n";
            }
            // Singleline lets the tempered group run across lines up to the first END-OF-LOG:,
            // which may be absent.
            Match match = Regex.Match(data, @"(START-OF-LOG:)(((?!END-OF-LOG:).)*)(END-OF-LOG:)?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (match.Success)
            {
                summary_line = match.Groups[2].Value;
            }
            else
            {
                summary_line = data;
            }
            string line;
            System.IO.StringReader sr = new System.IO.StringReader(summary_line);
            while ((line = sr.ReadLine()) != null)
            {
                // Each line splits at its first colon into a key and a trimmed value. The
                // comparisons below are case-sensitive, so only upper-case SOAPBOX and QSO are
                // treated specially.
                Match m = Regex.Match(line, @"^([^:]+):\s*(.*?)\s*$", RegexOptions.IgnoreCase);
                if (m.Groups[1].Value == "SOAPBOX")
                {
                    Match m1 = Regex.Match(m.Groups[2].Value, @"^([^:]+):\s*(.*?)\s*$", RegexOptions.IgnoreCase);
                    // A line such as "SOAPBOX: NOTE: text" is stored under SOAPBOX and under
                    // SOAPBOX joined with NOTE. QSO lines are skipped.
                    tag[m.Groups[1].Value, m1.Groups[1].Value] = m1.Groups[2].Value;
                }
                else if (m.Groups[1].Value != "QSO")
                {
                    tag[m.Groups[1].Value] = m.Groups[2].Value;
                }
            }
        }

        //---------------------------------------------------------------------------
        // フォーマット JARL Sモード の分析
        //--------------------------------------------------------------------------- 
        public void jarl(string data)
        {
            if (data != "" && !Regex.IsMatch(data, @"<SUMMARYSHEET", RegexOptions.IgnoreCase | RegexOptions.Multiline))
            {
                Error += "☆サマリーシート<SUMMARYSHEET> がありません。\r\n";
            }
            if (data != "" && !Regex.IsMatch(data, @"</SUMMARYSHEET>", RegexOptions.IgnoreCase))
            {
                Error += "☆サマリーシートが </SUMMARYSHEET> で終わっていません。\r\n";
            }
            Match match = Regex.Match(data, @"(<SUMMARYSHEET)(\s+VERSION=['""]?([^/^>^<^'^""]*)['""]?)?>(((?!</SUMMARYSHEET>).)*)(</SUMMARYSHEET>)?", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (match.Success)
            {
                summary_line = match.Groups[4].Value;  // サマリーシートのデータ部分
            }
            else
            {
                summary_line = data;
            }
            // Group 1 is the tag name and group 4 the attribute value; the attribute name in group
            // 3 is not kept.
            MatchCollection matches = Regex.Matches(summary_line, @"<([^/^>^<^\s]+)(\s([^/^>^<]+)=['""]?([^/^>^<^'^""]*)['""]?)?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match m in matches)
            {
                var tagname = m.Groups[1].Value.ToUpper();
                // tag名を記録    上記のマッチ結果
                tag_open(tagname, m.Groups[4].Value.ToUpper());

                // <tag></tag> の間の文字 "CDATA" を取り出す
                Match ematch = Regex.Match(summary_line, Regex.Escape(m.Groups[0].Value) + @"([^>^<]+)</" + Regex.Escape(m.Groups[1].Value) + ">", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // The text comes from the first occurrence of this exact opening tag followed by
                // text without angle brackets and its closing tag. A tag that wraps other tags
                // gets empty text and is not stored.
                c_data(ematch.Groups[1].Value);

                // tag終了
                if (Regex.IsMatch(summary_line, @"</" + Regex.Escape(m.Groups[1].Value) + ">", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    // A closing tag anywhere in the sheet is enough. Without one, the item is
                    // reported and not stored.
                    tag_close(tagname);
                }
                else
                {
                    Error += "<" + tagname + @"> に対応する </" + tagname + ">が見つかりません。\r\n";
                }
            }
        }

        //---------------------------------------------------------------------------
        // tagの名前と属性値を取得
        //--------------------------------------------------------------------------- 
        void tag_open(string name, string attr)
        {
            // Resets the per-tag state; because c_data appends to _data, text from the previous
            // tag would otherwise carry over.
            _name = name;
            _attr = attr;
            _data = "";     // <tag>の間のデータを初期化
        }

        //---------------------------------------------------------------------------
        // <tag></tag>間の文字データを取得
        //--------------------------------------------------------------------------- 
        void c_data(string cdata)
        {
            if (cdata.Trim() != "")
            {
                _data += cdata.Trim();
            }
        }

        //---------------------------------------------------------------------------
        // tag文字データを記録(前後をtrimして間のスペースを保存)
        //--------------------------------------------------------------------------- 
        void tag_close(string name)
        {
            // 属性が指定されていれば、 属性付きの別名でもデータを記録する
            if (_name == name && _data.Trim() != "")
            {
                // Example: <QTH LANG=ja>Tokyo</QTH> stores "Tokyo" under QTH and under QTHJA,
                // since jarl has already upper-cased the attribute value.
                tag[_name] = _data.Trim();
                if (_attr != "")
                {
                    tag[_name, _attr] = _data.Trim();
                }
                // 必要ならさらにtrimする
                if (System.Array.IndexOf(cutspace, name) >= 0)
                {
                    // Only the plain entry loses ideographic spaces, spaces and tabs; the
                    // attribute entry keeps them.
                    tag[_name] = tag[_name].Replace("　", "").Replace(" ", "").Replace("\t", "");
                }
            }
        }

        //---------------------------------------------------------------------------
        //  フォーマット条件 必須項目であるかどうか
        //---------------------------------------------------------------------------
        public bool Required(string data)
        {
            // Exact, case-sensitive match against the SummaryRequired list.
            return System.Array.IndexOf(required, data) >= 0;
        }
    }
}
