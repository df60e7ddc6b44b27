// The maker's e-seal library EpSignature (EpSignatureApi), which no part holds: only the members that
// 019 and 018 call, written from their calls. The inspections do real work on the file: the seals are
// the PDF's signature fields (read with iTextSharp.LGPLv2.Core) and keywords are found in the page
// text (PdfPig). The signing calls and the seal merge need the seal engine, whose format is not in
// the parts, and throw; the viewer page's resources are not here either (null).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using EpSignature.epsignature.bean;
using EpSignature.epsignature.bean.exceptions;
using EpSignature.epsignature.bean.req;
using iTextSharp.text.pdf;
using UglyToad.PdfPig.Content;

namespace EpSignature.epsignature.api
{
    public class EpSignatureApi
    {
        private static string s_AppKey;
        private static string s_AppSecret;
        private static bool s_PreSignValid;
        private readonly string m_ServerUrl;
        private readonly string m_AppKey;
        private readonly DefaultOutImpl m_Out;

        public EpSignatureApi(string serverUrl, string appKey, DefaultOutImpl outImpl)
        {
            m_ServerUrl = serverUrl;
            m_AppKey = appKey;
            m_Out = outImpl;
        }

        public static byte[] WXMerge(byte[] pdf, List<string> signatures)
        {
            throw new NotSupportedException("EpSignature's seal merge (WXMerge) is not in the parts.");
        }

        public static void setPlatFormConfig(string appKey, string appSecret)
        {
            s_AppKey = appKey;
            s_AppSecret = appSecret;
        }

        public static void setIsPreSignValid(bool value)
        {
            s_PreSignValid = value;
        }

        /// <summary>A resource of the SDK's viewer page ("EpSignature.Resources.generic.…"); null when it is not in the SDK.</summary>
        public static Stream getResource(string resourcePath)
        {
            return typeof(EpSignatureApi).Assembly.GetManifestResourceStream(resourcePath);
        }

        /// <summary>
        /// An action of the viewer page, as JSON {"action":…,…}. The actions drive the vendor's seal
        /// engine, which is not here: the answer says so and names the action.
        /// </summary>
        public string doAction(string content)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            Dictionary<string, object> req = json.Deserialize<Dictionary<string, object>>(content);
            object action;
            req.TryGetValue("action", out action);
            return json.Serialize(new Dictionary<string, object>
            {
                { "success", false },
                { "action", action },
                { "message", "EpSignature: the seal engine is not installed" }
            });
        }

        public void BatchSign(List<string> baseReqs)
        {
            throw new SignatureException("EpSignature: the seal engine is not installed");
        }

        public static FileStream pdfSignInfoByPosWithFileStream(string pdfPath, string signData, string context, List<MultiPageWithUnfxiedPosSignReq.Position> posList, Dictionary<string, object> options)
        {
            throw new SignatureException("EpSignature: the seal engine is not installed");
        }

        public static FileStream pdfSignInfoByPosWithFileStream(string pdfPath, string signImg, string signData, string context, MultiPageSignReq.Position position, Dictionary<string, object> options)
        {
            throw new SignatureException("EpSignature: the seal engine is not installed");
        }

        public static FileStream pdfSignByKeywordWithFileStream(string pdfPath, string signImg, string signData, string context, string keyWord, Dictionary<string, object> options)
        {
            throw new SignatureException("EpSignature: the seal engine is not installed");
        }

        /// <summary>
        /// Where the keywords stand: {"data":[{"keyword":…,"positions":[{"page","x","y","pagewidth","pageheight"}]}]},
        /// x/y the centre of the hit in points from the page's lower left corner.
        /// </summary>
        public static string getKeyWordPositions(string pdfPath, List<string> keyWords)
        {
            return getKeyWordPositions(pdfPath, keyWords, null);
        }

