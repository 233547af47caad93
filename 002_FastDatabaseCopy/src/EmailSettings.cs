/*
 * Holds the SMTP notification settings that are serialized to and from an EMAIL XML element, and
 * sends either a test message or the run's log by e-mail through the Chilkat MailMan. Every
 * serialized property setter reports to SetChanged, which only ever raises the Changed flag, so
 * callers can tell whether the settings were edited. The constructor fills defaults from
 * application settings and then clears Changed, so a fresh instance starts unchanged. Send reads
 * the stored host, port, credentials and recipients, takes the message body from a Logging
 * instance, and reports failures back through that same instance or the event log.
 */
using System.Collections.Generic;

namespace FastDatabaseCopy
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Only the properties marked XmlElement are persisted; Body, Attachments, ClearPassword and
    /// Changed are XmlIgnore and exist only at run time.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [XmlRoot(ElementName = "EMAIL")]
    public class EmailSettings
    {
        /// <summary>
        /// XmlSerializer also calls this parameterless constructor before applying stored elements,
        /// so any value missing from a stored file keeps the default assigned here.
        /// </summary>
        public EmailSettings()
        {
            InitializeClass();
        }

        /// <summary>
        /// Assigning through the properties runs each setter's change check and raises Changed, so
        /// the final Changed = false must stay after every assignment or a new instance would look
        /// edited.
        /// </summary>
        private void InitializeClass()
        {
            Notification = false;
            To = Properties.Settings.Default.DEFAULT_MAIL_TO;
            From = Properties.Settings.Default.DEFAULT_MAIL_FROM;
            ServerName = Properties.Settings.Default.DEFAULT_SMTP_SERVER;
            ServerPort = Properties.Settings.Default.DEFAULT_SMTP_PORT;
            Subject = DefaultMailSubject;
            Body = string.Empty;
            EnableSsl = Properties.Settings.Default.DEFAULT_SMTP_ENABLE_SSL;
            Account = Properties.Settings.Default.DEFAULT_SMTP_ACCOUNT_NAME;
            // The configured default is turned into the encrypted byte form held by Password, not
            // kept as clear text.
            Password = TripleDES.StrToPassword(Properties.Settings.Default.DEFAULT_SMTP_ENCODED_PASSWORD);
            Attachments = new List<string>();
            Changed = false;
        }

        private bool _notification;
        [XmlElement("NOTIFICATION")]
        public bool Notification
        {
            get => _notification;
            set
            {
                // Booleans and ints compare by value, so assigning the current value leaves
                // Changed untouched.
                SetChanged(_notification != value);
                _notification = value;
            }
        }

        private string _serverName;
        [XmlElement("SERVERNAME")]
        public string ServerName
        {
            get => _serverName;
            set
            {
                // Replacing a null value counts as a change even when the new value is also null;
                // otherwise string equality decides. The first assignment made by the constructor
                // therefore always flags a change.
                if (_serverName != null)
                    SetChanged(_serverName != value);
                else
                    SetChanged(true);
                _serverName = value;
            }
        }

        private int _serverPort;
        [XmlElement("SERVERPORT")]
        public int ServerPort
        {
            get => _serverPort;
            set
            {
                SetChanged(_serverPort != value);
                _serverPort = value;
            }
        }

        private bool _enableSsl;
        [XmlElement("ENABLESSL")]
        public bool EnableSsl
        {
            get => _enableSsl;
            set
            {
                SetChanged(_enableSsl != value);
                _enableSsl = value;
            }
        }

        private string _account;
        [XmlElement("ACCOUNT")]
        public string Account
        {
            get => _account;
            set
            {
                if (_account != null)
                    SetChanged(_account != value);
                else
                    SetChanged(true);
                _account = value;
            }
        }

        private byte[] _password;
        [XmlElement("PASSWORD")]
        public byte[] Password
        {
            get => _password;
            set
            {
                // Both sides are decrypted and compared as text, so two different byte arrays
                // holding the same password are not a change; if either side is null the
                // assignment always counts as a change, including null replacing null.
                if (_password != null && value != null)
                    SetChanged(!TripleDES.Decrypt(_password).Equals(TripleDES.Decrypt(value)));
                else
                    SetChanged(true);
                _password = value;
            }
        }

        private string _to;
        [XmlElement("TO")]
        public string To
        {
            get => _to;
            set
            {
                if (_to != null)
                    SetChanged(_to != value);
                else
                    SetChanged(true);
                _to = value;
            }
        }

        private string _from;
        [XmlElement("FROM")]
        public string From
        {
            get => _from;
            set
            {
                if (_from != null)
                    SetChanged(_from != value);
                else
                    SetChanged(true);
                _from = value;
            }
        }

        /// <summary>
        /// Decrypts on every read and returns an empty string when no password is stored; writing
        /// encrypts the text and goes through the Password setter, so Changed follows the decrypted
        /// comparison.
        /// </summary>
        [XmlIgnore]
        public string ClearPassword
        {
            get => Password == null ? string.Empty : TripleDES.Decrypt(Password);
            set => Password = TripleDES.Encrypt(value);
        }

        private string _subject;
        [XmlElement("SUBJECT")]
        public string Subject
        {
            get => _subject;
            set
            {
                if (_subject != null)
                    SetChanged(_subject != value);
                else
                    SetChanged(true);
                _subject = value;
            }
        }

        /// <summary>
        /// Neither persisted nor tracked by Changed.
        /// </summary>
        [XmlIgnore]
        public string Body { get; set; }

        /// <summary>
        /// Paths of files attached only to non-test messages; like Body it is run-time only and
        /// does not affect Changed.
        /// </summary>
        [XmlIgnore]
        public List<string> Attachments { get; set; }

        /// <summary>
        /// Test sends delete this file and build the MailMan debug log path from it.
        /// </summary>
        public static string EmailLogFile => Path.Combine(Settings.ApplicationLogFolder, "EMAIL.log");

        /// <summary>
        /// Maps MailMan SmtpFailReason keywords to readable explanations; lookups ignore case, and
        /// keywords not listed here are still reported, just without an explanation.
        /// </summary>
        private static readonly Dictionary<string, string> SmtpFailReasonDictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase) {
            {"Success", "The method call was successful."},
            {"Failed", "A general failure not covered by any of the other possible keywords."},
            {"NoValidRecipients", "The SMTP server rejected all recipients."},
            {"NoRecipients", "The app failed to provide any recipients (TO, CC, or BCC)."},
            {"SomeBadRecipients", "The AllOrNone property is true, and some recipients were rejected by the SMTP server."},
            {"Aborted", "The application aborted the method."},
            {"NoFrom", "The failed to provide a FROM address."},
            {"FromFailure", "The SMTP replied with an error in response to the 'MAIL FROM' command."},
            {"NoCredentials", "The application did not provide the required credentials, such as username or password."},
            {"AuthFailure", "The login (authentication) failed."},
            {"DataFailure", "The SMTP replied with an error in response to the 'DATA' command."},
            {"NoSmtpHostname", "The application failed to provide an SMTP hostname or IP address."},
            {"StartTlsFailed", "Failed to convert the TCP connection to TLS via STARTTLS."},
            {"ConnectFailed", "Unable to establish a TCP or TLS connection to the SMTP server."},
            {"GreetingError", "The SMTP server immediately responded with an error status in the initial greeting."},
            {"ConnectionLost", "The connection to the SMTP server was lost at some point during the method call."},
            {"Timeout", "A timeout occurred when reading or writing the socket connection."},
            {"RenderFailed", "A failure occurred when rendering the email. (Rendering the email for sending includes tasks such as signing or encrypting.)"},
            {"NotUnlocked", "The UnlockComponent method was not previously called on at least one instance of the mailman object."},
            {"InternalFailure", "An internal failure that should be reported to Chilkat support."},
        };

        /// <summary>
        /// Returns true when the message was sent; bSucceededInsecure is true only when a test
        /// message got through on the unencrypted retry. The emailSubject argument is used rather
        /// than the Subject property, and a null subject becomes empty. Exceptions are caught and
        /// reported like a rejected send, so callers only need the return value.
        /// </summary>
        public bool Send(Logging log, bool bTestEmail, out bool bSucceededInsecure, string emailSubject)
        {
            // The current Nesting is saved so the finally block can restore it however Send exits,
            // while everything logged inside is indented one level deeper.
            var nesting = log.Nesting;
            bSucceededInsecure = false;
            try
            { // 'try' must come after 'int nesting = log.Nesting;'
                log.Nesting++;

                using (Chilkat.MailMan mailman = new Chilkat.MailMan())
                {
                    // A test send starts a fresh verbose debug log; a failed delete is ignored and
                    // the send goes ahead with the old file still present.
                    if (bTestEmail)
                    {
                        if (File.Exists(EmailLogFile))
                            try
                            {
                                File.Delete(EmailLogFile);
                            }
                            catch
                            {
                                // ignored
                            }
                        mailman.DebugLogFilePath = Path.Combine(Path.GetTempPath(), EmailLogFile);
                        mailman.VerboseLogging = true;
                    }
                    // Settings are copied onto the MailMan before the message is built; the
                    // password is decrypted here and handed to the library as clear text.
                    mailman.SmtpHost = ServerName;
                    mailman.SmtpPort = ServerPort;
                    mailman.StartTLS = EnableSsl;
                    mailman.SmtpUsername = Account;
                    mailman.SmtpPassword = ClearPassword;

                    var email = new Chilkat.Email { From = From };
                    // Commas and semicolons both separate recipients and blank entries are
                    // skipped, so a list of two addresses ending in a semicolon and a space yields
                    // two recipients. The trimmed address is passed for both AddTo arguments.
                    foreach (var toAddress in To.Replace(',', ';').Split(';'))
                    {
                        if (toAddress.Trim() != string.Empty)
                            email.AddTo(toAddress.Trim(), toAddress.Trim());
                    }
                    email.Subject = emailSubject ?? string.Empty;
                    // A normal send mails the full current log file, so it has to come after the
                    // run has written its log; a test send uses the resource text filled with the
                    // product name instead.
                    email.Body = bTestEmail ? string.Format(Properties.Resources.TEST_EMAIL_BODY, Application.ProductName) : log.LogFileContents;

                    if (!bTestEmail && Attachments != null)
                    {
                        foreach (var attachment in Attachments)
                        {
                            email.AddFileAttachment(attachment);
                        }
                    }

                    if (mailman.SendEmail(email))
                        return true;

                    // A test email that failed over TLS/SSL is retried without encryption, but only
                    // when no account name and password would be sent in cleartext.
                    if (bTestEmail && (mailman.StartTLS || mailman.SmtpSsl) && string.IsNullOrEmpty(mailman.SmtpUsername))
                    {
                        // AutoFix is cleared first so the library does not adjust the cleared SSL
                        // and StartTLS settings on its own.
                        mailman.AutoFix = false;
                        mailman.StartTLS = false;
                        mailman.SmtpSsl = false;
                        if (mailman.SendEmail(email))
                        {
                            bSucceededInsecure = true;
                            return true;
                        }
                    }
                    // The failure message names the recipients and adds the SmtpFailReason
                    // keyword, plus its explanation when the dictionary knows it.
                    var errorMessage = string.Format(Properties.Resources.ERROR_EMAIL_FAILED, To);
                    if (SmtpFailReasonDictionary.ContainsKey(mailman.SmtpFailReason))
                        errorMessage += " Error=" + mailman.SmtpFailReason + ". " + SmtpFailReasonDictionary[mailman.SmtpFailReason];
                    else
                        errorMessage += " Error=" + mailman.SmtpFailReason + ".";

                    // Test sends only show the error on screen; real sends also go to the event
                    // log when running unattended, and the log file entry is a warning, which sets
                    // the log's Warnings flag and so its exit code.
                    if (bTestEmail)
                        log.Screen(errorMessage);
                    else
                    {
                        if (!Logging.Interactive)
                            Logging.WriteToEventLog(errorMessage, EventLogEntryType.Warning);
                        log.Append(errorMessage, EventLogEntryType.Warning);
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                // Failures raised while sending are routed the same way as a rejected send, except
                // that the log file gets only the exception message.
                var errorMessage = string.Format(Properties.Resources.ERROR_EMAIL_FAILED, To) + " Error=" + ex.Message;
                if (bTestEmail)
                    log.Screen(errorMessage);
                else
                {
                    if (!Logging.Interactive)
                        Logging.WriteToEventLog(errorMessage, EventLogEntryType.Warning);
                    log.Append(ex.Message, EventLogEntryType.Warning);
                }
                return false;
            }
            finally
            {
                log.Nesting = nesting;
            }
        }

        /// <summary>
        /// Joins three configured subject parts with single spaces; it only serves as the default
        /// for the Subject property.
        /// </summary>
        private string DefaultMailSubject => Properties.Settings.Default.MAIL_SUBJECT_TASK + " " + Properties.Settings.Default.MAIL_SUBJECT_DATETIME + " " + Properties.Settings.Default.MAIL_SUBJECT_STATUS;

        /// <summary>
        /// Raised by any tracked setter and cleared only by the constructor or by callers; it is
        /// not persisted.
        /// </summary>
        [XmlIgnore]
        public bool Changed { get; set; }

        /// <summary>
        /// Only ever raises the flag, so assigning a property back to its earlier value does not
        /// clear it.
        /// </summary>
        private void SetChanged(bool bChanged)
        {
            if (!bChanged)
                return;
            Changed = true;
        }
    }
}
