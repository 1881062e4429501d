/*
 * Implements IWebClient on one HttpClient shared by all instances, each of which joins its own
 * base address to relative urls. The JSON methods wrap the string methods with Newtonsoft.Json, so
 * a body that fails to parse throws from the JSON call.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TalmeRia.App.Common.Net
{
    public class WebClient : IWebClient
    {
        private static readonly HttpClient HttpClient;
        private readonly string _baseUrl;

        static WebClient()
        {
            HttpClient = new HttpClient();
        }

        public WebClient(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        private string GetUrl(string url)
        {
            // Joins with a single slash: base B and "handlers/x.ashx" give B + "/handlers/x.ashx",
            // and a base that already ends in "/" yields a double slash.
            return _baseUrl + "/" + url;
        }

        public async Task<T> GetJsonAsync<T>(string url)
        {
            return JsonConvert.DeserializeObject<T>(await GetAsync(url));
        }

        public async Task<string> GetAsync(string url)
        {
            // GetStringAsync throws on a non-success status code, whereas PostAsync below returns
            // whatever body the server sends back.
            return await HttpClient.GetStringAsync(GetUrl(url));
        }

        public async Task<string> PostAsync(string url, string data)
        {
            var content = new StringContent(data, Encoding.UTF8, "application/json");
            using (var response = await HttpClient.PostAsync(GetUrl(url), content))
            {
                return await response.Content.ReadAsStringAsync();
            }
        }

        public async Task<TOut> PostJsonAsync<TIn, TOut>(string url, TIn data)
        {
            var json = JsonConvert.SerializeObject(data);
            return JsonConvert.DeserializeObject<TOut>(await PostAsync(url, json));
        }

        public async Task<double> GetDownloadByteSizeAsync(System.Uri url)
        {
            var msg = new HttpRequestMessage(HttpMethod.Head, url);
            using (var response = await HttpClient.SendAsync(msg))
            {
                // A HEAD response that carries no Content-Length header reports a size of 0.
                if (!response.Content.Headers.ContentLength.HasValue)
                {
                    return 0;
                }

                return response.Content.Headers.ContentLength.Value;
            }
        }
    }
}
