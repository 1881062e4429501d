using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Android.App;
using SpecDroid;
using TalmeRia.App.Common.Activation;
using TalmeRia.Tests.Library;
using Xunit;

namespace TalmeRia.Tests.App
{
    /// <summary>
    /// The app on the stand-in device with the stand-in server. The device's storage is the test
    /// process's HOME (App.runsettings), cleared before each test.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        protected static readonly string Output = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

        static AppTest()
        {
            if (!Home.StartsWith(Path.GetTempPath()) && !Home.StartsWith("/tmp/"))
                throw new InvalidOperationException("HOME is " + Home + ": the app tests run with App.runsettings, which gives them a HOME of their own");
            Environment.SetEnvironmentVariable("TALMERIA_ACTIVATION_URL", Fake.ServerUrl.Value);
            Environment.SetEnvironmentVariable("TALMERIA_DOWNLOADS_URL", Fake.ServerUrl.Value + "/");
            Warmup();
        }

        // Mono may start a type when it compiles a method that uses it, so the app's types are
        // touched only in methods of their own, once the environment is set.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Warmup()
        {
            Clean();
            // Specs reads the settings when its type starts: once, over an installed database.
            new Device.Device(typeof(MainScreen).Assembly).Start();
            RuntimeHelpers.RunClassConstructor(typeof(Specs).TypeHandle);
            Host.Reset();
        }

        protected static string Config => GlobalVars.databases;
        protected static string Pdf => GlobalVars.pdfDirectory;
        protected readonly Device.Device D = new Device.Device(typeof(MainScreen).Assembly);

        protected AppTest() => Clean();

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Clean()
        {
            Host.WaitIdle();
            foreach (var dir in new[] { Config, Pdf })
            {
                Directory.CreateDirectory(dir);
                foreach (var file in Directory.GetFiles(dir)) File.Delete(file);
            }
            // The app's statics outlive a start of the device; a new process begins with these.
            MainScreen.ac_code = "";
            typeof(MainScreen).GetProperty("CID").GetSetMethod(true).Invoke(null, new object[] { 0 });
            Manufacturer.SRID = -1;
            Competitor.RID = 0;
            if (Warm) ResetSpecs();
            Warm = true;
        }

        static bool Warm;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ResetSpecs()
        {
            Specs.last_file = "";
            typeof(Specs).GetField("MID", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        }

        public void Dispose()
        {
            Host.WaitIdle();
            try { Assert.Empty(Host.Crashes); }
            finally { Host.Reset(); }
        }

        /// <summary>Storage as an accepted activation leaves it: the sample vault as database 8, live in master.</summary>
        protected static void InstallSample()
        {
            File.Copy(Path.Combine(Output, "Assets", "master"), GlobalVars.Masterdb);
            var unzipped = Path.Combine(Config, "vault");
            ZipFile.ExtractToDirectory(Path.Combine(Output, "apps", "vault", "sample.zip"), unzipped);
            File.Move(Path.Combine(unzipped, "sample"), Path.Combine(Config, "8"));
            Directory.Delete(unzipped);
            SCTools.UpdateMasterDB("update OEM set Live = 0; insert into OEM (CID, Name, Live) values (8, 'Sample Corp', 1)");
        }

        protected string StartSample()
        {
            InstallSample();
            return D.Start();
        }

        /// <summary>Carries out the commands and returns the last screen.</summary>
        protected string Go(params string[] commands) => commands.Aggregate("", (_, c) => D.Do(c));

        /// <summary>Home → Europe → Earthmoving → Excavators → the sub-range (2: All) → Arden Works → AX 210.</summary>
        protected static string[] ToSpecs(int subRange = 2) => new[] { "tap szSearch", "pick listView1 0", "pick ListView1 1",
            "pick listView1 0", "pick ListView1 " + subRange, "pick listView1 0", "pick listView1 0" };

        protected string Back(int times) => Go(Enumerable.Repeat("back", times).ToArray());

        /// <summary>Activate's handling of a server answer, as the code or login call ends in it.</summary>
        protected static void Answer(ActivationResponse response) => Host.Run(() =>
            typeof(Activate).GetMethod("HandleActivationResponse", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Host.Current, new object[] { Host.Current, response }));

        protected static string User(string column) => Convert.ToString(SCTools.ExecuteSqlIntoDataTable("select " + column + " from UserSettings").Rows[0][0]);

        protected static string Rows(DataTable table) =>
            string.Join(";", table.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));

        /// <summary>The lines of a list as the device shows them, from the given row.</summary>
        protected static string List(params string[] rows) => string.Join("\n", rows.Select((r, i) => "  " + i + ": " + r)) + "\n";

        /// <summary>
        /// A download host of the test's own for the files beside the tests: it sends no length (the body ends when
        /// the connection closes), half of the file, then the rest once Gate is open, or it resets the connection
        /// when Broken is set.
        /// </summary>
        protected sealed class UnsizedHost : IDisposable
        {
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            readonly string _downloads = GlobalVars.downloads;
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);
            public bool Broken;

            public UnsizedHost()
            {
                _listener.Start();
                new Thread(() => { try { while (true) Send(_listener.AcceptSocket()); } catch (Exception) { } }) { IsBackground = true }.Start();
                GlobalVars.downloads = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";
            }

            void Send(Socket socket)
            {
                var request = new byte[4096];
                var words = Encoding.ASCII.GetString(request, 0, socket.Receive(request)).Split(' ');
                socket.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n\r\n"));
                if (words[0] == "GET")
                {
                    var bytes = File.ReadAllBytes(Output + words[1].TrimStart('/'));
                    socket.Send(bytes, bytes.Length / 2, SocketFlags.None);
                    if (Broken) socket.LingerState = new LingerOption(true, 0);
                    else
                    {
                        Gate.Wait();
                        socket.Send(bytes, bytes.Length / 2, bytes.Length - bytes.Length / 2, SocketFlags.None);
                    }
                }
                socket.Close();
            }

            public void Dispose()
            {
                GlobalVars.downloads = _downloads;
                Gate.Set();
                _listener.Stop();
            }
        }

        /// <summary>Waits for Expired's wipe (a pool thread): the database file and the live OEM row gone.</summary>
        protected static void Killed(string db)
        {
            for (var deadline = DateTime.UtcNow.AddSeconds(10); File.Exists(Path.Combine(Config, db))
                || SCTools.dtMaster("select * from OEM where Live = 1").Rows.Count > 0; Thread.Sleep(50))
                if (DateTime.UtcNow > deadline) throw new TimeoutException("KillDB");
        }
    }
}
