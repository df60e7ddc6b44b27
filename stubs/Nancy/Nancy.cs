// Stand-in for the web framework Nancy (NancyModule, Request, Response, HttpStatusCode, MimeTypes,
// HttpMultipart, DefaultNancyBootstrapper, NancyConventions), which is not served here. Written from
// 019's calls (TorveRex.Bizlogic.Common.Index, IwebNetModule, CustomBootstrapper, WebNetBiz): modules
// declare routes with Get/Post/Options("pattern", handler); "{name}" captures one segment, "{name*}"
// the rest of the path; the handler's answer (a Response, a string, a status code) is written back.
// The self-host (Nancy.Hosting.Self.NancyHost) hands the requests on to HttpListener.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Nancy
{
    public enum HttpStatusCode
    {
        OK = 200,
        NoContent = 204,
        BadRequest = 400,
        Forbidden = 403,
        NotFound = 404,
        MethodNotAllowed = 405,
        InternalServerError = 500
    }

    /// <summary>The captured route values, read as <c>parameters.name</c>; a missing one reads as null.</summary>
    public class DynamicDictionary : DynamicObject
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string name]
        {
            get { object v; return m_Values.TryGetValue(name, out v) ? v : null; }
            set { m_Values[name] = value; }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }
    }

    public class RequestHeaders
    {
        private readonly Dictionary<string, string> m_Headers;

        public RequestHeaders(Dictionary<string, string> headers)
        {
            m_Headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
        }

        public string this[string name]
        {
            get { string v; return m_Headers.TryGetValue(name, out v) ? v : null; }
        }

        public string ContentType
        {
            get { return this["Content-Type"] ?? ""; }
        }
    }

    public class Request
    {
        public Request(string method, string path, Dictionary<string, string> headers, Stream body, string userHostAddress)
        {
            Method = method;
            Path = path;
            Headers = new RequestHeaders(headers);
            Body = body;
            UserHostAddress = userHostAddress;
        }

        public string Method { get; private set; }
        public string Path { get; private set; }
        public RequestHeaders Headers { get; private set; }
        public Stream Body { get; private set; }
        public string UserHostAddress { get; private set; }
    }

    public class Response
    {
        public Response()
        {
            StatusCode = HttpStatusCode.OK;
            ContentType = "text/html";
            Headers = new Dictionary<string, string>();
            Contents = s => { };
        }

        public HttpStatusCode StatusCode { get; set; }
        public string ContentType { get; set; }
        public IDictionary<string, string> Headers { get; set; }
        public Action<Stream> Contents { get; set; }

        public static implicit operator Response(string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body ?? "");
            return new Response { ContentType = "text/html; charset=utf-8", Contents = s => s.Write(data, 0, data.Length) };
        }

        public static implicit operator Response(HttpStatusCode code)
        {
            return new Response { StatusCode = code };
        }

        /// <summary>A handler's answer as a response: a Response, text, or a (Nancy or System.Net) status code.</summary>
        public static Response From(object result)
        {
            if (result == null) return new Response();
            if (result is Response) return (Response)result;
            if (result is string) return (string)result;
            if (result is HttpStatusCode) return (HttpStatusCode)result;
            if (result is System.Net.HttpStatusCode || result is int)
                return new Response { StatusCode = (HttpStatusCode)Convert.ToInt32(result) };
            return result.ToString();
        }
    }

    /// <summary>The module's <c>Response</c> helper: files and streams as responses.</summary>
    public class ResponseFormatter
    {
        private readonly string m_RootPath;

        public ResponseFormatter(string rootPath)
        {
            m_RootPath = rootPath;
        }

        public Response FromStream(Stream stream, string contentType)
        {
            if (stream == null) return HttpStatusCode.NotFound;
            return new Response
            {
                ContentType = contentType,
                Contents = s => { using (stream) stream.CopyTo(s); }
            };
        }

        /// <summary>A file under the root folder; 404 when it is not there.</summary>
        public Response AsFile(string applicationRelativeFilePath)
        {
            string full = Path.Combine(m_RootPath, applicationRelativeFilePath);
            if (!File.Exists(full)) return HttpStatusCode.NotFound;
            return new Response
            {
                ContentType = MimeTypes.GetMimeType(full),
                Contents = s => { using (FileStream fs = File.OpenRead(full)) fs.CopyTo(s); }
            };
        }
    }

    public static class MimeTypes
    {
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html" }, { ".htm", "text/html" }, { ".js", "application/javascript" },
            { ".css", "text/css" }, { ".json", "application/json" }, { ".pdf", "application/pdf" },
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" },
            { ".svg", "image/svg+xml" }, { ".txt", "text/plain" }, { ".xml", "application/xml" },
            { ".woff", "font/woff" }, { ".woff2", "font/woff2" }, { ".ttf", "font/ttf" }, { ".ofd", "application/ofd" }
        };

        public static string GetMimeType(string fileName)
        {
            string type;
            return Types.TryGetValue(Path.GetExtension(fileName ?? "") ?? "", out type) ? type : "application/octet-stream";
        }
    }

    public class HttpMultipartBoundary
    {
        public string Name { get; set; }
        public string Filename { get; set; }
        public string ContentType { get; set; }
        public Stream Value { get; set; }
    }

    /// <summary>The parts of a multipart/form-data body.</summary>
    public class HttpMultipart
    {
        private readonly Stream m_Body;
        private readonly string m_Boundary;

        public HttpMultipart(Stream requestStream, string boundary)
        {
            m_Body = requestStream;
            m_Boundary = boundary.Trim('"');
        }

        public IEnumerable<HttpMultipartBoundary> GetBoundaries()
        {
            MemoryStream ms = new MemoryStream();
            m_Body.CopyTo(ms);
            byte[] data = ms.ToArray();
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + m_Boundary);
            List<int> starts = new List<int>();
            for (int i = IndexOf(data, delimiter, 0); i >= 0; i = IndexOf(data, delimiter, i + delimiter.Length))
                starts.Add(i);
            List<HttpMultipartBoundary> parts = new List<HttpMultipartBoundary>();
            for (int k = 0; k + 1 < starts.Count; k++)
            {
                int begin = starts[k] + delimiter.Length + 2;            // past "\r\n"
                int end = starts[k + 1] - 2;                             // before "\r\n"
                int headerEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), begin);
                if (headerEnd < 0 || headerEnd > end) continue;
                string headers = Encoding.UTF8.GetString(data, begin, headerEnd - begin);
                HttpMultipartBoundary part = new HttpMultipartBoundary();
                Match name = Regex.Match(headers, "name=\"([^\"]*)\"");
                Match file = Regex.Match(headers, "filename=\"([^\"]*)\"");
                Match type = Regex.Match(headers, @"Content-Type:\s*(\S+)", RegexOptions.IgnoreCase);
                part.Name = name.Success ? name.Groups[1].Value : "";
                part.Filename = file.Success ? file.Groups[1].Value : null;
                part.ContentType = type.Success ? type.Groups[1].Value : null;
                int valueStart = headerEnd + 4;
                part.Value = new MemoryStream(data, valueStart, Math.Max(0, end - valueStart), false);
                parts.Add(part);
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }

    /// <summary>One route of a module: method, pattern and handler.</summary>
    public class Route
    {
        public string Method { get; set; }
        public string Pattern { get; set; }
        public Func<dynamic, object> Action { get; set; }

        /// <summary>
        /// Matches a path against the pattern and fills the captures; the score ranks literal
        /// segments above captures and captures above a greedy rest, as the most specific route wins.
        /// </summary>
        public bool TryMatch(string path, DynamicDictionary parameters, out int score)
        {
            score = 0;
            string[] pat = Pattern.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] seg = path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            for (; i < pat.Length; i++)
            {
                Match cap = Regex.Match(pat[i], @"^\{(\w+)(\*?)\}$");
                if (cap.Success && cap.Groups[2].Value == "*")
                {
                    if (i >= seg.Length) return false;
                    parameters[cap.Groups[1].Value] = string.Join("/", seg.Skip(i).Select(Uri.UnescapeDataString));
                    score += 1;
                    return true;
                }
                if (i >= seg.Length) return false;
                if (cap.Success)
                {
                    parameters[cap.Groups[1].Value] = Uri.UnescapeDataString(seg[i]);
                    score += 100;
                }
                else if (string.Equals(pat[i], seg[i], StringComparison.OrdinalIgnoreCase))
                    score += 10000;
                else
                    return false;
            }
            return i == seg.Length;
        }
    }

    public abstract class NancyModule
    {
        private readonly List<Route> m_Routes = new List<Route>();

        protected NancyModule()
        {
            Response = new ResponseFormatter(AppDomain.CurrentDomain.BaseDirectory);
        }

        public Request Request { get; set; }
        public ResponseFormatter Response { get; set; }
        public IEnumerable<Route> Routes
        {
            get { return m_Routes; }
        }

        public void Get(string path, Func<dynamic, object> action) { Add("GET", path, action); }
        public void Post(string path, Func<dynamic, object> action) { Add("POST", path, action); }
        public void Put(string path, Func<dynamic, object> action) { Add("PUT", path, action); }
        public void Delete(string path, Func<dynamic, object> action) { Add("DELETE", path, action); }
        public void Options(string path, Func<dynamic, object> action) { Add("OPTIONS", path, action); }

        private void Add(string method, string path, Func<dynamic, object> action)
        {
            m_Routes.Add(new Route { Method = method, Pattern = path, Action = action });
        }
    }

    /// <summary>
    /// The application's start-up: a subclass found in the loaded assemblies is used by the host,
    /// and its conventions name the folders served as static content.
    /// </summary>
    public class DefaultNancyBootstrapper
    {
        private Nancy.Conventions.NancyConventions m_Conventions;

        public Nancy.Conventions.NancyConventions Conventions
        {
            get
            {
                if (m_Conventions == null)
                {
                    m_Conventions = new Nancy.Conventions.NancyConventions();
                    ConfigureConventions(m_Conventions);
                }
                return m_Conventions;
            }
        }

        protected virtual void ConfigureConventions(Nancy.Conventions.NancyConventions nancyConventions)
        {
        }
    }
}

