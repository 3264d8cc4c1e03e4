using System;
using System.Text;
using System.Text.RegularExpressions;

namespace EmAnalyze
{
    public class Mail
    {
        string mail;

        public Mail(string mail)
        {
            // Line ends are normalized first because the header/body split and the boundary
            // patterns match only "\r\n".
            mail = Regex.Replace(mail, @"(\r\n|\r|\n)", "\r\n");  // 改行コードを\r\nに置換
            // This must run after normalization, since the pattern looks only for "\r\n..".
            this.mail = Regex.Replace(mail, @"\r\n\.\.", "\r\n.");  // SMTPのDot-Stuffingを戻す
        }

        public Mail(byte[] bs)
        {
            // バイナリーデータを適正エンコーディングで文字列化
            var enc = MailBody.GetCode(bs) ?? Encoding.Default;
            // The character set is guessed from the whole raw message; with no guess the
            // system's default is used.
            string mailstr = enc.GetString(bs);
            mailstr = Regex.Replace(mailstr, @"(\r\n|\r|\n)", "\r\n");  // 改行コードを\r\nに置換
            this.mail = Regex.Replace(mailstr, @"\r\n\.\.", "\r\n.");  // SMTPのDot-Stuffingを戻す
        }

        public MailHeader Header
        {
            get { return new MailHeader(mail); }
        }

        public MailBody Body
        {
            get { return new MailBody(mail); }
        }
    }
}
