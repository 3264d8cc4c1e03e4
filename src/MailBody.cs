/*
 * Splits a raw message with CRLF line ends, as Mail produces, into header and body. When the
 * header declares a multipart type with a boundary, the body is also cut into parts. Each part is
 * kept as raw text in a Multipart, whose Header and Body reparse it on every access, so nested
 * multiparts go through the same MailBody code. Decode rewrites the stored body in place from
 * quoted-printable or base64. GetCode guesses the character set of raw bytes for both Decode and
 * the Mail constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace EmAnalyze
{
    public class MailBody
    {
        /// <summary>
        /// Body text after the first blank line; Decode replaces it with its decoded form.
        /// </summary>
        string mailbody;
        /// <summary>
        /// Parts found between boundary lines; this is an empty array when the header names no
        /// recognized multipart boundary.
        /// </summary>
        Multipart[] multiparts;

        public MailBody(string mail)
        {
            // The lazy header group stops at the first CRLF CRLF. With no blank line the match
            // fails, and both header and body come out empty.
            Regex reg1 = new Regex(@"^(?<header>.*?)\r\n\r\n(?<body>.*)$", RegexOptions.Singleline);
            Match match = reg1.Match(mail);
            string mailhead = match.Groups["header"].Value;
            // Folded header lines are joined so the Content-Type regex can see a boundary
            // parameter placed on a continuation line.
            mailhead = Regex.Replace(mailhead, @"\r\n\s+", " ");  // 改行 + 空白を unfold して単一行に
            mailbody = match.Groups["body"].Value;
            // Only mixed, alternative, related and digest are recognized. The boundary may be
            // quoted or bare and ends at a quote or a line end.
            Regex reg01 = new Regex(@"Content-Type:\s+multipart/(mixed|alternative|related|digest);\s+boundary=[""]?(?<boundary>[^""\r\n]+)[""\r\n]?", RegexOptions.IgnoreCase);
            match = reg01.Match(mailhead);
            if (match.Groups["boundary"].Value != "")
            {
                // Escaping is needed because boundaries can contain characters such as '+', '.' or
                // '?' that are special in a regex.
                string boundary = Regex.Escape(match.Groups["boundary"].Value);
                // The preamble before the first delimiter is skipped. Each repetition of the group
                // captures one part up to the next delimiter, and the trailing -* lets the closing
                // --boundary-- line end the last part. Captures keeps every repetition, not only
                // the last.
                Regex reg2 = new Regex(@"^.*?--" + boundary + @"\r\n(?:(?<multipart>.*?)--" + boundary + @"-*\r\n)+.*?$", RegexOptions.Singleline);
                match = reg2.Match(mailbody);
                ArrayList arr = new ArrayList();
                for (int i = 0; i < match.Groups["multipart"].Captures.Count; i++)
                {
                    // Empty captures, such as those between two adjacent delimiters, produce no
                    // Multipart.
                    if (match.Groups["multipart"].Captures[i].Value != "")
                    {
                        arr.Add(new Multipart(match.Groups["multipart"].Captures[i].Value));
                    }
                }
                multiparts = (Multipart[])arr.ToArray(typeof(Multipart));
            }
            else
            {
                multiparts = new Multipart[0];
            }
        }

        public string Text
        {
            get { return mailbody; }
        }

        public Multipart[] Multiparts
        {
            get { return multiparts; }
        }

        //---------------------------------------------------------------------------
        //  エンコード済みのメール本文をデコードする
        //  引数 (encodetype) : エンコードタイプ(quoted-printable / base64 メールヘッダーから取得)
        //                      それ以外はエンコードされていない状態として処理
        //---------------------------------------------------------------------------
        public string Decode(string encodetype)
        {
            // quoted-printable を ASCII エンコードされた Byte配列 に戻し
            // その後、正しいエンコーディングに従い文字列に戻す
            if (Regex.IsMatch(encodetype, ".+quoted-printable", RegexOptions.IgnoreCase))
            {
                // The encodetype test needs at least one character before the keyword, so a whole
                // header line like "Content-Transfer-Encoding: quoted-printable" matches while the
                // bare word does not. Encoding.ASCII turns any non-ASCII character into '?'.
                Byte[] bytes = Encoding.ASCII.GetBytes(mailbody);
                var index = 0;
                var newlist = new List<Byte>();
                while (index < bytes.Length)
                {
                    // An '=' followed by CR LF is a soft line break, and all three bytes are
                    // removed so the wrapped line rejoins.
                    if (bytes[index] == 0x3d && index + 2 < bytes.Length && bytes[index + 1] == 0x0d && bytes[index + 2] == 0x0a)
                    {
                        index += 3;
                        continue;
                    }
                    // A soft break ending in a lone CR or LF is dropped as well, two bytes in all,
                    // and so is a '=' that ends the body.
                    if (bytes[index] == 0x3d && (index + 1 == bytes.Length || bytes[index + 1] == 0x0d || bytes[index + 1] == 0x0a))
                    {
                        index += 2;
                        continue;
                    }
                    if (bytes[index] == 0x3d)
                    {
                        try
                        {
                            // Two hex digits after '=' become one byte, e.g. "=E3" gives 0xE3. If
                            // they are not hex, Convert throws and the '=' is kept as a literal
                            // byte.
                            newlist.Add(Convert.ToByte(Encoding.ASCII.GetString(bytes.Skip(index + 1).Take(2).ToArray()), 16));
                            index += 3;
                        }
                        catch
                        {
                            newlist.Add(bytes[index]);
                            index++;
                        }
                        continue;
                    }
                    newlist.Add(bytes[index]);
                    index++;
                }
                var data = newlist.ToArray();
                // The character set is guessed from the decoded bytes, not from the charset
                // parameter in the header; with no guess the system's default is used.
                var enc = GetCode(data) ?? Encoding.Default;
                mailbody = enc.GetString(data);
            }

            // base64 を バイナリデータに戻し
            // その後、正しいエンコーディングに従い文字列に戻す
            else if (Regex.IsMatch(encodetype, ".+base64", RegexOptions.IgnoreCase))
            {
                // Convert.FromBase64String skips the CRLFs between encoded lines, but it throws
                // FormatException on other invalid text, and that exception is not caught here.
                Byte[] bytes = System.Convert.FromBase64String(mailbody);
                var enc = GetCode(bytes) ?? Encoding.Default;
                mailbody = enc.GetString(bytes);  // バイナリーデータを適正エンコーディングで文字列化
            }
            // Any other encodetype leaves the body unchanged. Because mailbody itself is
            // overwritten, a second Decode call works on text that is already decoded.
            return mailbody;
        }

        //---------------------------------------------------------------------------
        //  文字エンコードの判定と値の返却
        //--------------------------------------------------------------------------- 
        public static System.Text.Encoding GetCode(byte[] bytes)
        {
            //文字コードを取得する
            int len = bytes.Length;
            // Detection runs in stages and returns at the first decisive one: UTF-16, then pure
            // ASCII, then ISO-2022-JP escapes, then a byte-pattern count between EUC-JP, Shift_JIS
            // and UTF-8. A null result means no guess.
            byte b1, b2, b3, b4;
            //UTF16か調べる
            bool isUnicode = false;
            for (int i = 0; i < len; i++)
            {
                b1 = bytes[i];
                // A byte of 0x00-0x06, 0x7F or 0xFF marks possible UTF-16. A 0x00 followed by a
                // byte up to 0x7F returns UTF-16LE at once; otherwise any such byte makes the
                // method return null after the loop.
                if (b1 <= 0x06 || b1 == 0x7F || b1 == 0xFF)
                {
                    //UTF16LEまたはUTF16BEである可能性がある
                    isUnicode = true;
                    if (b1 == 0x00 && i < len - 1 && bytes[i + 1] <= 0x7F)
                    {
                        //0x00は、UTF16LEの傾向が強い
                        return Encoding.Unicode;
                    }
                }
            }
            if (isUnicode)
            {
                return null;
            }

            //ASCIIか調べる
            bool isLatin = true;
            for (int i = 0; i < len; i++)
            {
                b1 = bytes[i];
                // ESC (0x1B) counts as non-ASCII here because it starts ISO-2022-JP sequences,
                // which otherwise use only 7-bit bytes.
                if (b1 == 0x1B || 0x80 <= b1)
                {
                    //ASCIIではないと分かった時点で、抜ける
                    isLatin = false;
                    break;
                }
            }

            if (isLatin)
            {
                return Encoding.ASCII;
            }

            //ISO-2022-JPかで調べる
            for (int i = 0; i < len - 2; i++)
            {
                b1 = bytes[i];
                b2 = bytes[i + 1];
                b3 = bytes[i + 2];

                // Every recognized escape sequence maps to code page 50220, ISO-2022-JP, whichever
                // JIS set it selects.
                if (b1 == 0x1B)
                {
                    if (b2 == '$' && b3 == '@')
                    {
                        //JIS X 0208-1978
                        return System.Text.Encoding.GetEncoding(50220);
                    }
                    else if (b2 == '$' && b3 == 'B')
                    {
                        //JIS X 0208-1983
                        return System.Text.Encoding.GetEncoding(50220);
                    }
                    else if (b2 == '(')
                    {
                        if (b3 == 'B' || b3 == 'J')
                        {
                            //ISO 646
                            return System.Text.Encoding.GetEncoding(50220);
                        }
                        else if (b3 == 'I')
                        {
                            //JIS X 0201 片仮名   "ESC ( I"
                            return System.Text.Encoding.GetEncoding(50220);
                        }
                    }
                    else if (i < len - 3)
                    {
                        b4 = bytes[i + 3];

                        if (b2 == '$' && b3 == '(' && b4 == 'D')
                        {
                            //JIS X 0212-1990
                            return System.Text.Encoding.GetEncoding(50220);
                        }
                        else if (i < len - 5 && b2 == '&' && b3 == '@' && b4 == 0x1B && bytes[i + 4] == '$' && bytes[i + 5] == 'B')
                        {
                            //JIS X 0208-1990
                            return System.Text.Encoding.GetEncoding(50220);
                        }
                    }
                }
            }

            //EUCかシフトJISか
            int sjisBytes = 0;
            int eucBytes = 0;
            int utf8Bytes = 0;

            // The three counters are computed independently over the same bytes. Each loop steps
            // past a matched sequence so its bytes are not counted twice within that loop.
            for (int i = 0; i < len - 1; i++)
            {
                b1 = bytes[i];
                b2 = bytes[i + 1];

                if (((0x81 <= b1 && b1 <= 0x9F) || (0xE0 <= b1 && b1 <= 0xFC)) && ((0x40 <= b2 && b2 <= 0x7E) || (0x80 <= b2 && b2 <= 0xFC)))
                {
                    //Shift_JIS (0×81-0×9F or 0xE0-0xFC) (0×40-0×7E or 0×80-0xFC)
                    sjisBytes += 2;
                    i++;
                }
            }

            for (int i = 0; i < len - 1; i++)
            {
                b1 = bytes[i];
                b2 = bytes[i + 1];

                if (((0xA1 <= b1 && b1 <= 0xFE) && (0xA1 <= b2 && b2 <= 0xFE)) || (b1 == 0x8E && 0xA1 <= b2 && b2 <= 0xDF))
                {
                    //EUCC (0xA1-0xFE 0xA1-0xFE) or (0×8E 0xA1-0xDF)
                    eucBytes += 2;
                    i++;
                }
                else if (i < len - 2)
                {
                    b3 = bytes[i + 2];

                    if (b1 == 0x8F && (0xA1 <= b2 && b2 <= 0xFE) && (0xA1 <= b3 && b3 <= 0xFE))
                    {
                        //EUCC 0x8F 0xA1-0xFE 0xA1-0xFE
                        eucBytes += 3;
                        i += 2;
                    }
                }
            }

            for (int i = 0; i < len - 1; i++)
            {
                b1 = bytes[i];
                b2 = bytes[i + 1];

                if ((0xC0 <= b1 && b1 <= 0xDF) && (0x80 <= b2 && b2 <= 0xBF))
                {
                    //utf-8 (0xC0-0xDF 0x80-0xBF)
                    utf8Bytes += 2;
                    i++;
                }
                else if (i < len - 2)
                {
                    b3 = bytes[i + 2];
                    if ((0xE0 <= b1 && b1 <= 0xEF) && (0x80 <= b2 && b2 <= 0xBF) && (0x80 <= b3 && b3 <= 0xBF))
                    {
                        //utf-8 0xE0-0xEF 0×80-0xBF 0×80-0xBF
                        utf8Bytes += 3;
                        i += 2;
                    }
                }
            }

            // Only a strict winner is chosen. For example, E3 81 82 counts 3 for UTF-8, 2 for
            // Shift_JIS (E3 81) and 0 for EUC, giving UTF-8. A tie at the top, including all zero,
            // returns null.
            if (eucBytes > sjisBytes && eucBytes > utf8Bytes)
            {
                return System.Text.Encoding.GetEncoding(51932);
            }
            else if (sjisBytes > eucBytes && sjisBytes > utf8Bytes)
            {
                return System.Text.Encoding.GetEncoding(932);
            }
            else if (utf8Bytes > eucBytes && utf8Bytes > sjisBytes)
            {
                return Encoding.UTF8;
            }
            return null;
        }
    }

    /// <summary>
    /// Holds one part's raw text, its own headers plus body, and parses it afresh on each Header or
    /// Body access.
    /// </summary>
    public class Multipart
    {
        string mail;

        public Multipart(string mail)
        {
            this.mail = mail;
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
