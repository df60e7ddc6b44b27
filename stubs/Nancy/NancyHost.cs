// Stand-in for Nancy's self-host (Nancy.Hosting.Self.NancyHost), which is not served here: it hands
// the requests on to HttpListener on the given address, builds the application's modules (every
// NancyModule subclass in the loaded assemblies) for each request, runs the most specific matching
// route, and serves the static folders that the application's bootstrapper names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;

namespace Nancy.Hosting.Self
{
    public class NancyHost : IDisposable
    {
        private readonly Uri[] m_BaseUris;
        private HttpListener m_Listener;

        public NancyHost(params Uri[] baseUris)
        {
            m_BaseUris = baseUris;
        }

        public void Start()
        {
            m_Listener = new HttpListener();
            foreach (Uri uri in m_BaseUris)
            {
                string prefix = uri.ToString();
                m_Listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            }
            m_Listener.Start();
            Thread loop = new Thread(Listen) { IsBackground = true, Name = "NancyHost" };
            loop.Start();
        }

        public void Stop()
        {
            if (m_Listener != null)
            {
                m_Listener.Close();
                m_Listener = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Listen()
        {
            HttpListener listener = m_Listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private static IEnumerable<Type> Types(Type baseType)
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                catch (Exception) { continue; }
                foreach (Type t in types)
                    if (!t.IsAbstract && baseType.IsAssignableFrom(t) && t != baseType && t.GetConstructor(Type.EmptyTypes) != null)
                        yield return t;
            }
        }

        private static void Handle(HttpListenerContext ctx)
        {
            Response response;
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                foreach (string key in ctx.Request.Headers.AllKeys)
                    headers[key] = ctx.Request.Headers[key];
                Request request = new Request(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, headers,
                    ctx.Request.InputStream, ctx.Request.RemoteEndPoint.Address.ToString());
                response = Dispatch(request);
            }
            catch (Exception e)
            {
                response = new Response { StatusCode = HttpStatusCode.InternalServerError };
                string text = e.ToString();
                response.Contents = s => { byte[] b = System.Text.Encoding.UTF8.GetBytes(text); s.Write(b, 0, b.Length); };
            }
            try
            {
                ctx.Response.StatusCode = (int)response.StatusCode;
                foreach (KeyValuePair<string, string> h in response.Headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        response.ContentType = h.Value;
                    else
                        ctx.Response.Headers[h.Key] = h.Value;
                }
                ctx.Response.ContentType = response.ContentType;
                response.Contents(ctx.Response.OutputStream);
            }
            catch (Exception)
            {
            }
            finally
            {
                try { ctx.Response.Close(); } catch (Exception) { }
            }
        }

        /// <summary>Static folders first, then the most specific route of all modules for the method.</summary>
        private static Response Dispatch(Request request)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            Type bootType = Types(typeof(DefaultNancyBootstrapper)).FirstOrDefault();
            DefaultNancyBootstrapper boot = bootType != null ? (DefaultNancyBootstrapper)Activator.CreateInstance(bootType) : new DefaultNancyBootstrapper();
            if (request.Method == "GET")
            {
                foreach (Func<Request, string, Response> convention in boot.Conventions.StaticContentsConventions)
                {
                    Response file = convention(request, root);
                    if (file != null) return file;
                }
            }

            NancyModule bestModule = null;
            Route best = null;
            DynamicDictionary bestParams = null;
            int bestScore = -1;
            bool pathKnown = false;
            foreach (Type t in Types(typeof(NancyModule)))
            {
                NancyModule module = (NancyModule)Activator.CreateInstance(t);
                foreach (Route route in module.Routes)
                {
                    DynamicDictionary p = new DynamicDictionary();
                    int score;
                    if (!route.TryMatch(request.Path, p, out score)) continue;
                    pathKnown = true;
                    if (!string.Equals(route.Method, request.Method, StringComparison.OrdinalIgnoreCase)) continue;
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = route;
                        bestModule = module;
                        bestParams = p;
                    }
                }
            }
            if (best == null)
                return pathKnown ? HttpStatusCode.MethodNotAllowed : HttpStatusCode.NotFound;
            bestModule.Request = request;
            return Response.From(best.Action(bestParams));
        }
    }
}
