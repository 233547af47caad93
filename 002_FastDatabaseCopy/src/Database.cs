/*
 * Holds one database entry of a copy job, mapped to XML elements by the attributes on each
 * property. Every setter compares the incoming value with the stored one and raises the Changed
 * flag only on a real difference; nothing here lowers it again except direct assignment. Instances
 * also serve as the equality comparer that Settings uses to detect edits to its database list,
 * matching on source name and enabled state only.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace FastDatabaseCopy
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [XmlRoot(ElementName="SOURCE")]
    public class Database : IEqualityComparer<Database>
    {
        public Database()
        {
            SourceDatabaseName = string.Empty;
            TargetDatabaseName = string.Empty;
            CompanyName = string.Empty;
            DatabaseID = string.Empty;
            Enabled = true;
            RequireExclusiveAccess = false;
            // The setters above mark every first assignment from null or a default as a change, so
            // the flag must be cleared last for a new entry to start unchanged.
            Changed = false;
        }

        private string _sourceDatabaseName;
        [XmlElement("SOURCEDATABASENAME")]
        public string SourceDatabaseName
        {
            get
            {
                return _sourceDatabaseName;
            }
            set 
            {
                // A null backing field means this is the first assignment, which always counts as
                // a change.
                if (_sourceDatabaseName != null)
                {
                    SetChanged(_sourceDatabaseName != value);
                }
                else
                {
                    SetChanged(true);
                }
                _sourceDatabaseName = value; 
            }
        }

        private string _targetDatabaseName;
        [XmlElement("TARGETDATABASENAME")]
        public string TargetDatabaseName
        {
            get
            {
                return _targetDatabaseName;
            }
            set
            {
                if (_targetDatabaseName != null)
                {
                    SetChanged(_targetDatabaseName != value);
                }
                else
                {
                    SetChanged(true);
                }
                _targetDatabaseName = value;
            }
        }

        private string _companyName;
        [XmlElement("COMPANYNAME")]
        public string CompanyName
        {
            get
            {
                return _companyName;
            }
            set 
            {
                // Stores the trimmed text and compares it trimmed, so setting "  Sales " when
                // "Sales" is stored is no change; null and empty are both stored as empty.
                if (!string.IsNullOrEmpty(value))
                {
                    SetChanged(_companyName != value.Trim());
                    _companyName = value.Trim(); 
                }
                else
                {
                    SetChanged(_companyName != string.Empty);
                    _companyName = string.Empty;
                }
            }
        }

        private string _databaseID;
        [XmlElement("DATABASEID")]
        public string DatabaseID
        {
            get 
            { 
                return _databaseID; 
            }
            set 
            {
                if (_databaseID != null)
                {
                    // Compares against the normalised form, so setting " db1 " when "DB1" is
                    // stored leaves Changed alone; null becomes an empty string.
                    SetChanged(_databaseID != (value != null ? value.Trim().ToUpper() : string.Empty));
                }
                else
                {
                    SetChanged(true);
                }
                _databaseID = value != null ? value.Trim().ToUpper() : string.Empty; 
            }
        }

        private bool _enabled;
        [XmlElement("ENABLED")]
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set 
            {
                // The backing field starts false, so the constructor's assignment of true counts
                // as a change until the final reset.
                SetChanged(!(_enabled == value));
                _enabled = value; 
            }
        }

        private bool _requireExclusiveAccess;
        [XmlElement("EXCLUSIVEACCESS")]
        public bool RequireExclusiveAccess
        {
            get
            {
                return _requireExclusiveAccess;
            }
            set
            {
                SetChanged(!(_requireExclusiveAccess == value));
                _requireExclusiveAccess = value; 
            }
        }

        [XmlIgnore]
        public bool Changed { get; set; }

        /// <summary>
        /// Only ever raises the flag; a false argument leaves an earlier true in place.
        /// </summary>
        private void SetChanged(bool bChanged)
        {
            if (!bChanged)
            {
                return;
            }

            Changed = true;
        }

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object of type <see cref="T:System.Object"/> to compare.</param>
        /// <param name="y">The second object of type <see cref="T:System.Object"/> to compare.</param>
        /// <returns>
        /// true if the specified objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(Database x, Database y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Target name, company, ID and the exclusive-access flag are ignored, so the list
            // comparison in Settings does not notice edits to them; the name comparison is ordinal
            // and case-sensitive.
            return x.SourceDatabaseName == y.SourceDatabaseName && x.Enabled == y.Enabled;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        /// <exception cref="T:System.ArgumentNullException">The type of <paramref name="obj"/> is a reference type and <paramref name="obj"/> is null.</exception>
        public int GetHashCode(Database obj)
        {
            // Hashes only the source name, which keeps equal entries (same name) on equal hash
            // codes, as Except requires.
            return obj.SourceDatabaseName != null ? obj.SourceDatabaseName.GetHashCode() : 0;
        }
    }
}
