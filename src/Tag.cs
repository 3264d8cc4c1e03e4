/*
 * Stores summary values by item name, and for attributed items also under the name joined directly
 * to the attribute, so NAME with JA also fills NAMEJA. On writes, values are normalized for names
 * listed in the SummaryNarrow and SummaryUpper settings. Reads of missing keys give an empty
 * string instead of throwing.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;

namespace EmAnalyze
{
    class Tag
    {
        /// <summary>
        /// Keys are item names and name+attribute concatenations, and the stored values are already
        /// normalized.
        /// </summary>
        Dictionary<string, string> tag = new Dictionary<string, string>();
        Dictionary<string, string> atr = new Dictionary<string, string>();
        string[] narrow;   // ナローデータにする
        string[] upper;    // 大文字にする

        //---------------------------------------------------------------------------
        //  初期化
        //  設定の SummaryNarrow や SummaryUpper で指定した文字列を
        //  区切り記号 | で分けて配列にする
        //--------------------------------------------------------------------------- 
        public Tag()
        {
            narrow = Properties.Settings.Default.SummaryNarrow.Split('|');
            upper = Properties.Settings.Default.SummaryUpper.Split('|');
        }

        //---------------------------------------------------------------------------
        //  this["tagname" , "attribute"] を取得
        //--------------------------------------------------------------------------- 
        public string this[string name, string attr]
        {
            get
            {
                // Both the plain and the combined key must exist; otherwise an empty string is
                // returned.
                if (!tag.ContainsKey(name) || !tag.ContainsKey(name + attr)) { return ""; }
                return tag[name + attr];
            }
            set
            {
                // Writing an attributed value also overwrites the plain entry, so this[name]
                // returns whichever variant was written last.
                tag[name] = value;
                tag[name + attr] = value;

                // 条件に従い、フォーマットを修正する
                if (Narrow(name))
                {
                    // StrConv with Narrow and the Japanese locale 1041 turns full-width characters
                    // into half-width, e.g. "ＪＡ１" becomes "JA1". Narrowing runs before
                    // upper-casing.
                    tag[name] = Strings.StrConv(tag[name], VbStrConv.Narrow, 1041);
                    tag[name + attr] = Strings.StrConv(tag[name + attr], VbStrConv.Narrow, 1041);
                }
                if (Upper(name))
                {
                    tag[name] = tag[name].ToUpper();
                    tag[name + attr] = tag[name + attr].ToUpper();
                }
            }
        }

        //---------------------------------------------------------------------------
        //  this["tagname"] を取得
        //--------------------------------------------------------------------------- 
        public string this[string name]
        {
            get
            {
                if (!tag.ContainsKey(name)) { return ""; }
                return tag[name];
            }
            set
            {
                tag[name] = value;
                // 条件に従い、フォーマットを修正する
                if (Narrow(name))
                {
                    tag[name] = Strings.StrConv(value, VbStrConv.Narrow, 1041);
                }
                if (Upper(name))
                {
                    tag[name] = tag[name].ToUpper();
                }
            }
        }

        //---------------------------------------------------------------------------
        //  フォーマット条件 ナローデータであるかどうか
        //---------------------------------------------------------------------------
        public bool Narrow(string data)
        {
            // Exact, case-sensitive lookup. Names from jarl arrive upper-cased, while Cabrillo
            // keys are taken as written.
            return System.Array.IndexOf(narrow, data) >= 0;
        }

        //---------------------------------------------------------------------------
        //  フォーマット条件 大文字にするかどうか
        //---------------------------------------------------------------------------
        public bool Upper(string data)
        {
            return System.Array.IndexOf(upper, data) >= 0;
        }
    }
}
