/*
 * One sent message as a provider's GetHistories reports it; Program prints all five fields on one
 * line.
 */
using System;

namespace SolvaVo.App.FreeSMS {
    class SentHistory {
        public string Message { get; set; }
        public string[] Recipients { get; set; }
        public string Sender { get; set; }
        public DateTime Sent { get; set; }
        public string Status { get; set; }
    }
}
