/*
 * Runs WebClient over real HTTP against a one-shot HttpListener on a loopback port, whose handler
 * builds each answer from the request it received. The tests cover GET with a relative path and
 * query joined to the base URL, and POST of a JSON body whose answer is read despite a non-success
 * status. They also cover HEAD for a download size. The last test points ActivationServiceCaller
 * at a port where nothing listens and expects null results plus one warning per call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TalmeRia.App.Common.Activation;
using TalmeRia.App.Common.Net;
using WebClient = TalmeRia.App.Common.Net.WebClient;
using Xunit;

namespace TalmeRia.Tests.Library
{
    /// <summary>WebClient against a small HttpListener on 127.0.0.1; ActivationServiceCaller when nothing answers.</summary>
    public class NetTests
    {
        /// <summary>Answers one request with the status and body that answer gives; returns the base URL.</summary>
        private static string ServeOnce(Func<HttpListenerRequest, string, (int Status, string Body)> answer)
        {
            // HttpListener prefixes must end with a slash; the slash is trimmed off the returned
            // base URL.
            var url = $"http://127.0.0.1:{ActivationServer.Server.FreePort()}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The background task serves exactly one request and then closes the listener, so each
            // test needs its own ServeOnce call.
            Task.Run(() =>
            {
                var context = listener.GetContext();
                // The whole request body is read before answer runs and is passed to it alongside
                // the request.
                var (status, body) = answer(context.Request, new StreamReader(context.Request.InputStream).ReadToEnd());
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                // Content-Length is set for HEAD too, so the client learns the size even though no
                // body is written.
                context.Response.ContentLength64 = bytes.Length;
                if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                listener.Close();
            });
            return url.TrimEnd('/');
        }

        [Fact]
        public async Task Get_json_reads_the_answer_of_the_joined_url()
        {
            // The handler echoes the path and query value, which shows how the relative path was
            // joined to the base URL and that the query survived.
            var url = ServeOnce((request, _) => (200, $"{{\"path\":\"{request.Url.AbsolutePath}\",\"q\":\"{request.QueryString["a"]}\"}}"));
            var answer = await new WebClient(url).GetJsonAsync<Dictionary<string, string>>("handlers/x.ashx?a=1");

            Assert.Equal("/handlers/x.ashx", answer["path"]);
            Assert.Equal("1", answer["q"]);
        }

        [Fact]
        public async Task Post_json_sends_a_json_body_and_reads_the_answer_whatever_its_status()
        {
            var url = ServeOnce((request, body) =>
            {
                var sent = JObject.Parse(body);
                // Answers with 401 and sends the request's Content-Type back in the status field,
                // so the test can check the header the client sent.
                return (401, new JObject { ["status"] = request.ContentType, ["message"] = $"{sent["username"]}/{sent["authorizer"]}" }.ToString());
            });
            var request = new AuthenticationRequest { Authorizer = "company", Username = "anna", Password = "pw" };
            var answer = await new WebClient(url).PostJsonAsync<AuthenticationRequest, AuthenticationResponse>("handlers/app/Authenticate.ashx", request);

            Assert.Equal("anna/company", answer.Message);
            Assert.Equal("application/json; charset=utf-8", answer.Status);
        }

        [Fact]
        public async Task Head_gives_the_size_without_the_body()
        {
            var url = ServeOnce((request, _) => (200, request.HttpMethod == "HEAD" ? new string('x', 1234) : ""));
            // An absolute Uri is passed, so the client's own base URL plays no part; a
            // 1234-character body gives a size of 1234.
            Assert.Equal(1234, await new WebClient("unused").GetDownloadByteSizeAsync(new Uri(url + "/apps/vault/sample.zip")));
        }

        [Fact]
        public async Task Caller_answers_null_when_the_server_cannot_be_reached()
        {
            var fake = new Fake();
            // Nothing listens on this port, so every call fails to connect.
            var caller = new ActivationServiceCaller(fake, new WebClient($"http://127.0.0.1:{ActivationServer.Server.FreePort()}"));

            Assert.Null(await caller.GetAuthenticationSources());
            Assert.Null(await caller.UseCode("ABC"));
            Assert.Null(await caller.UseLogin("company", "anna", "pw"));
            // Each failed call logs exactly one Warn and nothing else.
            Assert.Equal(new[] { "Warn", "Warn", "Warn" }, fake.Calls);
        }
    }
}
