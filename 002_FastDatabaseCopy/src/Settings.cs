/*
 * Root object of a copy job's XML settings, grouping the source and target servers, the database
 * list, email options, delays, transaction size and logging choices. Each setter raises the
 * private change flag when its value really differs; the Changed property then folds in the flags
 * of the email object and both server objects, and assigning false clears all of them. Edits to
 * individual Database entries, or to the list in place by Add or Remove, do not reach this flag;
 * only assigning a new list is compared. ApplicationLogFolder is static and independent of any
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace FastDatabaseCopy
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [XmlRoot(ElementName="SETTINGS")]
    public class Settings 
    {
        public Settings()
        {
            SourceServer = new ServerSettings();
            TargetServer = new ServerSettings();
            JobName = Properties.Settings.Default.DEFAULT_TASK_NAME;
            // The default log folder is the user's documents folder plus the product name with
            // slashes removed, so the name stays one path segment.
            LogFileFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Application.ProductName.Replace("/", "").Replace("\\", ""));
            Databases = new List<Database>();
            Email = new EmailSettings();
            Delay = Properties.Settings.Default.DEFAULT_DELAY;
            MaximumDelay = Properties.Settings.Default.DEFAULT_MAXIMUM_DELAY;
            TransactionSize = 0;
            Loglevel = Logging.LogLevel.Summary;
            TargetServerSameAsSource = true;
            // Must come last: every assignment above goes through a setter that marks a change,
            // and setting false here also clears the flags of the server and email objects, which
            // the new servers raise in their own constructors.
            Changed = false;
        }

        private string _jobName;
        [XmlElement("JOBNAME")]
        public string JobName
        {
            get
            {
                return _jobName;
            }
            set
            {
                if (_jobName != null)
                {
                    SetChanged(_jobName != value);
                }
                else
                {
                    SetChanged(true);
                }
                _jobName = value;
            }
        }

        private string _logFileFolder;
        [XmlElement("LOGFILEFOLDER")]
        public string LogFileFolder
        {
            get
            {
                return _logFileFolder;
            }
            set
            {
                if (_logFileFolder != null)
                {
                    SetChanged(!_logFileFolder.Equals(value));
                }
                else
                {
                    SetChanged(true);
                }
                _logFileFolder = value; 
            }
        }

        private Logging.LogLevel _loglevel;
        [XmlElement("LOGLEVEL")]
        public Logging.LogLevel Loglevel 
        {
            get
            {
            	return _loglevel;
            }
            set
            {
                SetChanged(!(_loglevel == value));
                _loglevel = value;
            }
        }

        private ServerSettings _sourceServer;
        [XmlElement("SOURCESERVER")]
        public ServerSettings SourceServer
        {
            get
            {
                return _sourceServer;
            }
            set
            {
                if (_sourceServer != null)
                {
                    // ServerSettings as shown defines no equality of its own, so this compares
                    // references: assigning a different object with identical values still counts
                    // as a change.
                    SetChanged(!(_sourceServer == value));
                }
                else
                {
                    SetChanged(true);
                }
                _sourceServer = value;
            }
        }

        private ServerSettings _targetServer;
        [XmlElement("TARGETSERVER")]
        public ServerSettings TargetServer
        {
            get
            {
                return _targetServer;
            }
            set
            {
                if (_targetServer != null)
                {
                    SetChanged(!(_targetServer == value));
                }
                else
                {
                    SetChanged(true);
                }
                _targetServer = value;
            }
        }

        private List<Database> _databases;
        /// <summary>
        /// With XmlElement on the list, each entry is written as its own DATABASES element directly
        /// under SETTINGS rather than inside a wrapper element.
        /// </summary>
        [XmlElement("DATABASES")]
        public List<Database> Databases 
        {
            get
            {
                return _databases;
            }
            set
            {
                // Exactly one side being null is a change; both null leaves the flag as it was.
                if ((_databases == null) ^ (value == null))
                {
                    SetChanged(true);
                }
                else if (_databases != null && value != null)
                {
                    // Uses Database as the comparer, so entries match on source name and Enabled
                    // only. Except works on sets: old [A, B] and new [A disabled, B] differ, while
                    // [A, A, B] and [A, B, B] have equal counts and empty differences both ways,
                    // so no change is recorded.
                    SetChanged(value.Count != _databases.Count || value.Except(_databases, new Database()).Any() ||
                               _databases.Except(value, new Database()).Any());
                }
                _databases = value;
            }
        }

        private EmailSettings _email;
        /// <summary>
        /// The email settings for the general settings.
        /// </summary>
        [XmlElement("EMAIL")]
        public EmailSettings Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (_email != null)
                {
                    SetChanged(!(_email == value));
                }
                else
                {
                    SetChanged(true);
                }
                _email = value;
            }
        }

        private int _delay;
        [XmlElement("DELAY")]
        public int Delay 
        {
            get
            {
                return _delay;
            }
            set
            {
                SetChanged(!(_delay == value));
                _delay = value;
            }
        }

        private int _maximumDelay;
        [XmlElement("MAXIMUMDELAY")]
        public int MaximumDelay
        {
            get
            {
                return _maximumDelay;
            }
            set
            {
                SetChanged(!(_maximumDelay == value));
                _maximumDelay = value;
            }
        }

        private int _transactionSize;
        /// <summary>
        /// The transaction size; negative values are stored as 0.
        /// </summary>
        [XmlElement("TRANSACTIONSIZE")]
        public int TransactionSize
        {
            get
            {
                return _transactionSize;
            }
            set
            {
                if (value < 0)
                {
                    // A negative value stored as 0 counts as a change only if the field was not
                    // already 0; for example, -5 over 0 leaves Changed alone.
                    SetChanged(_transactionSize != 0);
                    _transactionSize = 0;
                }
                else
                {
                    SetChanged(!(_transactionSize == value));
                    _transactionSize = value;
                }
            }
        }

        public static string ApplicationLogFolder 
        {
            get
            {
                try
                {
                    // Each read constructs CommonApplicationData, which creates the company and
                    // application folders under the shared application-data folder if needed,
                    // before the Logs subfolder is made.
                    var commonApplicationData = new CommonApplicationData(Application.CompanyName, Application.ProductName);
                    var logFolder = Path.Combine(commonApplicationData.ApplicationFolderPath, "Logs");

                    if (!Directory.Exists(logFolder))
                    {
                        Directory.CreateDirectory(logFolder);
                    }
                    
                    return logFolder;
                }
                catch (Exception)
                {
                    // Any failure, such as denied access, yields an empty string, so callers must
                    // treat empty as meaning no folder.
                    return string.Empty;
                }
            }
        }

        private bool _targetServerSameAsSource;
        /// <summary>
        /// The copy goes to the same server that it is copying from.
        /// </summary>
        [XmlElement("TARGETSERVERSAMEASSOURCE")]
        public bool TargetServerSameAsSource 
        {
            get
            {
                return _targetServerSameAsSource;
            }
            set
            {
                SetChanged(!(_targetServerSameAsSource == value));
                _targetServerSameAsSource = value;
            }
        }

        private bool _changed;
        [XmlIgnore]
        public bool Changed
        {
            get
            {
                // The local flag short-circuits; otherwise the result is true if the email object
                // or either server object reports a change, each skipped when null.
                if (_changed)
                {
                    return true;
                }

                //  Email settings has significance to FDBC
                if (Email != null)
                {
                    if (Email.Changed)
                    {
                        return true;
                    }
                }

                if ((SourceServer != null && SourceServer.Changed) || (TargetServer != null && TargetServer.Changed))
                {
                    return true;
                }

                return false;
            }
            set
            {
                // Only false propagates: it clears the child objects' flags so the whole tree
                // reads as unchanged afterwards; true sets just the local flag and leaves the
                // children as they are.
                if (!value)
                {
                    if (Email != null)
                    {
                        Email.Changed = false;
                    }
                    if (SourceServer != null)
                    {
                        SourceServer.Changed = false;
                    }
                    if (TargetServer != null)
                    {
                        TargetServer.Changed = false;
                    }
                }
                _changed = value;
            }
        }

        private void SetChanged(bool bChanged)
        {
            // Never lowers the flag, and it goes through the Changed setter with true, so it does
            // not touch the child objects.
            if (!bChanged)
            {
                return;
            }

            Changed = true;
        }
    }
}
