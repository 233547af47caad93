using System.Collections.Generic;

namespace TaiRox.DBToolsLib
{
    /// <summary>
    /// One column of a table definition, with what CreateTable needs to create it again.
    /// </summary>
    public class DCTFIELD
    {
        public string fieldName;
        public string dataType;
        /// <summary>Character length for character types, -1 for MAX, 0 for other types.</summary>
        public int length;
        public int precision;
        public int scale;
        public bool nullable;
        public bool primaryKey;
    }

    /// <summary>
    /// A table definition read from the database's catalog.
    /// </summary>
    public class DCTTABLE
    {
        public const int FLAG_HAVE_AUDIT = 1;

        public string tableName;
        /// <summary>The columns in the table's column order.</summary>
        public List<DCTFIELD> fields = new List<DCTFIELD>();
        /// <summary>FLAG_HAVE_AUDIT when AUDTDATE, AUDTTIME, AUDTUSER and AUDTORG follow each other.</summary>
        public int flgs;
        /// <summary>The index of AUDTDATE in fields, -1 without audit fields.</summary>
        public int firstAuditFld = -1;
        /// <summary>The record length in bytes that the columns add up to.</summary>
        public int reclen;
    }
}
