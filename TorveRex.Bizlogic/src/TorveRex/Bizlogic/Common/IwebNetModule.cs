/*
 * Adds the WebNET HTTP endpoints, but only when iWebNet.exe is not present beside the application;
 * otherwise the constructor registers no routes at all. POST "/" validates the request and
 * deserializes a TBFileCAQuery. It then loads the area-specific WebNetBiz by type name, runs it on
 * the query, and returns the serialized query. POST "/zzcallback" saves a signed PDF when that
 * feature is enabled. GET "/" reports the CA type and the current time. OPTIONS "/" answers CORS
 * preflight requests. Errors in the POST "/" and GET routes are sent back as the exception message
 * inside a normal GenResponse body.
 */
using NorvoBex.TBFile;
using TorveRex.Bizlogic.Entities;
using Nancy;
using Newtonsoft.Json.Converters;
using System;
using System.IO;
using System.Windows.Forms;

namespace TorveRex.Bizlogic.Common
{
    public class IwebNetModule : NancyModule
    {
        public IwebNetModule()
        {
            if (File.Exists(Application.StartupPath + "\\iWebNet.exe"))
                return;         //工具版不需要WebNET

            Post("/", p =>
            {
                try
                {
                    WebNetBiz.IsVaildateRequest(Request);
                    string strInput = WebNetBiz.ParseInput(Request.Body);
                    TBFileCAQuery jsonReq = null;

                    jsonReq = Newtonsoft.Json.JsonConvert.DeserializeObject<TBFileCAQuery>(strInput);

                    // The implementation is chosen by area. For example, SoftWareArea "X" resolves
                    // "TorveRex.Bizlogic.X.WebNetBiz".
                    WebNetBiz biz = TBContext.Instance.GetExtType<WebNetBiz>("TorveRex.Bizlogic." + @global.BasicDB.Instance.SoftWareArea + ".WebNetBiz", null);

                    biz.HandleRequest(jsonReq);

                    // The response is the same query object serialized after HandleRequest has run
                    // on it.
                    return WebNetBiz.GenResponse(Newtonsoft.Json.JsonConvert.SerializeObject(jsonReq));
                }
                catch (Exception e)
                {
                    return WebNetBiz.GenResponse(e.Message);
                }
            });

            Post("/zzcallback", p =>
            {
                try
                {
                    // When the feature is off, the callback is accepted but ignored, and still
                    // answers with an empty string.
                    if (@global.BasicDB.Instance.EnableZZAfterSign)
                    {
                        WebNetBiz.IsVaildateRequest(Request);
                        string strInput = WebNetBiz.ParseInput(Request.Body);
                        ZzcallbackEntity zzcb = null;

                        zzcb = Newtonsoft.Json.JsonConvert.DeserializeObject<ZzcallbackEntity>(strInput);

                        // Only the first document is used. A seal count of "2" marks it as
                        // CA-signed, while "0" does not. An empty document list throws and ends in
                        // the catch.
                        bool isCA = Convert.ToInt32(zzcb.document[0].fileTotalSealCount) > 0;
                        // The saved PDF is identified by the awaiting file's name without its
                        // extension; for example, "contract.pdf" becomes "contract".
                        string name = Path.GetFileNameWithoutExtension(zzcb.document[0].awaitingSignatureFileName);

                        TBContext.Instance.ProjectFileInfo.SaveZZSignedPDF(name, isCA);
                    }

                    return "";
                }
                catch (Exception)
                {
                    // Failures are swallowed, so the caller always receives an empty string
                    // whether or not the save worked.
                    return "";
                }
            });

            Get("/", p =>
            {
                try
                {
                    WebNetBiz.IsVaildateRequest(Request);
                    // DateTime.Now is formatted with the current culture, so the "t" value's
                    // format depends on the machine's settings.
                    return WebNetBiz.GenResponse("{\"CAType\":\"" + iWebContext.Instance.Cabase.CAType() + "\",\"t\":\"" + DateTime.Now + "\"}");
                }
                catch (Exception e)
                {
                    return WebNetBiz.GenResponse(e.Message);
                }
            });

            // The CORS preflight reply allows any origin and caches the permission for 3600
            // seconds.
            Options("/", p =>
            {
                Nancy.Response rep = new Nancy.Response();

                rep.Headers.Add("Access-Control-Allow-Origin", "*");
                rep.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS");
                rep.Headers.Add("Access-Control-Max-Age", "3600");
                rep.Headers.Add("Access-Control-Allow-Headers", "Origin, X-Requested-With, Content-Type, Accept, Authorization, FOO");
                rep.Headers.Add("Content-Type", "application/json");
                rep.StatusCode = HttpStatusCode.OK;
                return rep;
            });
        }
    }
}