namespace Nancy.Conventions
{
    public class NancyConventions
    {
        public NancyConventions()
        {
            StaticContentsConventions = new List<Func<Request, string, Response>>();
        }

        /// <summary>Each convention answers a request for static content, or gives null to pass.</summary>
        public IList<Func<Request, string, Response>> StaticContentsConventions { get; private set; }
    }

    public static class StaticContentConventionBuilder
    {
        /// <summary>Serves the files under the folder <paramref name="requestedPath"/> of the root path, at "/folder/…".</summary>
        public static Func<Request, string, Response> AddDirectory(string requestedPath, string contentPath = null)
        {
            string urlPrefix = "/" + (requestedPath ?? "").Trim('/', '\\') + "/";
            string folder = (contentPath ?? requestedPath ?? "").Trim('/', '\\');
            return (request, rootPath) =>
            {
                string path = Uri.UnescapeDataString(request.Path);
                if (string.IsNullOrEmpty(requestedPath) || !path.StartsWith(urlPrefix, StringComparison.OrdinalIgnoreCase))
                    return null;
                string baseDir = Path.GetFullPath(Path.Combine(rootPath, folder)) + Path.DirectorySeparatorChar;
                string file = Path.GetFullPath(Path.Combine(baseDir, path.Substring(urlPrefix.Length)));
                if (!file.StartsWith(baseDir, StringComparison.Ordinal) || !File.Exists(file))
                    return null;
                return new ResponseFormatter(rootPath).AsFile(file);
            };
        }
    }
}

namespace Nancy.Session
{
    /// <summary>The session of a request (named by CustomBootstrapper's using; sessions are not turned on).</summary>
    public interface ISession : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; set; }
    }
}

namespace Nancy.TinyIoc
{
    /// <summary>The bootstrapper's container (named by CustomBootstrapper's using; the host builds modules itself).</summary>
    public class TinyIoCContainer
    {
    }
}
