/*
 * Reads an Access database through the Jet OLE DB provider: the display or debug table, both
 * sorted by Num, or the list of tables the file holds. DataBasePath and the two table names are
 * static and settable, so later calls pick up new values; each call opens its own connection and
 * returns a filled DataTable.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace LightMonitor.DataModel
{
    static class DataBaseRead
    {
        /// <summary>
        /// 数据模板名
        /// </summary>
        public static string DataBasePath { get; set; } = "ESS_LV.mdb";

        /// <summary>
        /// 监控表名
        /// </summary>
        public static string DebugTableName { get; set; } = "ESS_LV";

        /// <summary>
        /// 监控表名
        /// </summary>
        public static string DisplayTableName { get; set; } = "ESS_LV";

        private static string QuoteTableName(string name)
        {
            // Strips every bracket and wraps the rest in brackets, so "ESS]LV" becomes "[ESSLV]"
            // and null becomes "[]".
            return "[" + (name ?? "").Replace("[", "").Replace("]", "") + "]";
        }

        /// <summary>
        /// 从数据库获取
        /// </summary>
        /// <returns></returns>
        public static DataTable GetDisplayDataBase()
        {
            string connStr = "Provider = Microsoft.Jet.OLEDB.4.0; Data Source = " + DataBasePath +
                             ";Jet OLEDB:Database Password=<DATABASE_PASSWORD>";
            using OleDbConnection connect = new OleDbConnection(connStr);
            using OleDbDataAdapter oda = new OleDbDataAdapter("Select * from " + QuoteTableName(DisplayTableName) + " order by Num", connStr);
            DataTable dt = new DataTable();
            // If Fill throws, Close is skipped, but the connection and the adapter are still
            // disposed when the method is left.
            connect.Open();
            oda.Fill(dt);
            connect.Close();
            return dt;
        }

        public static DataTable GetDebugDataBase()
        {
            string connStr = "Provider = Microsoft.Jet.OLEDB.4.0; Data Source = " + DataBasePath +
                             ";Jet OLEDB:Database Password=<DATABASE_PASSWORD>";
            using OleDbConnection connect = new OleDbConnection(connStr);
            using OleDbDataAdapter oda = new OleDbDataAdapter("Select * from " + QuoteTableName(DebugTableName) + " order by Num", connStr);
            DataTable dt = new DataTable();
            // Same steps as the display read, only with DebugTableName.
            connect.Open();
            oda.Fill(dt);
            connect.Close();
            return dt;
        }

        /// <summary>
        /// 获取表名哪些表名
        /// </summary>
        /// <returns></returns>
        public static DataTable GetTableList()
        {
            string connStr = "Provider = Microsoft.Jet.OLEDB.4.0; Data Source = " + DataBasePath +
                             ";Jet OLEDB:Database Password=<DATABASE_PASSWORD>";
            using OleDbConnection connect = new OleDbConnection(connStr);
            connect.Open();
            // The fourth restriction is TABLE_TYPE, so only user tables are listed and system
            // tables and views are left out; each row carries the name in TABLE_NAME.
            DataTable dt = connect.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new string[] { null, null, null, "TABLE" });
            connect.Close();
            return dt;
        }
    }
}
