/*
 * Cuts a message into pages by EUC-KR byte count, filling each page up to bytesPerPage, and keeps
 * the pages with the sender's number and the recipients.
 */
using System.Collections.Generic;
using System.Text;

namespace SolvaVo.App.FreeSMS {
    class SMS {
        public SMS(string myNumber, string[] recipients, string message, int bytesPerPage) {
            MyNumber = myNumber;
            Recipients = recipients;
            Encoding korean = Encoding.GetEncoding("EUC-KR");
            List<string> pages = new List<string>();
            int start = 0, bytes = 0;
            // Each char is measured alone and starts a new page when it would overflow the current
            // one. With 80-byte pages, 40 '가' (2 bytes each), then 'a', then 40 '가' split into 40
            // '가', then 'a' plus 39 '가', then '가'.
            for (int i = 0; i < message.Length; i++) {
                int size = korean.GetByteCount(message.Substring(i, 1));
                if (bytes + size > bytesPerPage) {
                    pages.Add(message.Substring(start, i - start));
                    start = i;
                    bytes = 0;
                }
                bytes += size;
            }
            // The tail is always added, so an empty message gives one empty page.
            pages.Add(message.Substring(start));
            Pages = pages.ToArray();
        }

        public string MyNumber { get; private set; }
        public string[] Recipients { get; private set; }
        public string[] Pages { get; private set; }
    }
}
