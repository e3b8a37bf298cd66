/*
 * Logs in to an SMS web site, reads the monthly send quota, downloads the address book, scrapes
 * the sent-message history and sends messages, all through one SWebAgent that is reused for every
 * request. Each operation follows the same pattern: GoToNext sets the target, a StringPost is
 * attached as ThePostHandler when a form is sent, and SendRequestAndReadAllHtml returns the page.
 * Responses are parsed by finding a literal marker with IndexOf and cutting the text up to the
 * next delimiter. Login fills UserName, which GetStatus later reports, so Login has to run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SolvaVo.Library.Web;
using System.Text;
using System.Web;
using System.Security.Authentication;

namespace SolvaVo.App.FreeSMS {
    class Paran : ISMSProvider {
        SWebAgent TheWebAgent;
        /// <summary>
        /// One EUC-KR encoding is shared by the agent, the login and send form bodies, and the
        /// URL-decoding of the login error text.
        /// </summary>
        Encoding TheKoreanEncoding;
        /// <summary>
        /// Set only by Login and null until then. GetStatus copies it into its result unchanged.
        /// </summary>
        string UserName;

        public Paran() {
            TheKoreanEncoding = Encoding.GetEncoding("EUC-KR");
            TheWebAgent = new SWebAgent(TheKoreanEncoding);
        }

        public void ShowAboutDialog() {

        }

        public void ShowSettingsDialog() {

        }

        public System.Net.WebProxy TheProxy {
            set { TheWebAgent.TheProxy = value; }
            get { return TheWebAgent.TheProxy; }
        }

        public bool SupportsHistory {
            get { return true; }
        }
        public int BytesPerPage {
            get { return 80; }
        }
        public bool SupportsAddressBook {
            get {
                return true;
            }
        }

        public string Name {
            get { return "파란"; }
        }

        public Contact[] GetAddressBook() {
            TheWebAgent.GoToNext("http://addr.paran.com/manage/CsvDownAllPro.do");
            StringPost post = new StringPost();
            post.AddItem("csv_gubun", 1);
            TheWebAgent.ThePostHandler = post;
            string result = TheWebAgent.SendRequestAndReadAllHtml();
            List<Contact> contactList = new List<Contact>();

            // The response is CSV. The first line is skipped as a header. If there is no newline
            // at all, IndexOf gives -1, index becomes 0 and the loop finds nothing, so an empty
            // array is returned.
            int index = 0;
            int end = 0;
            index = result.IndexOf("\n") + "\n".Length;
            // Only lines that end in a newline are read, so a final line with no trailing newline
            // is not included.
            while((end = result.IndexOf("\n", index)) >= 0) {
                string line = result.Substring(index, end - index);
                string[] contacts = line.Split(',');
                // Fields 0, 2 and 1 are passed in that order, with double quotes stripped from
                // each.
                Contact contact = new Contact("파란", contacts[0].Replace("\"", ""), contacts[2].Replace("\"", ""), contacts[1].Replace("\"", ""));
                // Contacts whose Phone is exactly one space are left out.
                if (contact.Phone != " ") {
                    contactList.Add(contact);
                }
                index = end + "\n".Length;
            }

                return contactList.ToArray();
        }
        
        public SentHistory[] GetHistories() {
            CultureInfo format = new CultureInfo("ko-KR");

            TheWebAgent.GoToNext("http://mailsms.paran.com/sendList.do?cmd=list&type=sended&p_eye=mail^sms^sms^mai^menu_vw");
            string html = TheWebAgent.SendRequestAndReadAllHtml();
            
            List<SentHistory> historyList =
                new List<SentHistory>();

            int index = 0;
            int end = 0;
            // Each record starts at the doSendMsg2 onclick marker, and its message runs up to the
            // next '<'. The later markers are searched from the previous end, so the fields are
            // taken in page order, and the next loop pass resumes after the status.
            while ((index = html.IndexOf("onclick=\"doSendMsg2(this)\">", end)) != -1) {
                index += "onclick=\"doSendMsg2(this)\">".Length;
                end = html.IndexOf("<", index);
                string message = html.Substring(index, end - index);

                // The sender is read from a table cell that sits inside an HTML comment.
                index = html.IndexOf("<!--td class=\"b4\">",end) + "<!--td class=\"b4\">".Length;
                end = html.IndexOf("<", index);
                string originalSender = html.Substring(index, end - index);

                index = html.IndexOf("<td class=\"b5\">", end) + "<td class=\"b5\">".Length;
                end = html.IndexOf("<", index);
                string originalRecipient = html.Substring(index, end - index);

                index = html.IndexOf("<td class=\"b6\">", end) + "<td class=\"b6\">".Length;
                end = html.IndexOf("<", index);
                string dateString = html.Substring(index, end - index).Trim();

                index = html.IndexOf("\" >", end) + "\" >".Length;
                end = html.IndexOf("<", index);
                string status = html.Substring(index, end - index);

                historyList.Add(new SentHistory() { 
                    Message = message,
                    Recipients = new string[1] { originalRecipient },
                    Sender = originalSender,
                    Sent = DateTime.Parse(dateString, format),
                    Status = status
                });
            }

            return historyList.ToArray();
        }

        public void Login(string id, string password) {
            int domainIndex = id.IndexOf('@');
            if (domainIndex == -1)
                throw new FormatException("ID는 전체 e-mail 주소로 입력하십시오.\r\n예)myid@paran.com , myid@hitel.net");
            string paranID = id.Substring(0, domainIndex);
            string domain = id.Substring(domainIndex + 1);

            TheWebAgent.GoToNext("http://main.paran.com/mainAction.do?method=paranMainLogin");
            StringPost post = new StringPost(TheKoreanEncoding);
            post.AddRawItems("wbFurl=http%3A%2F%2Fmailsms.paran.com&wbSurl=http%3A%2F%2Fmailsms.paran.com");
            post.AddItem("wbUserid", paranID);
            post.AddItem("wbDomain", domain);
            post.AddItem("wbPasswd", password);
            post.AddRawItems("&wbSaveID=1&wbSecure=1&x=0&y=0");
            TheWebAgent.ThePostHandler = post;
            
            string html = TheWebAgent.SendRequestAndReadAllHtml();

            // The result page may carry a URL-encoded wbErrstr value. Anything other than the
            // success text throws AuthenticationException. If the marker is absent, no check is
            // made and login continues.
            TheWebAgent.GoToNext("http://main.paran.com/paran/login_proc.jsp");
            html = TheWebAgent.SendRequestAndReadAllHtml();
            int index = 0, end = 0;
            if ((index = html.IndexOf("wbErrstr=")) != -1) {
                index += "wbErrstr=".Length;
                end = html.IndexOf("&", index);
                string result = HttpUtility.UrlDecode(html.Substring(index, end - index), TheKoreanEncoding);
                if (result != "로그인 성공") {
                    throw new AuthenticationException(result);
                }
            }

            TheWebAgent.GoToNext("http://mailsms.paran.com");
            html = TheWebAgent.SendRequestAndReadAllHtml();
            // The user name comes from a JavaScript string literal on the SMS home page. Without
            // it the login is treated as failed.
            if ((index = html.IndexOf("userName = '")) == -1)
                throw new Exception("웹 서버의 응답이 예상과 다릅니다.");
            index += "userName = '".Length;
            end = html.IndexOf("'", index);
            UserName = html.Substring(index, end - index);
        }

        public AccountStatistics GetStatus() {
            TheWebAgent.GoToNext("http://bill.paran.com/userSmsInfo.jspa");
            string html = TheWebAgent.SendRequestAndReadAllHtml();

            int index, end;
            // The quota is the quoted number after 'smsinfo'. For example, "'smsinfo','50'" gives
            // Max = 50.
            if ((index = html.IndexOf("'smsinfo','")) == -1)
                throw new UnexpectedServerResponseException("http://bill.paran.com/userSmsInfo.jspa");
            index += "'smsinfo','".Length;
            end = html.IndexOf("'", index);

            AccountStatistics stat = new AccountStatistics();
            // A parse failure is rethrown as UnexpectedServerResponseException, carrying the
            // original message and the page address.
            try {
                stat.Max = int.Parse(html.Substring(index, end - index));
            } catch (Exception e) {
                throw new UnexpectedServerResponseException(e.Message, "http://bill.paran.com/userSmsInfo.jspa");
            }
            // The page yields only the maximum, so Used is always reported as 0.
            stat.Used = 0;
            stat.UserName = UserName;
            stat.ServerType = AccountStatisticsType.MaximumCountInMonth;

            return stat;
        }

        public void Send(SMS package) {
            // One request is made per page per recipient, with pages in the outer loop. Two pages
            // to three recipients makes six posts, and page 1 reaches everyone before page 2.
            foreach(string message in package.Pages) {
            foreach(string recipient in package.Recipients) {
            TheWebAgent.GoToNext("http://mailsms.paran.com/send/send.do?cmd=send");
            // The Referer is set after GoToNext, on the request it prepares for this post.
            TheWebAgent.Req.Referer = "http://mailsms.paran.com/send.html";
            StringPost post = new StringPost(TheKoreanEncoding);
            post.AddItem("call", recipient);
            post.AddItem("callNames", "null");
            post.AddItem("phoneNum", package.MyNumber);
            // hiddenAdverText and reserve are sent with no value, and callNames is the literal
            // text "null".
            post.AddItem("hiddenAdverText");
            post.AddItem("msg", message);
            post.AddItem("reserve");
            TheWebAgent.ThePostHandler = post;
            string html = TheWebAgent.SendRequestAndReadAllHtml();

            // This text means the account's phone verification is not done. The throw abandons the
            // remaining sends, while earlier posts have already gone out.
            if (html.Contains("본인 확인을 받지 않았습니다"))
                throw new ApplicationException("파란 서버에서 SMS를 보내기 위해서는 처음에 한 번 파란 웹사이트에서 휴대 전화 인증 과정을 거쳐야 합니다. ");
            }
            }
        }
    }
}
