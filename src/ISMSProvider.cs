/*
 * Program drives a provider through this contract: it sets TheProxy, calls Login, then calls one
 * of GetStatus, Send, GetHistories or GetAddressBook. BytesPerPage decides how SMS splits a
 * message.
 */
using System.Net;

namespace SolvaVo.App.FreeSMS {
    interface ISMSProvider {
        string Name { get; }
        int BytesPerPage { get; }
        bool SupportsHistory { get; }
        bool SupportsAddressBook { get; }
        WebProxy TheProxy { get; set; }
        void ShowAboutDialog();
        void ShowSettingsDialog();
        void Login(string id, string password);
        AccountStatistics GetStatus();
        void Send(SMS package);
        SentHistory[] GetHistories();
        Contact[] GetAddressBook();
    }
}
