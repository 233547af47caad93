using System.Reflection;
using System.Xml.Serialization;

namespace FastDatabaseCopy
{
    /// <summary>
    /// The license file as XmlSerializer reads and writes it. The product codes are not stored;
    /// they are added again on every read.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [XmlRoot(ElementName="LICENSE")]
    public class LicenseFile
    {
        [XmlElement("LICENSEE")]
        public string Licensee { get; set; }

        [XmlElement("CLIENTID")]
        public string ClientID { get; set; }

        [XmlElement("LICENSEKEY")]
        public string LicenseKey { get; set; }
    }
}
