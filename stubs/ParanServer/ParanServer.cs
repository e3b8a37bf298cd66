// A stand-in for Paran's web servers, which can't be reached here: an HTTP server that the program uses as its proxy.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Stubs {
    class Account {
        public string Id, Password, UserName;
        public int Left;
        public bool Verified;
        public string[][] Contacts = new string[0][];
        public List<string[]> Sent = new List<string[]>();
    }

    public class ParanServer {
        Encoding Korean;
        Dictionary<string, Account> Sessions = new Dictionary<string, Account>();
        Account[] Accounts = {
            new Account { Id = "sms@paran.com", Password = "secret1", UserName = "김파란", Left = 100, Verified = true,
                Contacts = new string[][] { new string[] { "홍길동", "hong@paran.com", "010-1234-5678" }, new string[] { "전화없음", "none@paran.com", null } } },
            new Account { Id = "new@hitel.net", Password = "secret2", UserName = "이신규", Left = 100 }
        };

        static void Main(string[] args) {
            new ParanServer(int.Parse(args[0]));
            Console.WriteLine("ParanServer: " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public ParanServer(int port) {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Korean = Encoding.GetEncoding("EUC-KR");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            new Thread(() => { while (true) Answer(listener.GetContext()); }) { IsBackground = true }.Start();
        }

        void Answer(HttpListenerContext context) {
            string form = new StreamReader(context.Request.InputStream, Encoding.ASCII).ReadToEnd();
            NameValueCollection post = HttpUtility.ParseQueryString(form, Korean);
            Cookie cookie = context.Request.Cookies["SID"];
            Account account = null;
            if (cookie != null)
                Sessions.TryGetValue(cookie.Value, out account);
            string page = Page(context.Request.Url.Host + context.Request.Url.AbsolutePath, post, account, context.Response);
            byte[] bytes = Korean.GetBytes(page);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        string Page(string path, NameValueCollection post, Account account, HttpListenerResponse response) {
            if (path == "main.paran.com/mainAction.do") {
                foreach (Account one in Accounts)
                    if (one.Id == post["wbUserid"] + "@" + post["wbDomain"] && one.Password == post["wbPasswd"]) {
                        string session = Guid.NewGuid().ToString("N");
                        Sessions[session] = one;
                        response.Headers.Add("Set-Cookie", "SID=" + session + "; domain=.paran.com; path=/");
                    }
                return "";
            }
            if (path == "main.paran.com/paran/login_proc.jsp")
                return "wbErrstr=" + HttpUtility.UrlEncode(account != null ? "로그인 성공" : "아이디 또는 비밀번호가 맞지 않습니다.", Korean) + "&";
            if (account == null)
                return "";
            string page = "";
            if (path == "mailsms.paran.com/")
                page = "userName = '" + account.UserName + "'";
            else if (path == "bill.paran.com/userSmsInfo.jspa")
                page = "'smsinfo','" + account.Left + "'";
            else if (path == "mailsms.paran.com/send/send.do" && !account.Verified)
                page = "휴대폰 본인 확인을 받지 않았습니다.";
            else if (path == "mailsms.paran.com/send/send.do") {
                account.Sent.Add(new string[] { post["msg"], post["phoneNum"], post["call"], DateTime.Now.ToString("yyyy-MM-dd HH:mm") });
                account.Left--;
            } else if (path == "mailsms.paran.com/sendList.do")
                foreach (string[] sent in account.Sent)
                    page += string.Format("<a onclick=\"doSendMsg2(this)\">{0}</a><!--td class=\"b4\">{1}</td--><td class=\"b5\">{2}<td class=\"b6\"> {3}<b class=\"ok\" >전송</b>\n", sent);
            else if (path == "addr.paran.com/manage/CsvDownAllPro.do") {
                page = "이름,이메일,휴대폰\n";
                foreach (string[] contact in account.Contacts)
                    page += string.Format("\"{0}\",\"{1}\",\"{2}\"\n", contact[0], contact[1], contact[2] ?? " ");
            }
            return page;
        }
    }
}
