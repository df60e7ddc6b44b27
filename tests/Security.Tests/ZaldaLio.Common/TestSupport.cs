using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Security.Tests.ZaldaLioCommon
{
    /// <summary>Helpers for the ZaldaLio.Common tests: settings, a UI thread, a local HTTP stand-in.</summary>
    internal static class TestSupport
    {
        /// <summary>Port of the error-report service stand-in (ZTBTools_ErrorInfo_Url in the test App.config).</summary>
        public const int ErrorServicePort = 18802;

        /// <summary>
        /// Runs <paramref name="body"/> and then puts back the process's configuration system:
        /// under Mono, making a SOAP client (System.Web.Services) switches ConfigurationManager to
        /// the web configuration, after which appSettings read empty for every later test.
        /// </summary>
        public static void KeepingConfiguration(Action body)
        {
            var field = typeof(System.Configuration.ConfigurationManager).GetField("configSystem",
                            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                        ?? typeof(System.Configuration.ConfigurationManager).GetField("s_configSystem",
                            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object saved = field?.GetValue(null);
            try { body(); }
            finally { if (field != null) field.SetValue(null, saved); }
        }

        /// <summary>
        /// Gives the process back the client configuration system (the test assembly's App.config)
        /// where an earlier test left Mono's web configuration in its place.
        /// </summary>
        public static void UseClientConfiguration()
        {
            var field = typeof(System.Configuration.ConfigurationManager).GetField("configSystem",
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            Type client = typeof(System.Configuration.ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
            if (field != null && client != null && !client.IsInstanceOfType(field.GetValue(null)))
                field.SetValue(null, Activator.CreateInstance(client, true));
        }

        /// <summary>Runs <paramref name="body"/> on an STA thread (Windows Forms) and rethrows its failure.</summary>
        public static void RunOnSta(Action body)
        {
            Exception failure = null;
            var t = new Thread(() =>
            {
                try { body(); }
                catch (Exception ex) { failure = ex; }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            if (!t.Join(TimeSpan.FromSeconds(60))) throw new TimeoutException("UI thread did not finish");
            if (failure != null) throw new Exception("UI thread failed", failure);
        }

        /// <summary>A free TCP port on 127.0.0.1.</summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Serves one path prefix on 127.0.0.1 until disposed; each request body is handed to
        /// <paramref name="handler"/>, which returns the response text.
        /// </summary>
        public static IDisposable Serve(int port, Func<HttpListenerRequest, string, string> handler, string contentType)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var worker = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch { return; }
                    string body;
                    using (var r = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding ?? Encoding.UTF8))
                        body = r.ReadToEnd();
                    string answer;
                    try { answer = handler(ctx.Request, body.TrimStart('\ufeff')); }
                    catch (Exception ex) { answer = ex.Message; ctx.Response.StatusCode = 500; }
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    ctx.Response.ContentType = contentType;
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.OutputStream.Close();
                }
            }) { IsBackground = true };
            worker.Start();
            return new Stopper(listener);
        }

        private sealed class Stopper : IDisposable
        {
            private readonly HttpListener l;
            public Stopper(HttpListener l) { this.l = l; }
            public void Dispose() { try { l.Stop(); l.Close(); } catch { } }
        }
    }
}
