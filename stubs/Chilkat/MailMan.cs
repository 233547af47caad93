// Stand-in for the Chilkat .NET component's MailMan class, for this project's runs and tests.
// The SMTP work is handed to System.Net.Mail.SmtpClient.
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;

namespace Chilkat
{
    public class MailMan : IDisposable
    {
        public string SmtpHost { get; set; }
        public int SmtpPort { get; set; } = 25;
        public bool StartTLS { get; set; }
        public bool SmtpSsl { get; set; }
        public string SmtpUsername { get; set; }
        public string SmtpPassword { get; set; }
        // Kept for the callers; the stand-in never changes the port or TLS settings by itself.
        public bool AutoFix { get; set; } = true;
        // Kept for the callers; the debug log is the same either way.
        public bool VerboseLogging { get; set; }
        public string DebugLogFilePath { get; set; }
        public string SmtpFailReason { get; private set; } = string.Empty;

        public bool SendEmail(Email email)
        {
            var log = new StringBuilder();
            log.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " SendEmail");
            // SmtpClient knows only STARTTLS, so an SMTP over SSL request is served the same way.
            var tls = StartTLS || SmtpSsl;
            log.AppendLine("SMTP server: " + SmtpHost + ":" + SmtpPort + (tls ? ", STARTTLS" : ", no TLS"));
            log.AppendLine("User name: " + (string.IsNullOrEmpty(SmtpUsername) ? "(none, no login)" : SmtpUsername));
            log.AppendLine("From: " + email.From);
            foreach (var to in email.To)
            {
                log.AppendLine("To: " + to.Key + " <" + to.Value + ">");
            }
            log.AppendLine("Subject: " + email.Subject);
            foreach (var attachment in email.Attachments)
            {
                log.AppendLine("Attachment: " + attachment);
            }

            if (string.IsNullOrEmpty(SmtpHost))
                SmtpFailReason = "NoSmtpHostname";
            else if (string.IsNullOrEmpty(email.From))
                SmtpFailReason = "NoFrom";
            else if (email.To.Count == 0)
                SmtpFailReason = "NoRecipients";
            else
            {
                try
                {
                    Send(email, tls);
                    SmtpFailReason = "Success";
                }
                catch (Exception ex)
                {
                    SmtpFailReason = FailReason(ex, tls);
                    for (var e = ex; e != null; e = e.InnerException)
                    {
                        var status = e is SmtpException smtpError ? " (SMTP status " + (int)smtpError.StatusCode + ")" : string.Empty;
                        log.AppendLine("Error: " + e.GetType().Name + ": " + e.Message + status);
                    }
                    if (ex is SmtpFailedRecipientsException recipientsError)
                    {
                        foreach (var e in recipientsError.InnerExceptions)
                        {
                            log.AppendLine("Rejected recipient " + e.FailedRecipient + ": " + e.Message + " (SMTP status " + (int)e.StatusCode + ")");
                        }
                    }
                }
            }
            log.AppendLine("Result: " + SmtpFailReason);

            if (!string.IsNullOrEmpty(DebugLogFilePath))
                File.AppendAllText(DebugLogFilePath, log.ToString() + Environment.NewLine);
            return SmtpFailReason == "Success";
        }

        private void Send(Email email, bool tls)
        {
            // A new SmtpClient is made and disposed for every email, so each send opens its own
            // connection, whereas Chilkat's MailMan keeps the SMTP connection open for later sends
            // until CloseSmtpConnection is called.
            using (var message = new MailMessage())
            using (var client = new SmtpClient(SmtpHost, SmtpPort))
            {
                try
                {
                    message.From = new MailAddress(email.From);
                    foreach (var to in email.To)
                    {
                        message.To.Add(new MailAddress(to.Value, to.Key));
                    }
                    message.Subject = email.Subject ?? string.Empty;
                    message.Body = email.Body ?? string.Empty;
                    foreach (var attachment in email.Attachments)
                    {
                        message.Attachments.Add(new Attachment(attachment));
                    }

                    client.EnableSsl = tls;
                    if (!string.IsNullOrEmpty(SmtpUsername))
                        client.Credentials = new NetworkCredential(SmtpUsername, SmtpPassword ?? string.Empty);
                    client.Send(message);
                }
                finally
                {
                    // Mono's MailMessage.Dispose leaves the attachments' files open.
                    foreach (var attachment in message.Attachments)
                    {
                        attachment.Dispose();
                    }
                }
            }
        }

        private static string FailReason(Exception ex, bool tls)
        {
            if (ex is SmtpFailedRecipientException)
                return "NoValidRecipients";
            for (var e = ex.InnerException; e != null; e = e.InnerException)
            {
                if (e is SocketException)
                    return "ConnectFailed";
                if (e is AuthenticationException)
                    return "StartTlsFailed";
            }
            if (ex is SmtpException smtpError)
            {
                var status = (int)smtpError.StatusCode;
                if (status == 535 || status == 534)
                    return "AuthFailure";
                // Mono reports a refused STARTTLS, or a connection closed during the TLS
                // handshake, as a general failure with no SMTP status.
                if (tls && smtpError.StatusCode == SmtpStatusCode.GeneralFailure && (ex.InnerException == null || ex.InnerException is IOException))
                    return "StartTlsFailed";
            }
            return "Failed";
        }

        public void Dispose()
        {
        }
    }
}
