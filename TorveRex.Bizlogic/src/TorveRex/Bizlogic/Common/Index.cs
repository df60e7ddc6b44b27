/*
 * Hosts the Nancy endpoints for the signing component and owns its EpSignatureApi instance. The
 * constructor registers two GET routes: one streams embedded resources under "generic/", and one
 * serves files from disk after IsServablePath checks them. It then builds the API from BasicDB
 * settings with a CSToolOutImpl for file output. POST /common/doAction takes the request JSON,
 * either as the raw body or as the multipart "params" part, and returns whatever api.doAction
 * returns. Errors become an HTTP 500. BatchSign forwards to the same API instance and rethrows
 * after logging.
 */
#region 命名空间

using TorveRex.Bizlogic.@global;
using EpSignature.epsignature.api;
using Nancy;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

#endregion 命名空间

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// 送P章后端点
    /// </summary>
    public class Index : NancyModule
    {
        /// <summary>
        /// 送P后端核心处理类
        /// </summary>
        private EpSignatureApi api = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Index()
        {
            #region 函数声明

            Get("generic/{path*}", parameters =>
            {
                string path = parameters.path;
                // Slashes become dots to match embedded resource naming. For example, "js/app.js"
                // becomes "EpSignature.Resources.generic.js.app.js".
                string resourcePath = "EpSignature.Resources.generic." + path.Replace('/', '.');

#pragma warning disable CS0618 // 类型或成员已过时
                return Response.FromStream(EpSignatureApi.getResource(resourcePath), MimeTypes.GetMimeType(resourcePath));
#pragma warning restore CS0618 // 类型或成员已过时
            });

            Get("/{filename*}", parameters =>
            {
                string path = Request.Path;
                // Percent-escapes are decoded before the check, so IsServablePath sees the same
                // text that AsFile is given.
                path = Uri.UnescapeDataString(path);
                // Substring(1) removes the leading "/" of the request path, leaving a path
                // relative to the application base directory.
                if (!IsServablePath(path.Substring(1)))
                {
                    return HttpStatusCode.NotFound;
                }
                return Response.AsFile(path.Substring(1

                    ));
            });

            #endregion 函数声明

            CSToolOutImpl cout = new CSToolOutImpl(BasicDB.Instance.AppKey, BasicDB.Instance.AppSecret);

            // The doAction route registered below reads this field when requests arrive.
            api = new EpSignatureApi(BasicDB.Instance.MP_ServerURL, BasicDB.Instance.AppKey, cout);
            EpSignatureApi.setPlatFormConfig(BasicDB.Instance.AppKey, BasicDB.Instance.AppSecret);
            // Pre-sign validation is only ever switched on here; when the setting is false,
            // setIsPreSignValid is not called at all.
            if (BasicDB.Instance.IsPreSignValid)
            {
                EpSignatureApi.setIsPreSignValid(true);
            }

            Post("/common/doAction", parameters =>
            {
                try
                {
                    //获取参数
                    Regex re = new Regex(@"^multipart/form-data;\s*boundary=(.*)$", RegexOptions.IgnoreCase);
                    Stream stream = null;
                    if (re.IsMatch(Request.Headers.ContentType))
                    {
                        var boundary = re.Match(Request.Headers.ContentType).Groups[1].Value;//分隔符
                        HttpMultipart multi = new HttpMultipart(Request.Body, boundary);
                        // First throws if no part is named "params". The catch below turns that
                        // into a 500.
                        stream = multi.GetBoundaries().First(b => b.Name.Equals("params")).Value;
                    }
                    else
                    {
                        stream = Request.Body;
                    }
                    string content = new StreamReader(stream).ReadToEnd();
                    Console.WriteLine("doAction:收到：{0}", content);

                    return api.doAction(content);
                }
                catch (Exception E)
                {
                    Console.WriteLine("Error!!!!!! {0}", E.Message);
                    // Any failure, including a parse error or an exception from doAction, gives an
                    // empty 500 with only the message written to the console.
                    return System.Net.HttpStatusCode.InternalServerError;
                }
            });
        }

        /// <summary>
        /// Resolves the relative path against the base directory and accepts it only if the full
        /// path lies under the base directory itself or under one of the four TBContext folders.
        /// Relative folders are also resolved against the base directory. For example,
        /// "pdf/../../x.txt" normalizes to a path outside every base, so the result is false.
        /// </summary>
        private static bool IsServablePath(string relativePath)
        {
            try
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                string fullPath = Path.GetFullPath(Path.Combine(root, relativePath));
                string[] bases = { root, TBContext.Instance.PDF_SPACE, TBContext.Instance.TEMP_SPACE, TBContext.Instance.TEMP_SPACE_2, TBContext.Instance.Area };
                foreach (string b in bases)
                {
                    if (string.IsNullOrEmpty(b)) continue;
                    // A single trailing separator is forced onto each base, so base "pdf" accepts
                    // "pdf\a.pdf" but not "pdfOld\a.pdf". The comparison ignores case.
                    string baseFull = Path.GetFullPath(Path.Combine(root, b)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase)) return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Invalid path characters, or any other exception from path resolution, mean the
                // path is not served.
                return false;
            }
        }

        public void BatchSign(List<string> baseReqs)
        {
            try
            {
                // When the API was never created, the call silently does nothing.
                if (api != null)
                {
                    api.BatchSign(baseReqs);
                }
            }
            catch (Exception E)
            {
                Golobal.Log.Error(E.ToString());
                throw E;
            }
        }
    }
}
