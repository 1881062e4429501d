/*
 * Stores the chosen region or family in the UserSettings table of the app's SQLite database
 * through Dapper, opening and disposing a new connection for each call. The updates have no WHERE
 * clause, so every row of the table changes.
 */
using Dapper;
using Mono.Data.Sqlite;

namespace SpecDroid
{
    public static class UserSettingsRepo
    {
        private static SqliteConnection GetConnection()
        {
            return new SqliteConnection(GlobalVars.connectionString());
        }

        public static void SetRegion(int regionId)
        {
            using (var conn = GetConnection())
            {
                conn.Open();

                conn.Execute("update UserSettings set Region_ID = @regionId", new {regionId});
            }
        }

        public static void SetFamily(int familyId)
        {
            using (var conn = GetConnection())
            {
                conn.Open();

                conn.Execute("update UserSettings set Family_ID = @familyId", new {familyId});
            }
        }
    }
}
