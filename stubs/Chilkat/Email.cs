// Stand-in for the Chilkat .NET component's Email class, for this project's runs and tests.
using System.Collections.Generic;

namespace Chilkat
{
    public class Email
    {
        public string From { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        internal List<KeyValuePair<string, string>> To { get; } = new List<KeyValuePair<string, string>>();
        internal List<string> Attachments { get; } = new List<string>();

        public void AddTo(string friendlyName, string emailAddress)
        {
            To.Add(new KeyValuePair<string, string>(friendlyName, emailAddress));
        }

        public void AddFileAttachment(string path)
        {
            Attachments.Add(path);
        }
    }
}
