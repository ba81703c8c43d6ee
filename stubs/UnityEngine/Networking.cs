// Stand-in for the Unity engine (UnityEngine.dll): UnityWebRequest, doing real HTTP with HttpClient on a
// background task. When the environment variable WEB_REQUEST_HOST is set (e.g. http://127.0.0.1:5080), it
// replaces the scheme, host and port of every request.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking;

public class DownloadHandler
{
    public string text { get; internal set; }
}

public class UnityWebRequestAsyncOperation : AsyncOperation
{
}

public class UnityWebRequest : IDisposable
{
    private static readonly HttpClient Client = new HttpClient();

    private UnityWebRequest(string url)
    {
        this.url = url;
    }

    public string url { get; }
    public DownloadHandler downloadHandler { get; } = new DownloadHandler();
    public long responseCode { get; private set; }
    public bool isNetworkError { get; private set; }
    public bool isHttpError => responseCode >= 400;

    public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

    // Holds no native buffers here; the response is read in full in SendWebRequest.
    public void Dispose()
    {
    }

    public UnityWebRequestAsyncOperation SendWebRequest()
    {
        var operation = new UnityWebRequestAsyncOperation();
        Task.Run(async () =>
        {
            try
            {
                using var response = await Client.GetAsync(TargetUrl());
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                responseCode = (long)response.StatusCode;
            }
            catch (Exception)
            {
                isNetworkError = true;
            }
            finally
            {
                operation.Complete();
            }
        });
        return operation;
    }

    private string TargetUrl()
    {
        string host = Environment.GetEnvironmentVariable("WEB_REQUEST_HOST");
        if (string.IsNullOrEmpty(host))
        {
            return url;
        }
        var target = new Uri(host);
        return new UriBuilder(url) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri.AbsoluteUri;
    }
}
