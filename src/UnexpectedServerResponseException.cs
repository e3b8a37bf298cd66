/*
 * Error for a server reply that doesn't match what is expected. Its Korean message always names
 * the URL, followed by any extra detail.
 */
using System;

namespace SolvaVo.App.FreeSMS {
    class UnexpectedServerResponseException : Exception {
        public UnexpectedServerResponseException(string url)
            : base("웹 서버의 응답이 예상과 다릅니다. (" + url + ")") {
        }

        public UnexpectedServerResponseException(string message, string url)
            : base("웹 서버의 응답이 예상과 다릅니다. (" + url + ") " + message) {
        }
    }
}
