using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValvoNia.Tests
{
    /// <summary>
    /// The web stand-in, started once in this process on a free port, answering from a folder of
    /// pages that the tests write; every request of the code goes through it as a proxy.
    /// </summary>
    public static class WebFolder
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "valvonia-web-" + Guid.NewGuid().ToString("N"));

        static WebFolder()
        {
            Directory.CreateDirectory(Root);
            int port = new WebStandIn(Root).Start();
            var proxy = new WebProxy("http://127.0.0.1:" + port);
            HttpClient.DefaultProxy = proxy;
            WebRequest.DefaultWebProxy = proxy;
        }

        /// <summary>Writes FOLDER/host/path and returns its URL.</summary>
        public static string Page(string host, string path, string html)
        {
            string file = Path.Combine(Root, host, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, html);
            return "http://" + host + "/" + (path == "index.html" ? string.Empty : path);
        }
    }
}
