using System.Data.SqlClient;

namespace TaiRox.DBToolsLib
{
    public static class Database
    {
        /// <summary>
        /// Writes the database ID where the company database keeps its own: CSCOM's ORGID.
        /// </summary>
        public static void SetDatabaseID(SqlConnection conn, string databaseID)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandTimeout = 0;
            cmd.CommandText = "UPDATE [CSCOM] SET [ORGID] = @databaseID";
            cmd.Parameters.AddWithValue("@databaseID", databaseID);
            cmd.ExecuteNonQuery();
        }
    }
}
