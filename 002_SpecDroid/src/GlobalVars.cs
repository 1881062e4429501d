using System.IO;
using Android.Database.Sqlite;
 
namespace SpecDroid
{
    public class GlobalVars
    {
        public static string databases = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        public static string documents = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        public static string pdfDirectory = Path.Combine(documents, "pdf");
        public static string Masterdb = Path.Combine(databases, "master");
        public static string masterConnectionString = "Data Source=" + Masterdb;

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
        public static int firstSectionHeight(int this_res)
        {
            int retVal = 50;
            retVal = SCTools.ScreenPixels(this_res, retVal);
            return retVal;
        }
        public static int sectionHeight(int this_res)
        {
            int retVal = 70;
            retVal = SCTools.ScreenPixels(this_res, retVal);
            return retVal;
        }
        public static int headerHeight(int this_res)
        {
            int retVal = 55;
            retVal = SCTools.ScreenPixels(this_res, retVal);
            return retVal;
        }
        public static int subHeaderHeight(int this_res)
        {
            int retVal = 55;
            retVal = SCTools.ScreenPixels(this_res, retVal);
            return retVal;
        }
        public static int dataHeight(int this_res)
        {
            int retVal = 67;
            retVal = SCTools.ScreenPixels(this_res, retVal);
            return retVal;
        }
    }
}
