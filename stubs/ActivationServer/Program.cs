// Stand-in for the activation server and the download host: starts Server on 127.0.0.1:PORT
// with this program's folder (sources.json, apps/vault, apps/media) as its root.
using System;
using System.Threading;

namespace ActivationServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = new Server(AppDomain.CurrentDomain.BaseDirectory).Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine($"[ActivationServer] listening on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
