/*
 * Holds one logged contact and a per-band tally of stations, multis and points, with a string
 * indexer that reads selected contact fields by key name.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace EmAnalyze
{
    class ContactLog
    {
        public int No { get; set; }
        public DateTime Time { get; set; }
        public String Band { get; set; }
        public String Mode { get; set; }
        public String Call { get; set; }
        public String SendRst { get; set; }
        public String SendMulti { get; set; }
        public String RecvRst { get; set; }
        public String RecvMulti { get; set; }
        public String Send { get; set; }
        public String Recv { get; set; }
        public String Multi { get; set; }
        public String Multi2 { get; set; }
        public int Point { get; set; }
        public String Comment { get; set; }
        public String Error { get; set; }
        public Boolean Zero { get; set; }
        /// <summary>
        /// The key is upper-cased before matching, so "call" and "CALL" both return Call; an
        /// unknown key yields null, and a null key throws when ToUpper is called.
        /// </summary>
        public String this[String key]
        {
            get
            {
                switch (key.ToUpper())
                {
                    case "SENDRST": return SendRst;
                    case "RECVRST": return RecvRst;
                    case "SENDMULTI": return SendMulti;
                    case "RECVMULTI": return RecvMulti;
                    // Joins the report and multi with one space, so "59" and "12" give "59 12"; a
                    // null part becomes empty, giving " 12".
                    case "SEND": return SendRst + " " + SendMulti;
                    case "RECV": return RecvRst + " " + RecvMulti;
                    // Reads RecvMulti rather than the Multi property.
                    case "MULTI": return RecvMulti;
                    case "BAND": return Band;
                    case "CALL": return Call;
                    case "MODE": return Mode;
                    // Point is converted to its decimal text, so 3 becomes "3".
                    case "POINT": return Point.ToString();
                    case "COMMENT": return Comment;
                }
                return null;
            }
        }
    }
    /// <summary>
    /// Counts for a single band, identified by Band.
    /// </summary>
    class Total
    {
        public String Band { get; set; }
        public int Stations { get; set; }
        public int Multis { get; set; }
        public int Points { get; set; }
    }
}
