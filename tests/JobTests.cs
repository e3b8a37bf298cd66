/*
 * End-to-end tests: each one runs the built FreeSMS.dll through dotnet with -proxy aimed at a
 * fresh ParanServer, then checks the exit code and the printed text.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class JobTests {
    string Proxy;

    public JobTests() {
        // Binding to port 0 lets the system choose a free port, which is then released for the
        // server to take.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // xUnit creates a new instance for each test, so each test gets its own server with empty
        // sessions and sent lists.
        new Stubs.ParanServer(port);
        Proxy = "http://127.0.0.1:" + port;
    }

    string Run(int exitCode, params string[] args) {
        // Arguments are joined with spaces, so none of them may contain a space.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "FreeSMS.dll -proxy " + Proxy + " " + string.Join(" ", args)) {
            RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = AppContext.BaseDirectory
        };
        using (Process process = Process.Start(start)) {
            // Stdout is read to the end before stderr, and both go into one string.
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(exitCode, process.ExitCode);
            return output;
        }
    }

    [Fact]
    public void LoginRefusesAnIdWithoutDomainAndAWrongPassword() {
        Assert.Contains("전체 e-mail 주소", Run(1, "sms", "secret1", "status"));
        Assert.Contains("맞지 않습니다", Run(1, "sms@paran.com", "wrong", "status"));
    }

    [Fact]
    public void StatusShowsProviderUserAndMonthlyCount() {
        Assert.Equal("파란 김파란 100\n", Run(0, "sms@paran.com", "secret1", "status"));
    }

    [Fact]
    public void SendCutsALongMessageIntoPagesSeenInHistory() {
        // Expects three pages, each shown as its own history line, followed by a trailing empty
        // line.
        string letters = new string('가', 40);
        Run(0, "sms@paran.com", "secret1", "send", "0101112222", "0103334444", letters + "a" + letters);
        string[] lines = Run(0, "sms@paran.com", "secret1", "history").Split('\n');
        Assert.EndsWith(" 0101112222 0103334444 전송 " + letters, lines[0]);
        Assert.EndsWith(" 전송 a" + letters.Substring(1), lines[1]);
        Assert.EndsWith(" 전송 가", lines[2]);
        Assert.Equal("", lines[3]);
        Assert.Contains("휴대 전화 인증", Run(1, "new@hitel.net", "secret2", "send", "1", "2", "hi"));
    }

    [Fact]
    public void ContactsLeaveOutThoseWithoutAPhone() {
        // The stub returns the contact without a phone with a blank phone column, and that contact
        // must not be printed.
        Assert.Equal("홍길동 010-1234-5678 hong@paran.com\n", Run(0, "sms@paran.com", "secret1", "contacts"));
    }
}
