using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace FastDatabaseCopy
{
    internal partial class AboutBox : Form
    {
        public AboutBox()
        {
            // Must run first, because the labels assigned below are created inside
            // InitializeComponent.
            InitializeComponent();
            //  Initialize the AboutBox to display the product information from the assembly information.
            //  Change assembly information settings for your application through either:
            //  - Project->Properties->Application->Assembly Information
            //  - AssemblyInfo.cs

            Text = String.Format("About {0}", AssemblyProduct);
            labelBuildNumber.Text = BuildNumber;
            linkLatestFeatures.Text = String.Format("The Latest {0} Features", AssemblyTitle);
            labelCopyright.Text = AssemblyCopyright;
        }

        #region Assembly Attribute Accessors

        /// <summary>
        /// Falls back to the assembly file name taken from CodeBase when the title attribute is
        /// absent or empty.
        /// </summary>
        static string AssemblyTitle
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        static string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Returns an empty string when the attribute is missing, so the caption then reads just
        /// "About ".
        /// </summary>
        static string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                return attributes.Length == 0 ? "" : ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        static string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                return attributes.Length == 0 ? "" : ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }
        #endregion

        public static string BuildNumber
        {
            get
            {
                Version Updated = new Version(AssemblyVersion);
                DateTime Released = new DateTime(2000, 1, 1);

                // The version's Build field counts days and Revision counts two-second units after
                // the fixed base date; for example, Build 10 with Revision 43200 adds 10 days plus
                // 86400 seconds, giving a date 11 days past the base.
                TimeSpan ts = new TimeSpan(Updated.Build, 0, 0, Updated.Revision * 2);

                Released = Released.Add(ts);

                // The slashes in this format are replaced by the current culture's date separator.
                return string.Format("Build {0} created on {1:yyyy/MM/dd}", Updated.Build, Released);
            }
        }

        private void btnOK_Click_1(object sender, EventArgs e)
        {
            Close();
        }

        private void linkLatestFeatures_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Process.Start hands the settings string to the shell, which opens it with the
            // default handler.
            Process.Start(Properties.Settings.Default.URLLatestFeatures);
        }

        private void linkCompany_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(Properties.Settings.Default.URLLansaTra);
        }
    }
}
