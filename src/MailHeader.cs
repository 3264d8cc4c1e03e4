using System;
using System.Text.RegularExpressions;

namespace EmAnalyze
{
    public class MailHeader
    {
        string mailheader;

        public MailHeader(string mail)
        {
            // The header ends at the first blank line (CRLF CRLF), the same split as MailBody's.
            Regex reg1 = new Regex(@"^(?<header>.*?)\r\n\r\n(?<body>.*)$", RegexOptions.Singleline);
            Match match = reg1.Match(mail);
            mailheader = Regex.Replace(match.Groups["header"].Value, @"\r\n\s+", " ");  // 改行 + 空白を unfold して単一行に
        }

        //---------------------------------------------------------------------------
        //  this["fieldname"] を取得
        //  フィールドの行全体 (例 "Content-Transfer-Encoding: base64") を返す
        //  フィールドがなければ ""
        //---------------------------------------------------------------------------
        public string this[string name]
        {
            get
            {
                return Regex.Match(mailheader, @"^" + Regex.Escape(name) + @":[^\r\n]*", RegexOptions.IgnoreCase | RegexOptions.Multiline).Value;
            }
        }
    }
}
