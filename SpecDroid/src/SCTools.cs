using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace SpecDroid
{
    /// <summary>
    /// The app's database helpers: the subscription database (GlobalVars.connectionString()) with its
    /// UserSettings row and catalogue, and the master database (GlobalVars.masterConnectionString)
    /// whose OEM table lists the installed subscriptions. Values go into new SQL as parameters @p0,
    /// @p1, ... in the order given.
    /// </summary>
    public static class SCTools
    {
        /// <summary>
        /// The DES key (8 bytes) of the databases' encoded columns: Manufacturer.Manufacturer,
        /// Machine_Header.Model and Machine_File.Filename.
        /// </summary>
        const string Key = "Sp3cDr0d";

        static SqliteCommand Command(SqliteConnection connection, string sql, object[] values)
        {
            var command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.Add(new SqliteParameter("@p" + i, values[i]));
            }
            return command;
        }

        /// <summary>
        /// A plain DataTable without keys or constraints, so callers may add rows and columns.
        /// </summary>
        static DataTable Table(string connectionString, string sql, params object[] values)
        {
            using (var connection = new SqliteConnection(connectionString))
            using (var command = Command(connection, sql, values))
            using (var adapter = new SqliteDataAdapter(command))
            {
                var dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// The first column of the first row, or null when there is none or it is NULL.
        /// </summary>
        static object Scalar(string connectionString, string sql, params object[] values)
        {
            using (var connection = new SqliteConnection(connectionString))
            using (var command = Command(connection, sql, values))
            {
                connection.Open();
                object value = command.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        static void Execute(string connectionString, string sql, params object[] values)
        {
            using (var connection = new SqliteConnection(connectionString))
            using (var command = Command(connection, sql, values))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        static object Db(string sql, params object[] values)
        {
            return Scalar(GlobalVars.connectionString(), sql, values);
        }

        public static DataTable ExecuteSqlIntoDataTable(string sql)
        {
            return Table(GlobalVars.connectionString(), sql);
        }

        public static DataTable dtMaster(string sql)
        {
            return Table(GlobalVars.masterConnectionString, sql);
        }

        public static void UpdateDB(string sql)
        {
            Execute(GlobalVars.connectionString(), sql);
        }

        public static void UpdateMasterDB(string sql)
        {
            Execute(GlobalVars.masterConnectionString, sql);
        }

        /// <summary>
        /// The CID of the live subscription; 0 ("eng") when none is live or master is not installed
        /// yet (opening it would leave an empty file that the install then keeps).
        /// </summary>
        public static int MasterCurrentCID()
        {
            if (!File.Exists(GlobalVars.Masterdb))
            {
                return 0;
            }
            return Convert.ToInt32(Scalar(GlobalVars.masterConnectionString, "select CID from OEM where Live = 1"));
        }

        #region UserSettings
        static object User(string column)
        {
            return Db("select " + column + " from UserSettings");
        }

        public static int UserCID() { return Convert.ToInt32(User("CID")); }
        public static string UserLanguage_ID() { return Convert.ToString(User("Language_ID")); }
        public static int UserRegion_ID() { return Convert.ToInt32(User("Region_ID")); }
        public static int UserFamily_ID() { return Convert.ToInt32(User("Family_ID")); }
        public static int UserRange_ID() { return Convert.ToInt32(User("Range_ID")); }
        public static int UserSubRange_ID() { return Convert.ToInt32(User("Sub_Range_ID")); }
        public static int UserManufacturer_ID() { return Convert.ToInt32(User("Manufacturer_ID")); }
        public static int UserMachine_ID() { return Convert.ToInt32(User("Machine_ID")); }
        public static int UserCompetitor_ID() { return Convert.ToInt32(User("Competitor_ID")); }
        public static int UserCompetitor_ID2() { return Convert.ToInt32(User("Competitor_ID2")); }
        public static int UserImperial() { return Convert.ToInt32(User("Imperial")); }
        public static int UserDiscontinued() { return Convert.ToInt32(User("Discontinued")); }
        public static bool UserDiscontinuedAllowed() { return Convert.ToInt32(User("DiscontinuedAllowed")) == 1; }
        public static int UserUA() { return Convert.ToInt32(User("UA")); }
        public static string UserFilename() { return Convert.ToString(User("Filename")); }
        public static int UserShowNow() { return Convert.ToInt32(User("ShowNow")); }
        public static string UserCustomerName() { return Convert.ToString(User("CustomerName")); }
        public static string UserData_Version() { return Convert.ToString(User("Data_Version")); }

        /// <summary>
        /// The expiry day, stored in Expires as an OLE Automation date number (a ban's '00000' is
        /// day 0, 30 December 1899).
        /// </summary>
        public static DateTime Expiry()
        {
            return DateTime.FromOADate(Convert.ToDouble(User("Expires"), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// True when the subscription has expired, or its database is gone (wiped by KillDB).
        /// </summary>
        public static bool CHKEXP()
        {
            return !File.Exists(GlobalVars.db()) || Expiry() < DateTime.Today;
        }

        /// <summary>
        /// Wipes the current subscription: its database file and its OEM row, after which no
        /// subscription is live and the app falls back to "eng".
        /// </summary>
        public static void KillDB()
        {
            int cid = MasterCurrentCID();
            File.Delete(GlobalVars.db());
            Execute(GlobalVars.masterConnectionString, "delete from OEM where CID = @p0", cid);
        }

        public static string Metrics()
        {
            return "Views: " + User("Views") + " | File views: " + User("Fileviews");
        }
        #endregion

        #region Text
        public static string Decrypt(string s)
        {
            return string.IsNullOrEmpty(s) ? "" : new EncryptDecryptQueryString().Decrypt(s, Key);
        }

        /// <summary>
        /// The literal in the given language, else in English, else "".
        /// </summary>
        public static string GetText(int literalId, string languageId)
        {
            return Convert.ToString(Db("select Text from Literal where Literal_ID = @p0 and Language_ID in (@p1, 'en') " +
                "order by Language_ID = 'en' limit 1", literalId, languageId));
        }

        /// <summary>
        /// The name of a Region, Family, Range or Sub_Range row in the user's language.
        /// </summary>
        static string Name(string table, int id)
        {
            object literalId = Db("select Literal_ID from " + table + " where " + table + "_ID = @p0", id);
            return literalId == null ? "" : GetText(Convert.ToInt32(literalId), UserLanguage_ID());
        }

        public static string Region(int regionId) { return Name("Region", regionId); }
        public static string Family(int familyId) { return Name("Family", familyId); }
        public static string Range(int rangeId) { return Name("Range", rangeId); }
        public static string Sub_Range(int subRangeId) { return Name("Sub_Range", subRangeId); }

        public static string Manufacturer(int manufacturerId)
        {
            return Decrypt(Convert.ToString(Db("select Manufacturer from Manufacturer where Manufacturer_ID = @p0", manufacturerId)));
        }

        public static string MachineManufacturer(int machineId)
        {
            return Decrypt(Convert.ToString(Db("select Manufacturer.Manufacturer from Manufacturer " +
                "inner join Machine_Header on Manufacturer.Manufacturer_ID = Machine_Header.Manufacturer_ID " +
                "where Machine_Header.Machine_ID = @p0", machineId)));
        }

        public static string MachineModel(int machineId)
        {
            return Decrypt(Convert.ToString(Db("select Model from Machine_Header where Machine_ID = @p0", machineId)));
        }

        /// <summary>
        /// The unit's metric text, or its imperial text for uomMode 2.
        /// </summary>
        public static string Unit(int unitId, int uomMode)
        {
            return Convert.ToString(Db("select " + (uomMode == 2 ? "Imperial" : "Metric") + " from Unit where Unit_ID = @p0", unitId));
        }

        /// <summary>
        /// The machine's value of the attribute for the region, else for region 0; "" when it has
        /// none. Numbers (type N) are converted by the unit's factor for imperial (uomMode 2).
        /// </summary>
        public static string AttributeData(int attributeId, int machineId, int regionId, string dataType, int uomMode)
        {
            DataTable dt = Table(GlobalVars.connectionString(),
                "select Machine_Attribute.Value, Unit.Factor from Machine_Attribute " +
                "inner join Attribute on Attribute.Attribute_ID = Machine_Attribute.Attribute_ID " +
                "left outer join Unit on Unit.Unit_ID = Attribute.Unit_ID " +
                "where Machine_Attribute.Attribute_ID = @p0 and Machine_Attribute.Machine_ID = @p1 " +
                "and Machine_Attribute.Region_ID in (@p2, 0) order by Machine_Attribute.Region_ID = 0 limit 1",
                attributeId, machineId, regionId);
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            string value = dt.Rows[0]["Value"].ToString();
            double number;
            if (dataType == "N" && uomMode == 2 && dt.Rows[0]["Factor"] != DBNull.Value
                && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                // About three significant figures: 172.99 -> "173", 16.63 -> "16.6", 1.234 -> "1.23".
                double x = number * Convert.ToDouble(dt.Rows[0]["Factor"]);
                string format = Math.Abs(x) >= 100 ? "0" : Math.Abs(x) >= 10 ? "0.#" : "0.##";
                return x.ToString(format, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// A byte count as text, e.g. "512 B", "1.2 MB".
        /// </summary>
        public static string Filesize(double bytes)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            int i = 0;
            while (bytes >= 1024 && i < units.Length - 1)
            {
                bytes /= 1024;
                i++;
            }
            return bytes.ToString("0.#", CultureInfo.InvariantCulture) + " " + units[i];
        }

        /// <summary>
        /// The extension without its dot, e.g. "pdf".
        /// </summary>
        public static string GetFileExtension(string filename)
        {
            return Path.GetExtension(filename ?? "").TrimStart('.');
        }
        #endregion

        #region Media
        public static bool Media_Available()
        {
            return Convert.ToInt32(Db("select count(*) from Saved_Media")) > 0;
        }

        /// <summary>
        /// The Machine_File row of a plain file name. Filename is stored encoded, and the encoding
        /// is deterministic (fixed key and IV), so the encoded name is looked up.
        /// </summary>
        static DataRow MachineFile(string filename)
        {
            DataTable dt = Table(GlobalVars.connectionString(),
                "select Machine_File.Machine_ID, Machine_File.Description_ID, Machine_File_Description.Description from Machine_File " +
                "left outer join Machine_File_Description on Machine_File.Description_ID = Machine_File_Description.ID " +
                "where Machine_File.Filename = @p0", new EncryptDecryptQueryString().Encrypt(filename ?? "", Key));
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        public static string Machine_ID_From_Filename(string filename)
        {
            DataRow r = MachineFile(filename);
            return r == null ? "" : r["Machine_ID"].ToString();
        }

        public static string Description_ID_From_Filename(string filename)
        {
            DataRow r = MachineFile(filename);
            return r == null ? "" : r["Description_ID"].ToString();
        }

        public static string Description_From_Filename(string filename)
        {
            DataRow r = MachineFile(filename);
            return r == null ? "" : r["Description"].ToString();
        }
        #endregion

        #region Catalogue
        static List<int> Ids(string sql)
        {
            var ids = new List<int>();
            foreach (DataRow r in ExecuteSqlIntoDataTable(sql).Rows)
            {
                ids.Add(Convert.ToInt32(r[0]));
            }
            return ids;
        }

        /// <summary>
        /// The regions that the Region screen lists (region 0 stands for all of them).
        /// </summary>
        public static List<int> GetRegionIds() { return Ids("select Region_ID from Region where Region_ID <> 0"); }
        public static List<int> GetFamilyIds() { return Ids("select Family_ID from Family"); }

        public static bool HasSubRange(int rangeId)
        {
            return Convert.ToInt32(Db("select count(*) from Sub_Range where Range_ID = @p0", rangeId)) > 0;
        }

        public static bool ColumnExists(string table, string column)
        {
            return Convert.ToInt32(Db("select count(*) from pragma_table_info(@p0) where name = @p1", table, column)) > 0;
        }

        /// <summary>
        /// Older databases have no Machine_Header.Stage_ID.
        /// </summary>
        public static bool DbHasStageIds() { return ColumnExists("Machine_Header", "Stage_ID"); }
        #endregion

        /// <summary>
        /// A size in dp as pixels at the given (whole) density.
        /// </summary>
        public static int ScreenPixels(int res, int dp)
        {
            return dp * res;
        }

        /// <summary>
        /// The implicit intent that opens the hub app; starting it throws ActivityNotFoundException
        /// where the device has no such app.
        /// </summary>
        public static Android.Content.Intent OpenHub()
        {
            return new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse("melvalinhub://open"));
        }
    }
}
