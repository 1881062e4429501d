/*
 * HTTP access for the app; in WebClient, relative urls are joined to a base address, while
 * GetDownloadByteSizeAsync takes an absolute Uri.
 */
using System;
using System.Threading.Tasks;

namespace TalmeRia.App.Common.Net
{
    public interface IWebClient
    {
        Task<string> GetAsync(string url);
        Task<T> GetJsonAsync<T>(string url);
        Task<string> PostAsync(string url, string data);
        Task<TOut> PostJsonAsync<TIn, TOut>(string url, TIn data);
        Task<double> GetDownloadByteSizeAsync(Uri url);
    }
}
