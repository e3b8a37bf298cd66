/*
 * Builds a form-urlencoded body. AddItem joins pairs with '&' and percent-encodes each value, but
 * not the name, in the chosen encoding, which is UTF-8 by default.
 */
using System.Text;
using System.Web;

namespace SolvaVo.Library.Web {
    class StringPost {
        Encoding TheEncoding;
        StringBuilder TheBody = new StringBuilder();

        public StringPost() : this(Encoding.UTF8) {
        }

        public StringPost(Encoding encoding) {
            TheEncoding = encoding;
        }

        public void AddItem(string name, object value) {
            if (TheBody.Length > 0)
                TheBody.Append('&');
            // AddItem("a", 1) followed by AddItem("b", "x y") gives a=1&b=x+y. A null value throws
            // on ToString.
            TheBody.Append(name).Append('=').Append(HttpUtility.UrlEncode(value.ToString(), TheEncoding));
        }

        public void AddItem(string name) {
            AddItem(name, "");
        }

        /// <summary>
        /// Text is appended unencoded and without a '&amp;', so the caller supplies its own
        /// separators.
        /// </summary>
        public void AddRawItems(string text) {
            TheBody.Append(text);
        }

        public override string ToString() {
            return TheBody.ToString();
        }
    }
}
