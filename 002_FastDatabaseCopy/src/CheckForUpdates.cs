using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace TaiRox.AccpacAPI
{
    /// <summary>
    /// Compares the build date of this build with the newest release named by the update feed
    /// at FastDatabaseCopy.Properties.Settings.Default.URLUpdateFeed, and offers that release's
    /// download address when it is newer.
    /// </summary>
    /// <remarks>
    /// The feed is an XML document such as
    ///   &lt;release&gt;
    ///     &lt;builddate&gt;2025-06-30&lt;/builddate&gt;
    ///     &lt;download&gt;https://www.example.com/downloads/setup.exe&lt;/download&gt;
    ///   &lt;/release&gt;
    /// read with WebClient, so any address WebClient reads will do, a file:// URI among them.
    /// </remarks>
    public partial class CheckForUpdates : Form
    {
        public enum UpdateStatus
        {
            Current,
            NewerBuild,
            FeedUnreadable
        }

        private const string FEED_DATE_FORMAT = "yyyy-MM-dd";

        private string _downloadAddress;

        public CheckForUpdates(DateTime buildDate)
        {
            InitializeComponent();

            Text = String.Format("{0} Updates", Application.ProductName);
            lblBuildDate.Text = String.Format("This build of {0} was created on {1:yyyy/MM/dd}.", Application.ProductName, buildDate);

            var feedAddress = FastDatabaseCopy.Properties.Settings.Default.URLUpdateFeed;
            DateTime latestBuildDate;
            string error;
            switch (Check(feedAddress, buildDate, out latestBuildDate, out _downloadAddress, out error))
            {
                case UpdateStatus.Current:
                    lblStatus.Text = "This is the latest build.";
                    break;
                case UpdateStatus.NewerBuild:
                    lblStatus.Text = String.Format("A newer build, created on {0:yyyy/MM/dd}, is available.", latestBuildDate);
                    linkDownload.Text = _downloadAddress;
                    linkDownload.Visible = true;
                    break;
                default:
                    lblStatus.Text = String.Format("The update feed {0} could not be read: {1}", feedAddress, error);
                    break;
            }
        }

        /// <summary>
        /// Reads the feed at feedAddress. latestBuildDate and downloadAddress are the feed's
        /// release when it could be read; error says why it could not.
        /// </summary>
        public static UpdateStatus Check(string feedAddress, DateTime buildDate, out DateTime latestBuildDate, out string downloadAddress, out string error)
        {
            latestBuildDate = DateTime.MinValue;
            downloadAddress = null;
            error = null;

            try
            {
                var feed = new XmlDocument();
                using (var wc = new WebClient())
                {
                    using (var ms = new MemoryStream(wc.DownloadData(feedAddress)))
                    {
                        feed.Load(ms);
                    }
                }

                var dateNode = feed.SelectSingleNode("/release/builddate");
                var downloadNode = feed.SelectSingleNode("/release/download");
                if (dateNode == null || downloadNode == null)
                {
                    error = "it names no build date or download address.";
                    return UpdateStatus.FeedUnreadable;
                }

                DateTime date;
                if (!DateTime.TryParseExact(dateNode.InnerText.Trim(), FEED_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    error = String.Format("the build date {0} is not of the form {1}.", dateNode.InnerText.Trim(), FEED_DATE_FORMAT);
                    return UpdateStatus.FeedUnreadable;
                }

                Uri uri;
                if (!Uri.TryCreate(downloadNode.InnerText.Trim(), UriKind.Absolute, out uri))
                {
                    error = String.Format("the download address {0} is not an absolute address.", downloadNode.InnerText.Trim());
                    return UpdateStatus.FeedUnreadable;
                }

                latestBuildDate = date;
                downloadAddress = uri.AbsoluteUri;
                return (date > buildDate.Date) ? UpdateStatus.NewerBuild : UpdateStatus.Current;
            }
            catch (Exception e)
            {
                error = e.Message;
                return UpdateStatus.FeedUnreadable;
            }
        }

        private void linkDownload_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(_downloadAddress);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
