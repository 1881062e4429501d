/*
 * On first run, copies the bundled "eng" and "master" database assets into the app-data folder,
 * creating that folder and the PDF directory when missing. A database file that already exists is
 * left untouched, so any changes written to it are kept. Each copy streams the asset in 1024-byte
 * chunks.
 */
using System;
using System.IO;
using Android.Runtime;
using Android.Content;
using Android.App;
using Android.OS;
using SpecDroid;
using Mono.Data.Sqlite;

namespace SpecDroid
{
    internal class InstallDB
    {
        public void GO(Context context)
        {
            Console.WriteLine("Check Database...");
            string DB = "eng";
            // Both databases are placed directly in this folder under their asset names.
            string app_data_path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            string db_path = System.IO.Path.Combine(app_data_path, DB);
            if (!Directory.Exists(app_data_path))
            {
                Directory.CreateDirectory(app_data_path);
            }
            string pdf_dir_path = GlobalVars.pdfDirectory;
            if (!Directory.Exists(pdf_dir_path))
            {
                Directory.CreateDirectory(pdf_dir_path);
            }
            // Copying happens only when the file is absent. A newer asset does not replace an
            // installed copy.
            if (!System.IO.File.Exists(db_path))
            {
                Console.WriteLine("Installing Database...");
                using (Stream dbInputStream = context.Assets.Open(DB))
                {
                    using (FileStream dbOutputStream = System.IO.File.Create(db_path))
                    {
                        byte[] localbuffer = new byte[1024];
                        int readByteCount;
                        // Read returns 0 at the end of the asset. Only readByteCount bytes are
                        // written, so a short final chunk is not padded.
                        while ((readByteCount = dbInputStream.Read(localbuffer, 0, localbuffer.Length)) > 0)
                        {
                            dbOutputStream.Write(localbuffer, 0, readByteCount);
                        }
                    }
                }
            }
            else
            {
                Console.WriteLine("Database already installed");
            }

            Console.WriteLine("Check Master Database...");
            // The same check-and-copy is repeated for the master database, reusing DB and db_path.
            DB = "master";
            db_path = System.IO.Path.Combine(app_data_path, DB);
            if (!System.IO.File.Exists(db_path))
            {
                Console.WriteLine("Installing Master Database...");
                using (Stream dbInputStream = context.Assets.Open(DB))
                {
                    using (FileStream dbOutputStream = System.IO.File.Create(db_path))
                    {
                        byte[] localbuffer = new byte[1024];
                        int readByteCount;
                        while ((readByteCount = dbInputStream.Read(localbuffer, 0, localbuffer.Length)) > 0)
                        {
                            dbOutputStream.Write(localbuffer, 0, readByteCount);
                        }
                    }
                }
            }
            else
            {
                Console.WriteLine("Master Database already installed");
            }
        }
    }
}
