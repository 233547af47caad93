using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace FastDatabaseCopy
{
    /// <summary>
    /// Per-machine data folder under the common application data directory, created on construction
    /// with modify rights for authenticated users.
    /// </summary>
    public class CommonApplicationData
    {
        private static readonly String _directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private readonly String _applicationFolder;
        private readonly String _companyFolder;

        public CommonApplicationData(String companyFolder, String applicationFolder)
        {
            // Separators and dots are stripped so each name stays one path level inside the common
            // directory; "A/B" becomes "AB" and "1.0" becomes "10". A null name throws here.
            _companyFolder = companyFolder.Replace("\\", "").Replace("/", "").Replace(".", "");
            _applicationFolder = applicationFolder.Replace("\\", "").Replace("/", "").Replace(".", "");

            CreateFolders();
        }

        public String ApplicationFolderPath
        {
            get
            {
                return Path.Combine(CompanyFolderPath, _applicationFolder);
            }
        }

        public String CompanyFolderPath
        {
            get
            {
                return Path.Combine(_directory, _companyFolder);
            }
        }

        /// <summary>
        /// Rights are added only when a folder is created; an existing folder keeps its
        /// permissions. The company folder must be handled first: creating the application folder
        /// would create its parent too, and the company branch would then be skipped.
        /// </summary>
        private void CreateFolders()
        {
            // authenticated users
            var securityIdentifier = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            // Create company folder if it doesn't exist, with modify rights given to authenticated users

            if (!Directory.Exists(CompanyFolderPath))
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(CompanyFolderPath);

                // Get a DirectorySecurity object that represents the current security settings.
                DirectorySecurity dSecurity = directoryInfo.GetAccessControl();

                // Add the FileSystemAccessRule to the security settings.
                var fileSystemAccessRule = new FileSystemAccessRule(securityIdentifier, FileSystemRights.Modify, AccessControlType.Allow);
                bool modified;
                // No inheritance flags, so this rule covers the company folder itself only.
                dSecurity.ModifyAccessRule(AccessControlModification.Add, fileSystemAccessRule, out modified);

                // Set the new access settings.
                directoryInfo.SetAccessControl(dSecurity);
            }

            // Create application data folder if it doesn't exist, with modify rights inherited by its contents for authenticated users
            if (!Directory.Exists(ApplicationFolderPath))
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(ApplicationFolderPath);

                // Get a DirectorySecurity object that represents the current security settings.
                DirectorySecurity dSecurity = directoryInfo.GetAccessControl();

                // Add the FileSystemAccessRule to the security settings.
                var fileSystemAccessRule = new FileSystemAccessRule(securityIdentifier, FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                bool modified;
                // InheritOnly: the rule applies to files and subfolders created inside, not to the
                // application folder itself.
                dSecurity.ModifyAccessRule(AccessControlModification.Add, fileSystemAccessRule, out modified);

                // Set the new access settings.
                directoryInfo.SetAccessControl(dSecurity);
            }
        }

        public override String ToString()
        {
            return ApplicationFolderPath;
        }
    }
}
