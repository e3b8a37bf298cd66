/*
 * Command-line entry point. It parses an optional proxy, the credentials and a job, logs in, runs
 * the job and prints the result. It returns 0 on success, 1 when anything throws and 2 on bad
 * usage.
 */
using System;
using System.Net;
using System.Text;

namespace SolvaVo.App.FreeSMS {
    class Program {
        static int Main(string[] args) {
            // Registers the code-page encodings so that EUC-KR, which SMS uses to measure pages,
            // can be obtained on .NET Core.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            ISMSProvider provider = new Paran();
            int first = 0;
            // When "-proxy URL" comes first, every later argument shifts by two, and first records
            // that shift.
            if (args.Length > 1 && args[0] == "-proxy") {
                provider.TheProxy = new WebProxy(args[1]);
                first = 2;
            }
            string job = args.Length > first + 2 ? args[first + 2] : "";
            // send needs three more arguments than the other jobs. For example, "-proxy P id pw
            // send 010 011 hi" has first 2, puts the job at index 4 and needs 8 arguments.
            if (args.Length < first + (job == "send" ? 6 : 3) || Array.IndexOf(new string[] { "status", "history", "contacts", "send" }, job) < 0) {
                Console.Error.WriteLine("사용법: [-proxy URL] ID PASSWORD status | history | contacts | send MYNUMBER RECIPIENT MESSAGE");
                return 2;
            }
            try {
                provider.Login(args[first], args[first + 1]);
                if (job == "status") {
                    AccountStatistics stat = provider.GetStatus();
                    Console.WriteLine("{0} {1} {2}", provider.Name, stat.UserName, stat.Max);
                } else if (job == "send") {
                    provider.Send(new SMS(args[first + 3], new string[] { args[first + 4] }, args[first + 5], provider.BytesPerPage));
                    Console.WriteLine("보냈습니다.");
                } else if (job == "history") {
                    foreach (SentHistory history in provider.GetHistories())
                        Console.WriteLine("{0:yyyy-MM-dd HH:mm} {1} {2} {3} {4}", history.Sent, history.Sender, string.Join(",", history.Recipients), history.Status, history.Message);
                } else {
                    foreach (Contact contact in provider.GetAddressBook())
                        Console.WriteLine("{0} {1} {2}", contact.Name, contact.Phone, contact.Email);
                }
            } catch (Exception e) {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
    }
}