        public static string getKeyWordPositions(string pdfPath, List<string> keyWords, List<PageRange> pageRanges)
        {
            List<object> data = new List<object>();
            Dictionary<string, List<object>> hits = keyWords.ToDictionary(k => k, k => new List<object>());
            using (UglyToad.PdfPig.PdfDocument doc = UglyToad.PdfPig.PdfDocument.Open(pdfPath))
            {
                foreach (Page page in doc.GetPages())
                {
                    if (pageRanges != null && !pageRanges.Any(r => page.Number >= r.start && page.Number <= r.end))
                        continue;
                    IReadOnlyList<Letter> letters = page.Letters;
                    StringBuilder pageTextBuilder = new StringBuilder();
                    List<int> owner = new List<int>();
                    for (int i = 0; i < letters.Count; i++)
                    {
                        pageTextBuilder.Append(letters[i].Value);
                        for (int k = 0; k < letters[i].Value.Length; k++) owner.Add(i);
                    }
                    string pageText = pageTextBuilder.ToString();
                    foreach (string keyWord in keyWords)
                    {
                        if (string.IsNullOrEmpty(keyWord)) continue;
                        for (int at = pageText.IndexOf(keyWord, StringComparison.Ordinal); at >= 0; at = pageText.IndexOf(keyWord, at + keyWord.Length, StringComparison.Ordinal))
                        {
                            var box = Enumerable.Range(owner[at], owner[at + keyWord.Length - 1] - owner[at] + 1).Select(i => letters[i].GlyphRectangle).ToList();
                            double x = (box.Min(b => b.Left) + box.Max(b => b.Right)) / 2, y = (box.Min(b => b.Bottom) + box.Max(b => b.Top)) / 2;
                            hits[keyWord].Add(new Dictionary<string, string>
                            {
                                { "page", page.Number.ToString() }, { "x", x.ToString("0.##") }, { "y", y.ToString("0.##") },
                                { "pagewidth", page.Width.ToString("0.##") }, { "pageheight", page.Height.ToString("0.##") }
                            });
                        }
                    }
                }
            }
            foreach (string keyWord in keyWords)
                data.Add(new Dictionary<string, object> { { "keyword", keyWord }, { "positions", hits[keyWord] } });
            return new JavaScriptSerializer().Serialize(new Dictionary<string, object> { { "data", data } });
        }

        private class Seal
        {
            public string Name;
            public int Page;
            public float X;
            public float Y;
        }

        private static List<Seal> Seals(string pdfPath)
        {
            List<Seal> seals = new List<Seal>();
            PdfReader reader = new PdfReader(pdfPath);
            try
            {
                AcroFields fields = reader.AcroFields;
                foreach (string name in fields.GetSignatureNames())
                {
                    float[] pos = fields.GetFieldPositions(name);
                    if (pos == null || pos.Length < 5)
                        seals.Add(new Seal { Name = name });
                    else
                        for (int i = 0; i + 4 < pos.Length; i += 5)
                            seals.Add(new Seal { Name = name, Page = (int)pos[i], X = (pos[i + 1] + pos[i + 3]) / 2, Y = (pos[i + 2] + pos[i + 4]) / 2 });
                }
            }
            finally
            {
                reader.Close();
            }
            return seals;
        }

        /// <summary>The seals of the file: [{"name","pos":{"page","x","y"}}], x/y the centre of the seal.</summary>
        public static string getSignInfoList(string pdfPath)
        {
            List<object> sealList = Seals(pdfPath).Select(s => (object)new Dictionary<string, object>
            {
                { "name", s.Name },
                { "pos", new Dictionary<string, string> { { "page", s.Page.ToString() }, { "x", s.X.ToString("0.##") }, { "y", s.Y.ToString("0.##") } } }
            }).ToList();
            return new JavaScriptSerializer().Serialize(sealList);
        }

        /// <summary>Seals per page: page number → count.</summary>
        public static Dictionary<int, int> inspectSealCountByPage(string pdfPath)
        {
            return Seals(pdfPath).GroupBy(s => s.Page).ToDictionary(g => g.Key, g => g.Count());
        }

        public static bool pdfHasSeal(string pdfPath)
        {
            return Seals(pdfPath).Count > 0;
        }

        /// <summary>
        /// Checks every seal of the file: {"result":0 when all verify and there is at least one,
        /// "count","signatures":[{"name","valid","wholeDocument"}]}.
        /// </summary>
        public static string verifyValidOfPDFSeal(string pdfPath)
        {
            List<object> results = new List<object>();
            bool ok = true;
            PdfReader reader = new PdfReader(pdfPath);
            try
            {
                AcroFields fields = reader.AcroFields;
                foreach (string name in fields.GetSignatureNames())
                {
                    bool valid;
                    try { valid = fields.VerifySignature(name).Verify(); }
                    catch (Exception) { valid = false; }
                    ok &= valid;
                    results.Add(new Dictionary<string, object> { { "name", name }, { "valid", valid }, { "wholeDocument", fields.SignatureCoversWholeDocument(name) } });
                }
            }
            finally
            {
                reader.Close();
            }
            return new JavaScriptSerializer().Serialize(new Dictionary<string, object>
            {
                { "result", ok && results.Count > 0 ? 0 : -1 }, { "count", results.Count }, { "signatures", results }
            });
        }


        #region The bid-file page (TorveRex.UI.GenBiaoShu / 024's GenTouBiaoFile)
        /// <summary>The number of seals in the file.</summary>
        public static int getPdfSealCount(string pdfPath)
        {
            return Seals(pdfPath).Count;
        }
        #endregion
    }
}
