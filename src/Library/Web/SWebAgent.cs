/*
 * Sends a chain of HTTP requests that share one cookie container, so cookies set by one response
 * go out with later requests. For each request, call GoToNext, optionally set ThePostHandler, then
 * call SendRequestAndReadAllHtml.
 */
using System.IO;
using System.Net;
using System.Text;

namespace SolvaVo.Library.Web {
    class SWebAgent {
        Encoding TheEncoding;
        CookieContainer TheCookies = new CookieContainer();
        public HttpWebRequest Req;
        public WebProxy TheProxy;
        public StringPost ThePostHandler;

        public SWebAgent(Encoding encoding) {
            TheEncoding = encoding;
        }

        public void GoToNext(string url) {
            Req = (HttpWebRequest)WebRequest.Create(url);
            Req.CookieContainer = TheCookies;
            // Clearing the form here makes each request a plain GET unless a body is attached
            // after this call.
            ThePostHandler = null;
        }

        public string SendRequestAndReadAllHtml() {
            if (TheProxy != null)
                Req.Proxy = TheProxy;
            if (ThePostHandler != null) {
                // The body goes out as ASCII bytes, because values added through AddItem are
                // already percent-encoded.
                byte[] body = Encoding.ASCII.GetBytes(ThePostHandler.ToString());
                Req.Method = "POST";
                Req.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = Req.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            using (WebResponse response = Req.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), TheEncoding))
                return reader.ReadToEnd();
        }
    }
}
