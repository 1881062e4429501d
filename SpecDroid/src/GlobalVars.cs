/*
 * Holds static folder paths, connection strings and server base addresses used across the app. It
 * also has helpers that turn fixed section heights into pixels through SCTools.ScreenPixels for a
 * given resolution value.
 */
using System.IO;
 
namespace SpecDroid
{
    public class GlobalVars
    {
        /// <summary>
        /// The ApplicationData folder. The master database and the per-id database files chosen by
        /// db() both live here.
        /// </summary>
        public static string databases = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        public static string documents = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        public static string pdfDirectory = Path.Combine(documents, "pdf");
        public static string Masterdb = Path.Combine(databases, "master");
        public static string masterConnectionString = "Data Source=" + Masterdb;
        // Server addresses are settings of the environment, as Xamarin's AndroidEnvironment sets them.
        public static string activation = System.Environment.GetEnvironmentVariable("TALMERIA_ACTIVATION_URL") ?? "https://activation.example";
        public static string downloads = System.Environment.GetEnvironmentVariable("TALMERIA_DOWNLOADS_URL") ?? "https://www.vault-downloads.example/";

        /// <summary>
        /// Names the database file after SCTools.MasterCurrentCID. For example, 5 gives the file
        /// "5" in the application-data folder, while 0 falls back to the file "eng".
        /// </summary>
        public static string db()
        {
            string d = SCTools.MasterCurrentCID().ToString();
            if (d == "0")
            {
                d = "eng";
            }
            return Path.Combine(databases, d);
        }
        public static string connectionString()
        {
            return "Data Source=" + db();
        }
        /// <summary>
        /// Each height helper passes a fixed base size to SCTools.ScreenPixels along with the
        /// caller's resolution value. Both header helpers use 55.
        /// </summary>
        public static int firstSectionHeight(int this_res)
        {
            return SCTools.ScreenPixels(this_res, 50);
        }
        public static int sectionHeight(int this_res)
        {
            return SCTools.ScreenPixels(this_res, 70);
        }
        public static int headerHeight(int this_res)
        {
            return SCTools.ScreenPixels(this_res, 55);
        }
        public static int subHeaderHeight(int this_res)
        {
            return SCTools.ScreenPixels(this_res, 55);
        }
        public static int dataHeight(int this_res)
        {
            return SCTools.ScreenPixels(this_res, 67);
        }
    }
}
