using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Security.Tests.TBToolLevelUpToolPart
{
    /// <summary>
    /// Stand-in for the update server (zwzblinkRest) on 127.0.0.1. DownloadApkNew answers with a package
    /// address on this server named after the request's versionNo and appVersion; /files/NAME serves
    /// the bytes of "package NAME". Every request's method and path is kept in Requests.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public readonly string RestUrl;

        public UpdateServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string root = "http://127.0.0.1:" + port + "/";
            RestUrl = root + "zwzblinkRest/app/rest/v2/";
            listener.Prefixes.Add(root);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                HttpListenerRequest req = ctx.Request;
                Requests.Enqueue(req.HttpMethod + " " + req.Url.AbsolutePath);
                byte[] body;
                if (req.Url.AbsolutePath.EndsWith("/UploadAndDownRest/DownloadApkNew") && req.HttpMethod == "POST")
                {
                    string name = req.QueryString["versionNo"] + "_" + req.QueryString["appVersion"] + ".msi";
                    string url = "http://" + req.Url.Authority + "/files/" + name;
                    body = Encoding.UTF8.GetBytes("{\"State\":\"OK\",\"Data\":{\"Attrs\":{\"DownLoadUrl\":\"" + url + "\"}}}");
                }
                else if (req.Url.AbsolutePath.StartsWith("/files/") && req.HttpMethod == "GET")
                {
                    body = PackageBytes(Path.GetFileName(req.Url.AbsolutePath));
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                    body = new byte[0];
                }
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        public static byte[] PackageBytes(string name)
        {
            return Encoding.UTF8.GetBytes("package " + name);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// An AppDomain whose App.config sets appSettings RestUrl, as the updater's config would: the
    /// settings of the test's own domain are read-only.
    /// </summary>
    public sealed class ConfiguredDomain : IDisposable
    {
        private readonly AppDomain domain;
        private readonly string configFile = Path.Combine(Path.GetTempPath(), "TBToolLevelUpTool_" + Guid.NewGuid().ToString("N") + ".config");

        public ConfiguredDomain(string restUrl)
        {
            File.WriteAllText(configFile, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"RestUrl\" value=\"" + restUrl + "\" /></appSettings></configuration>");
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile };
            domain = AppDomain.CreateDomain("TBToolLevelUpTool", null, setup);
        }

        public T Create<T>() where T : MarshalByRefObject
        {
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            File.Delete(configFile);
        }
    }
}
