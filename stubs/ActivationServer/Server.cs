// Stand-in for the activation server and the download host: HTTP on 127.0.0.1.
// Activation is a licence, so every code and every login is refused; the sources come from sources.json
// and files are served from apps/vault/ and apps/media/ of the root folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ActivationServer
{
    public class Server
    {
        private readonly string _root;
        private HttpListener _listener;

        public Server(string rootFolder)
        {
            _root = Path.GetFullPath(rootFolder);
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free one. Returns the port.</summary>
        public int Start(int port)
        {
            if (port == 0)
                port = FreePort();
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start(_listener);
            return port;
        }

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        private void Serve(object state)
        {
            var listener = (HttpListener)state;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            // The library joins base + "/" + path, so empty segments (double slashes) are dropped.
            var path = string.Join("/", request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            Console.WriteLine($"[ActivationServer] {request.HttpMethod} /{path}{request.Url.Query}");
            try
            {
                if (request.HttpMethod == "GET" && path == "handlers/app/AuthenticationSources.ashx")
                    Send(response, 200, string.Join("\n", File.ReadAllLines(Path.Combine(_root, "sources.json"))
                        .Where(l => !l.TrimStart().StartsWith("//"))));
                else if (request.HttpMethod == "GET" && path == "handlers/activateapp.ashx")
                    Send(response, 200, "[{\"fn\":\"nf\"}]");
                else if (request.HttpMethod == "POST" && path == "handlers/app/Authenticate.ashx")
                    Send(response, 200, "{\"isAuthorized\":false,\"status\":\"refused\",\"message\":\"Login refused: this server grants no activation.\"}");
                else if ((request.HttpMethod == "GET" || request.HttpMethod == "HEAD") && (path.StartsWith("apps/vault/") || path.StartsWith("apps/media/")))
                    SendFile(request, response, Path.GetFullPath(Path.Combine(_root, Uri.UnescapeDataString(path))));
                else
                    Send(response, 404, "{\"message\":\"not found\"}");
            }
            catch (Exception e)
            {
                Console.WriteLine($"[ActivationServer] error: {e.Message}");
                response.Abort();
            }
        }

        private void SendFile(HttpListenerRequest request, HttpListenerResponse response, string file)
        {
            if (!file.StartsWith(Path.Combine(_root, "apps") + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                Send(response, 404, "{\"message\":\"not found\"}");
                return;
            }
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = new FileInfo(file).Length;
            if (request.HttpMethod == "GET")
                using (var stream = File.OpenRead(file)) stream.CopyTo(response.OutputStream);
            response.Close();
        }

        private static void Send(HttpListenerResponse response, int status, string json)
        {
            var body = Encoding.UTF8.GetBytes(json);
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
