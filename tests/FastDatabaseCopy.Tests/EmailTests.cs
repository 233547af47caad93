/*
 * Tests the copy tool's mail sending against SmtpTestServer, a loopback SMTP server that records
 * every message and refuses STARTTLS. The first test clicks the form's test-mail button with SSL
 * checked. It checks the fallback without TLS, and that the fallback is withheld once an account
 * is given. The second test sends a run's log to a port nothing listens on and reads the warning
 * logged. SmtpTestServer accepts on one thread and serves each connection on its own. Finished
 * messages go into a locked list that tests read as copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace FastDatabaseCopy.Tests
{
    public class EmailTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each test instance; Dispose removes it only if something created
        /// it.
        /// </summary>
        private readonly string _logFolder = Path.Combine(Path.GetTempPath(), "EmailTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_logFolder))
                Directory.Delete(_logFolder, true);
        }

        /// <summary>
        /// A run's log, written to a file in a temporary folder.
        /// </summary>
        private Logging NewLog()
        {
            // The two lines go to a log in the per-test folder, which the second test attaches to
            // its mail.
            var log = new Logging { LogFilePath = _logFolder };
            log.Append("Copying database Northwind.");
            log.Append("Copied 42 rows of table Orders.");
            return log;
        }

        private static EmailSettings NewEmailSettings(int port)
        {
            // No account or password, and two recipients separated by '; '.
            return new EmailSettings
            {
                ServerName = "127.0.0.1",
                ServerPort = port,
                Account = string.Empty,
                ClearPassword = string.Empty,
                From = "copy@example.test",
                To = "ops@example.test; dba@example.test"
            };
        }

        [Fact]
        public void SendTestEmailRetriesWithoutTlsWhenTheServerRefusesIt()
        {
            using (var server = new SmtpTestServer())
            using (var form = new Form1())
            using (var dialogs = new Dialogs(System.Windows.Forms.DialogResult.OK))
            {
                form.txtSmtpServer.Text = "127.0.0.1";
                form.txtSmtpPort.Text = server.Port.ToString();
                // The server answers STARTTLS with 454, so success here depends on the retry
                // without TLS. The test expects one refusal, one stored message, and a dialog
                // saying it succeeded with the SSL box unchecked.
                form.chkEnableSSL.Checked = true;
                form.txtMailFrom.Text = "copy@example.test";
                form.txtMailTo.Text = "ops@example.test";

                Private.Call(form, "btnMailTest_Click", null, EventArgs.Empty);

                Assert.Equal(1, server.StartTlsRefusals);
                Assert.Contains("This is a test email from", Assert.Single(server.Messages).Data);
                Assert.Contains("succeeded with '" + form.chkEnableSSL.Text + "' unchecked", Assert.Single(dialogs.Texts));

                // With an account name, no retry sends the login without encryption.
                Private.Get<System.Windows.Forms.TextBox>(form, "txtSMTPAccountName").Text = "copier";
                // This time the refusal count rises to 2, but no second message arrives and the
                // second dialog reports failure.
                Private.Get<System.Windows.Forms.TextBox>(form, "txtSMTPPassword").Text = "s3cret";
                Private.Call(form, "btnMailTest_Click", null, EventArgs.Empty);

                Assert.Equal(2, server.StartTlsRefusals);
                Assert.Single(server.Messages);
                Assert.StartsWith(form.btnMailTest.Text + " failed.", dialogs.Texts[1]);
            }
        }

        [Fact]
        public void RefusedConnectionFailsWithConnectFailedWarning()
        {
            var log = NewLog();
            // FreePort has just released this port, so the loopback connection is refused at once.
            var email = NewEmailSettings(SmtpTestServer.FreePort());
            email.Attachments.Add(log.LogFileName);

            // The failure must come back as false and be recorded in the log, not thrown.
            Assert.False(email.Send(log, false, out var succeededInsecure, "Nightly copy: Success"));

            Assert.False(succeededInsecure);
            Assert.True(log.Warnings);
            Assert.Contains("Error=ConnectFailed.", log.LogFileContents);
        }
    }

    /// <summary>
    /// A small SMTP server on 127.0.0.1 that accepts every message and records it. It offers no
    /// STARTTLS: the command is refused.
    /// </summary>
    internal sealed class SmtpTestServer : IDisposable
    {
        internal sealed class Message
        {
            public string From;
            public List<string> Recipients = new List<string>();
            public string Data;

            /// <summary>
            /// The text of the base64 attachment with the given file name.
            /// </summary>
            public string Attachment(string fileName)
            {
                // Finds filename= (quotes optional), skips header lines up to the blank line, then
                // captures consecutive base64 lines. For 'filename="a.log"',
                // 'Content-Transfer-Encoding: base64', '', 'QUJD', the body is 'QUJD' and the
                // result is ABC.
                var match = Regex.Match(Data, "filename=\"?" + Regex.Escape(fileName) + "\"?\r\n(?:[^\r\n]+\r\n)*\r\n(?<body>(?:[A-Za-z0-9+/=]+\r\n)+)");
                Assert.True(match.Success, "No attachment " + fileName);
                // Line breaks are removed before decoding, and the bytes are read as UTF-8 to
                // match the log file's text.
                return Encoding.UTF8.GetString(Convert.FromBase64String(match.Groups["body"].Value.Replace("\r\n", "")));
            }
        }

        /// <summary>
        /// Port 0 lets the system pick a free loopback port; Port reads the chosen one after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Filled by serving threads and read by test threads, always under a lock on the list
        /// itself.
        /// </summary>
        private readonly List<Message> _messages = new List<Message>();
        /// <summary>
        /// Raised with Interlocked from serving threads and read without a lock through
        /// StartTlsRefusals.
        /// </summary>
        private int _startTlsRefusals;

        public SmtpTestServer()
        {
            _listener.Start();
            // A background thread, so a listener still waiting doesn't keep the test process
            // alive.
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public List<Message> Messages
        {
            get
            {
                lock (_messages)
                {
                    // Returns a copy, so callers can enumerate while serving threads keep adding.
                    return _messages.ToList();
                }
            }
        }

        public int StartTlsRefusals => _startTlsRefusals;

        /// <summary>
        /// A port on 127.0.0.1 that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            // Binds port 0, reads the port the system assigned, then stops, leaving that port
            // without a listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Stopping makes the blocked AcceptTcpClient throw, which ends Accept; connections
            // already being served go on until their client leaves.
            _listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    // Each connection has its own thread, so a client that stays connected doesn't
                    // hold up the next one.
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                try
                {
                    var message = new Message();
                    writer.WriteLine("220 localhost test SMTP server");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Commands are matched uppercased, while Address reads the original line
                        // so addresses keep their case.
                        var command = line.ToUpperInvariant();
                        // The EHLO reply is a single 250 line naming no extensions, so neither
                        // STARTTLS nor AUTH is offered; a client that sends STARTTLS anyway is
                        // refused below.
                        if (command.StartsWith("EHLO") || command.StartsWith("HELO"))
                            writer.WriteLine("250 localhost");
                        else if (command.StartsWith("STARTTLS"))
                        {
                            // Counted before the refusal, so tests can tell how often a client
                            // asked for TLS.
                            Interlocked.Increment(ref _startTlsRefusals);
                            writer.WriteLine("454 TLS not available");
                        }
                        else if (command.StartsWith("MAIL FROM:"))
                        {
                            message.From = Address(line);
                            writer.WriteLine("250 OK");
                        }
                        else if (command.StartsWith("RCPT TO:"))
                        {
                            message.Recipients.Add(Address(line));
                            writer.WriteLine("250 OK");
                        }
                        else if (command == "DATA")
                        {
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            // Reads up to the lone '.' line and undoes dot-stuffing, so a received
                            // '..sig' is stored as '.sig'; each stored line gets its CRLF back.
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            }
                            message.Data = data.ToString();
                            lock (_messages)
                            {
                                _messages.Add(message);
                            }
                            // A fresh Message, so a second transaction on the same connection
                            // doesn't overwrite the one just stored.
                            message = new Message();
                            writer.WriteLine("250 OK queued");
                        }
                        else if (command == "QUIT")
                        {
                            writer.WriteLine("221 Bye");
                            // QUIT ends the session, and the using blocks close the connection.
                            return;
                        }
                        else
                            writer.WriteLine("250 OK");
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        private static string Address(string line)
        {
            var start = line.IndexOf('<');
            var end = line.IndexOf('>');
            return start >= 0 && end > start ? line.Substring(start + 1, end - start - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }
}
