/*
 * Tests the image downloader and the form poster against local HTTP servers. FreeUrl finds a free
 * loopback port, Serve answers requests on it from a background loop until the test's using
 * disposes the listener, and each test steps the game host until the asynchronous callbacks have
 * fired, then checks replies, request counts and the cache file.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class NetTests : TestGame
{
    static readonly byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAUAAAADCAIAAADUVFKvAAAAO0lEQVR42gEwAM//AABOqhSMEqZI+LaCXEQ6PgBxvxuF/YMXuWkn8821q68A4jCM9m70iCramGQ+Jhwg9I8Vfh3oXuEAAAAASUVORK5CYII=");

    /// <summary>
    /// Binding to port 0 lets the system pick a free port, and the probe is stopped at once so that
    /// an HttpListener can take that port; the URL ends in a slash, as HttpListener prefixes
    /// require.
    /// </summary>
    static string FreeUrl()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    /// <summary>A server on 127.0.0.1 answering each request with a status and body.</summary>
    static HttpListener Serve(string url, System.Func<HttpListenerRequest, (int, byte[])> answer)
    {
        HttpListener http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        Task.Run(async () =>
        {
            while (http.IsListening)
            {
                HttpListenerContext c;
                // Stopping or disposing the listener makes the pending wait throw one of these,
                // which ends the loop quietly.
                try { c = await http.GetContextAsync(); } catch (HttpListenerException) { return; } catch (System.ObjectDisposedException) { return; }
                (int status, byte[] body) = answer(c.Request);
                c.Response.StatusCode = status;
                c.Response.OutputStream.Write(body);
                c.Response.Close();
            }
        });
        return http;
    }

    [Fact]
    public void ImageIsDownloadedOnceThenReadFromTheCache()
    {
        int requests = 0;
        string url = FreeUrl();
        // The downloader keeps the image in a fixed folder under the name calculateMD5Hash gives
        // for the full image URL; deleting that file first makes the first call go to the server.
        string cache = "/storage/emulated/0/.android/.imgcache/.img/" + AsyncImageDownload.calculateMD5Hash(url + "car.png");
        List<Texture> got = new List<Texture>();
        using HttpListener http = Serve(url, r => { requests++; return (200, png); });
        try
        {
            AsyncImageDownload loader = AsyncImageDownload.Instance;
            File.Delete(cache);
            loader.downloadImage(url + "car.png", (path, t) => got.Add(t));
            Assert.True(Host.RunUntil(() => got.Count == 1));
            Assert.Equal(png, File.ReadAllBytes(cache));
            loader.downloadImage(url + "car.png", (path, t) => got.Add(t));
            Assert.True(Host.RunUntil(() => got.Count == 2));

            Assert.Equal(1, requests);
            Assert.All(got, t => Assert.Equal((5, 3), (t.width, t.height)));
            // No stepping follows these two calls, so an empty URL and a missing local file must
            // hand null to the callback before the calls return.
            loader.downloadImage("", (path, t) => got.Add(t));
            loader.loadLocalImage("/no/such/image.png", (path, t) => got.Add(t));
            Assert.Equal(new Texture[] { null, null }, got.Skip(2));
        }
        finally { File.Delete(cache); }
    }

    [Fact]
    public void MakeRequestPostsTheFormAndGivesNullOnFailure()
    {
        string url = FreeUrl(), unreachable = FreeUrl();
        List<string> replies = new List<string>();
        using HttpListener http = Serve(url, r =>
        {
            // The body is parsed as a URL-encoded form, so the "&" in "Ann & Bo" only comes back
            // whole if the client escaped it.
            var form = System.Web.HttpUtility.ParseQueryString(new StreamReader(r.InputStream).ReadToEnd());
            return (r.Url.AbsolutePath == "/fail" ? 500 : 200, System.Text.Encoding.UTF8.GetBytes(r.HttpMethod + " " + r.ContentType + " " + form["name"] + "/" + form["lap"]));
        });
        Dictionary<string, string> fields = new Dictionary<string, string> { { "name", "Ann & Bo" }, { "lap", "3" } };

        IvyHttpHelper.Instance.MakeRequest(url + "score", replies.Add, fields);
        IvyHttpHelper.Instance.MakeRequest(url + "fail", replies.Add, fields);
        // This port was freed by FreeUrl and nothing listens on it, so this request fails to
        // connect.
        IvyHttpHelper.Instance.MakeRequest(unreachable, replies.Add, fields);
        Assert.True(Host.RunUntil(() => replies.Count == 3));

        Assert.Equal(2, replies.Count(r => r == null));
        Assert.Contains("POST application/x-www-form-urlencoded Ann & Bo/3", replies);
    }
}
