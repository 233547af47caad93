/*
 * Holds the name, login and password of one server as an XML element, with the password serialised
 * only in encrypted byte form; ClearPassword converts to and from text through TripleDES. Setters
 * raise Changed on a real difference. Because the constructor's defaults are first assignments
 * from null, a new instance starts with Changed set, and Settings clears it through its own
 * Changed setter.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

namespace FastDatabaseCopy
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [XmlRoot(ElementName="SERVER")]
    public class ServerSettings 
    {
        public ServerSettings()
        {
            Name = string.Empty;
            LoginId = Properties.Settings.Default.DEFAULT_LOGIN_ID;
            ClearPassword = Properties.Settings.Default.DEFAULT_PASSWORD;
        }

        private string _name;
        [XmlElement("NAME")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != null)
                {
                    SetChanged(_name != value);
                }
                else
                {
                    SetChanged(true);
                }
                _name = value;
            }
        }

        private string _loginId;
        [XmlElement("LOGINID")]
        public string LoginId
        {
            get
            {
                return _loginId;
            }
            set
            {
                if (_loginId != null)
                {
                    SetChanged(_loginId != value);
                }
                else
                {
                    SetChanged(true);
                }
                _loginId = value;
            }
        }

        private byte[] _password;
        [XmlElement("PASSWORD")]
        public byte[] Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != null && value != null)
                {
                    // Compares decrypted text rather than array references, so two different
                    // arrays holding the same password are no change; Decrypt returns empty text
                    // on failure, so two unreadable arrays also count as equal.
                    SetChanged(!(TripleDES.Decrypt(_password).Equals(TripleDES.Decrypt(value))));
                }
                else
                {
                    // Either side being null counts as a change, including clearing the password
                    // to null.
                    SetChanged(true);
                }
                _password = value;
            }
        }

        [XmlIgnore]
        public string ClearPassword
        {
            get
            {
                // A missing stored password reads back as empty text rather than null.
                if (Password == null)
                {
                    return string.Empty;
                }

                return TripleDES.Decrypt(Password); 
            }
            set
            {
                Password = TripleDES.Encrypt(value);
            }
        }

        [XmlIgnore]
        public bool Changed { get; set; }

        private void SetChanged(bool bChanged)
        {
            if (!bChanged)
            {
                return;
            }

            Changed = true;
        }
    }
}
