// Stand-in for the vendor's PDF seal SDK HxPdfSignLib.HxPdfSign (a COM library that can't be had
// here). Written from zenlanix's calls and their comments, not from the vendor's SDK: it does the PDF
// work with iTextSharp.LGPLv2.Core (signing, verifying, stamping) and PdfPig (finding keywords), and
// signs with a software certificate read from a PKCS#12 file. USB keys (key type 1, InitProject)
// answer as a machine with no key plugged in. Servers are only those whose URL the caller passes, or
// the QR server named by the setting HxQrServerUrl.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using ITextRectangle = iTextSharp.text.Rectangle;
using ITextImage = iTextSharp.text.Image;

namespace HxPdfSignLib
{
    public class HxPdfSign
    {
        // Default seal size: 40 mm, in PDF points.
        const float DefaultSealSize = 113f;

        X509Certificate sealCert;
        X509Certificate[] chain;
        AsymmetricKeyParameter privateKey;
        string keyPin;
        string lastQrUrl = "";
        readonly Dictionary<string, byte[]> seals = new Dictionary<string, byte[]>();
        readonly List<string> tempFiles = new List<string>();
        readonly JavaScriptSerializer json = new JavaScriptSerializer();

        /// <summary>
        /// Sets the seal certificate (base64 DER, may be empty) and where its private key is: key type 1
        /// is a USB key (strSkfName names its SKF library), 2 and 3 a PKCS#12 file, "path##PIN".
        /// 0 when the key is ready; -1 bad certificate, -2 no key, -3 wrong file or PIN, -4 the key
        /// does not belong to the certificate.
        /// </summary>
        public int SetCertbase64(string strCertbase64, string strSkfName, int iKeyType)
        {
            ClearKeyPin();
            sealCert = null;
            if (!string.IsNullOrEmpty(strCertbase64))
            {
                try { sealCert = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(strCertbase64)); }
                catch (Exception) { return -1; }
                if (sealCert == null) return -1;
            }
            if (iKeyType == 1)
                return InitProject(strSkfName);
            if (string.IsNullOrEmpty(strSkfName)) return -3;
            int sep = strSkfName.LastIndexOf("##", StringComparison.Ordinal);
            string file = sep < 0 ? strSkfName : strSkfName.Substring(0, sep);
            string pin = sep < 0 ? "" : strSkfName.Substring(sep + 2);
            if (!File.Exists(file)) return -3;
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            try
            {
                using (FileStream fs = File.OpenRead(file)) store.Load(fs, pin.ToCharArray());
            }
            catch (Exception) { return -3; }
            foreach (string alias in store.Aliases)
            {
                if (!store.IsKeyEntry(alias)) continue;
                X509CertificateEntry[] entries = store.GetCertificateChain(alias);
                X509Certificate[] certs = entries == null || entries.Length == 0
                    ? new[] { store.GetCertificate(alias).Certificate }
                    : entries.Select(e => e.Certificate).ToArray();
                if (sealCert != null && !sealCert.Equals(certs[0])) continue;
                sealCert = certs[0];
                chain = certs;
                privateKey = store.GetKey(alias).Key;
                keyPin = pin;
                return 0;
            }
            return sealCert != null ? -4 : -3;
        }

        /// <summary>Drops the PIN and the private key held in memory.</summary>
        public void ClearKeyPin()
        {
            keyPin = null;
            privateKey = null;
            chain = null;
        }

        /// <summary>
        /// Key mode: opens the USB key through the SKF library strIn. -1 when the library is not there,
        /// -2 when no key is plugged in (this machine has none).
        /// </summary>
        public int InitProject(string strIn)
        {
            if (string.IsNullOrEmpty(strIn)) return -1;
            bool found = File.Exists(strIn) || (Environment.GetEnvironmentVariable("PATH") ?? "")
                .Split(Path.PathSeparator).Any(d => d.Length > 0 && File.Exists(Path.Combine(d, strIn)));
            return found ? -2 : -1;
        }

        public int HxGetPageCount(string strPdfFileName)
        {
            try
            {
                PdfReader reader = new PdfReader(strPdfFileName);
                try { return reader.NumberOfPages; } finally { reader.Close(); }
            }
            catch (Exception) { return -1; }
        }

        /// <summary>Each page's "width.height" in points (pixels at 72 dpi), pages joined by ';'.</summary>
        public string GetAllPageWidth(string strFilePath)
        {
            try
            {
                PdfReader reader = new PdfReader(strFilePath);
                try
                {
                    List<string> sizes = new List<string>();
                    for (int p = 1; p <= reader.NumberOfPages; p++)
                    {
                        ITextRectangle r = reader.GetPageSizeWithRotation(p);
                        sizes.Add((int)Math.Round(r.Width) + "." + (int)Math.Round(r.Height));
                    }
                    return string.Join(";", sizes);
                }
                finally { reader.Close(); }
            }
            catch (Exception) { return ""; }
        }

        public int GetPdfSignatureCount(string strPdfFileName, string strPassword)
        {
            try
            {
                PdfReader reader = OpenReader(strPdfFileName, strPassword);
                try { return reader.AcroFields.GetSignatureNames().Count; } finally { reader.Close(); }
            }
            catch (Exception) { return -1; }
        }

        /// <summary>
        /// Finds a keyword: strPdfInfo is {"srcFile":…,"keyWord":…}. Answers
        /// {"result":0,"positions":[{"page","x","y","width","height"}]} in PDF points from the page's
        /// lower left corner, or {"result":&lt;0,"msg":…}.
        /// </summary>
        public string GetPositionByKeyWord(string strPdfInfo)
        {
            Dictionary<string, object> p;
            try { p = json.Deserialize<Dictionary<string, object>>(strPdfInfo); }
            catch (Exception) { return Answer(-1, "参数不是JSON"); }
            string file = Str(p, "srcFile"), keyWord = Str(p, "keyWord");
            if (!File.Exists(file)) return Answer(-2, "文件不存在");
            if (string.IsNullOrEmpty(keyWord)) return Answer(-1, "关键字为空");
            List<KeywordHit> hits = FindKeyword(file, keyWord);
            return json.Serialize(new Dictionary<string, object> {
                { "result", 0 },
                { "positions", hits.Select(h => new Dictionary<string, object> {
                    { "page", h.Page }, { "x", h.X }, { "y", h.Y }, { "width", h.Width }, { "height", h.Height } }).ToList() }
            });
        }

        /// <summary>
        /// Keyword seal: strParam is {"srcFile","destFile","keyWord"} with optional "index" (which
        /// find, from 0; -1 seals every find), "sealImg" (base64 PNG/JPG; else the signer's name is
        /// drawn), "sealWidth", "sealHeight", "offsetX", "offsetY", "reason", "location". The seal is
        /// centred on the keyword and signed with the certificate set by SetCertbase64, keeping
        /// earlier signatures. Answers {"result":0,"count":n,"page":…,"x":…,"y":…} or
        /// {"result":&lt;0,"msg":…}.
        /// </summary>
        public string doKeywordSign(string strParam)
        {
            Dictionary<string, object> p;
            try { p = json.Deserialize<Dictionary<string, object>>(strParam); }
            catch (Exception) { return Answer(-1, "参数不是JSON"); }
            string src = Str(p, "srcFile"), dest = Str(p, "destFile"), keyWord = Str(p, "keyWord");
            if (!File.Exists(src)) return Answer(-2, "文件不存在");
            if (string.IsNullOrEmpty(keyWord)) return Answer(-1, "关键字为空");
            if (privateKey == null) return Answer(-3, "未设置印章证书或PIN码");
            if (string.IsNullOrEmpty(dest)) dest = src;

            List<KeywordHit> hits = FindKeyword(src, keyWord);
            if (hits.Count == 0) return Answer(-4, "未找到关键字");
            int index = (int)Num(p, "index", 0);
            if (index >= hits.Count) return Answer(-4, "未找到关键字");
            List<KeywordHit> targets = index < 0 ? hits : new List<KeywordHit> { hits[index] };

            float w = Num(p, "sealWidth", DefaultSealSize), h = Num(p, "sealHeight", DefaultSealSize);
            float dx = Num(p, "offsetX", 0), dy = Num(p, "offsetY", 0);
            byte[] img = null;
            string sealImg = Str(p, "sealImg");
            if (!string.IsNullOrEmpty(sealImg))
            {
                try { img = Convert.FromBase64String(sealImg); }
                catch (FormatException) { return Answer(-1, "印章图片不是base64"); }
            }
            try
            {
                string current = src;
                foreach (KeywordHit hit in targets)
                {
                    float cx = hit.X + hit.Width / 2 + dx, cy = hit.Y + hit.Height / 2 + dy;
                    ITextRectangle rect = new ITextRectangle(cx - w / 2, cy - h / 2, cx + w / 2, cy + h / 2);
                    string next = TempFile();
                    SignFile(current, next, rect, hit.Page, img, Str(p, "reason"), Str(p, "location"));
                    current = next;
                }
                File.Copy(current, dest, true);
            }
            catch (Exception ex) { return Answer(-5, "签章失败:" + ex.Message); }
            KeywordHit first = targets[0];
            return json.Serialize(new Dictionary<string, object> {
                { "result", 0 }, { "count", targets.Count }, { "page", first.Page }, { "x", first.X }, { "y", first.Y } });
        }

        /// <summary>
        /// Signs the PDF strIn in place with the certificate set by SetCertbase64 (an invisible
        /// signature, keeping earlier ones). 0, or -1 no file, -3 no key, -5 failed.
        /// </summary>
        public int SetSignedData(string strIn)
        {
            if (!File.Exists(strIn)) return -1;
            if (privateKey == null) return -3;
            try
            {
                string tmp = TempFile();
                SignFile(strIn, tmp, null, 1, null, "", "");
                File.Copy(tmp, strIn, true);
                return 0;
            }
            catch (Exception) { return -5; }
        }

        /// <summary>
        /// Verifies the signatures of a PDF; bAll true verifies all of them, false the last one.
        /// strRetMsg is {"result":0|-1,"count":n,"signatures":[{"name","signer","valid",
        /// "wholeDocument","signDate"}]}; true when there is at least one and all checked are valid.
        /// </summary>
        public bool VerifyPdfSignature(string strFilePath, string strPassword, bool bAll, out string strRetMsg)
        {
            return Verify(strFilePath, strPassword, names => bAll ? names : names.Skip(Math.Max(0, names.Count - 1)).ToList(), null, out strRetMsg);
        }

        /// <summary>As above, for the signatures whose field name or signer CN is strSealName.</summary>
        public bool VerifyPdfSignature(string strFilePath, string strPassword, string strSealName, out string strRetMsg)
        {
            return Verify(strFilePath, strPassword, names => names, strSealName, out strRetMsg);
        }

        /// <summary>
        /// Removes every signature (field and seal) from the PDF, in place. Answers
        /// {"result":0,"removed":n} or {"result":&lt;0,"msg":…}.
        /// </summary>
        public string RemoveSignature(string p_strFileName)
        {
            if (!File.Exists(p_strFileName)) return Answer(-2, "文件不存在");
            try
            {
                PdfReader reader = new PdfReader(p_strFileName);
                IList<string> names = reader.AcroFields.GetSignatureNames();
                string tmp = TempFile();
                using (FileStream fs = new FileStream(tmp, FileMode.Create))
                {
                    PdfStamper stamper = new PdfStamper(reader, fs);
                    foreach (string name in names.ToList()) stamper.AcroFields.RemoveField(name);
                    stamper.Close();
                }
                reader.Close();
                File.Copy(tmp, p_strFileName, true);
                return json.Serialize(new Dictionary<string, object> { { "result", 0 }, { "removed", names.Count } });
            }
            catch (Exception ex) { return Answer(-5, ex.Message); }
        }

        /// <summary>
        /// Writes strText diagonally across every page, in place. The transparency argument is not
        /// used (the caller's comment marks it as put aside); the text is drawn at 30% opacity.
        /// 0, or -1 no file, -2 failed.
        /// </summary>
        public int PDFWatermark(string strFilePath, string strftransparency, string strText)
        {
            if (!File.Exists(strFilePath)) return -1;
            try
            {
                PdfReader reader = new PdfReader(strFilePath);
                string tmp = TempFile();
                using (FileStream fs = new FileStream(tmp, FileMode.Create))
                {
                    PdfStamper stamper = new PdfStamper(reader, fs);
                    BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED);
                    PdfGState gs = new PdfGState { FillOpacity = 0.3f, StrokeOpacity = 0.3f };
                    for (int page = 1; page <= reader.NumberOfPages; page++)
                    {
                        ITextRectangle size = reader.GetPageSizeWithRotation(page);
                        PdfContentByte over = stamper.GetOverContent(page);
                        over.SaveState();
                        over.SetGState(gs);
                        over.BeginText();
                        over.SetFontAndSize(font, 48);
                        over.SetRgbColorFill(128, 128, 128);
                        over.ShowTextAligned(PdfContentByte.ALIGN_CENTER, strText ?? "", size.Width / 2, size.Height / 2, 45);
                        over.EndText();
                        over.RestoreState();
                    }
                    stamper.Close();
                }
                reader.Close();
                File.Copy(tmp, strFilePath, true);
                return 0;
            }
            catch (Exception) { return -2; }
        }

        /// <summary>
        /// Verifies an SM2 signature (SM3 digest, default user id) of the UTF-8 text msg. pubKey is the
        /// uncompressed point (04|X|Y) and signdata either DER or r|s, each in hex or base64.
        /// </summary>
        public bool VerifySM2SignedData(string pubKey, string msg, string signdata)
        {
            try
            {
                byte[] key = Bytes(pubKey), sig = Bytes(signdata);
                var curve = GMNamedCurves.GetByName("SM2P256V1");
                var domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
                var point = curve.Curve.DecodePoint(key);
                var signer = new SM2Signer();
                signer.Init(false, new ECPublicKeyParameters(point, domain));
                byte[] data = Encoding.UTF8.GetBytes(msg ?? "");
                signer.BlockUpdate(data, 0, data.Length);
                if (sig.Length == 64)
                {
                    var r = new Org.BouncyCastle.Math.BigInteger(1, sig, 0, 32);
                    var s = new Org.BouncyCastle.Math.BigInteger(1, sig, 32, 32);
                    sig = new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(r), new Org.BouncyCastle.Asn1.DerInteger(s)).GetEncoded();
                }
                return signer.VerifySignature(sig);
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// QR signing: the digest to be signed (base64 SHA-256) of the file named by "srcFile" in
        /// strjsonParamIn. It is also what the verify URL of GetSignQrByHis names.
        /// </summary>
        public string GetHashdata(string strjsonParamIn)
        {
            Dictionary<string, object> p;
            try { p = json.Deserialize<Dictionary<string, object>>(strjsonParamIn); }
            catch (Exception) { return ""; }
            string file = Str(p, "srcFile");
            if (!File.Exists(file)) return "";
            byte[] digest;
            using (SHA256 sha = SHA256.Create()) digest = sha.ComputeHash(File.ReadAllBytes(file));
            string server = ConfigurationManager.AppSettings["HxQrServerUrl"];
            lastQrUrl = string.IsNullOrEmpty(server) ? "" : server.TrimEnd('/') + "/Verify?hash=" + Uri.EscapeDataString(Convert.ToBase64String(digest));
            return Convert.ToBase64String(digest);
        }

        /// <summary>The verify URL on the QR server (setting HxQrServerUrl) of the last digest made.</summary>
        public string GetSignQrByHis()
        {
            return lastQrUrl;
        }

        /// <summary>
        /// Reads the seal images from the seal server: answers the server's JSON as it came. Seals it
        /// lists as {"seals":[{"sealId","sealImg"}]} are kept for GetQfImg.
        /// </summary>
        public string GetSesealGgzy(string strServerUrl)
        {
            string body;
            try
            {
                using (WebClient wc = new WebClient { Encoding = Encoding.UTF8 }) body = wc.DownloadString(strServerUrl);
            }
            catch (Exception ex) { return Answer(-6, "服务器连接失败:" + ex.Message); }
            try
            {
                var doc = json.Deserialize<Dictionary<string, object>>(body);
                if (doc != null && doc.ContainsKey("seals") && doc["seals"] is System.Collections.ArrayList list)
                    foreach (Dictionary<string, object> seal in list.OfType<Dictionary<string, object>>())
                        seals[Str(seal, "sealId")] = Convert.FromBase64String(Str(seal, "sealImg"));
            }
            catch (Exception) { }
            return body;
        }

        /// <summary>Asks the QR server for the result of QR code qrcodeid (GET url?qrcodeid=…).</summary>
        public string GetQrResult(string qrcodeid, string strServerUrl)
        {
            try
            {
                using (WebClient wc = new WebClient { Encoding = Encoding.UTF8 })
                {
                    wc.QueryString.Add("qrcodeid", qrcodeid ?? "");
                    return wc.DownloadString(strServerUrl);
                }
            }
            catch (Exception ex) { return Answer(-6, "服务器连接失败:" + ex.Message); }
        }

        /// <summary>Sends the to-be-signed data to the QR server (POST) and answers its reply.</summary>
        public string CreateQr(string tobesign, string strServerUrl)
        {
            try
            {
                using (WebClient wc = new WebClient { Encoding = Encoding.UTF8 })
                {
                    wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    return wc.UploadString(strServerUrl, "tobesign=" + Uri.EscapeDataString(tobesign ?? ""));
                }
            }
            catch (Exception ex) { return Answer(-6, "服务器连接失败:" + ex.Message); }
        }

        /// <summary>
        /// Cross-page seal: cuts the seal sealid (read by GetSesealGgzy) into one vertical strip per
        /// page from begin to end, and answers the strips as a JSON array of base64 PNGs; "" when the
        /// seal is unknown or the range empty.
        /// </summary>
        public string GetQfImg(string sealid, int begin, int end)
        {
            byte[] img;
            if (sealid == null || !seals.TryGetValue(sealid, out img) || begin < 0 || end < begin) return "";
            int n = end - begin + 1;
            List<string> strips = new List<string>();
            using (Bitmap seal = new Bitmap(new MemoryStream(img)))
            {
                for (int i = 0; i < n; i++)
                {
                    int x0 = seal.Width * i / n, x1 = seal.Width * (i + 1) / n;
                    if (x1 <= x0) return "";
                    using (Bitmap strip = seal.Clone(new System.Drawing.Rectangle(x0, 0, x1 - x0, seal.Height), PixelFormat.Format32bppArgb))
                    using (MemoryStream ms = new MemoryStream())
                    {
                        strip.Save(ms, ImageFormat.Png);
                        strips.Add(Convert.ToBase64String(ms.ToArray()));
                    }
                }
            }
            return json.Serialize(strips);
        }

        /// <summary>Deletes the temporary files made so far and drops the key.</summary>
        public void close()
        {
            foreach (string f in tempFiles)
            {
                try { File.Delete(f); } catch (Exception) { }
            }
            tempFiles.Clear();
            ClearKeyPin();
        }

        void SignFile(string src, string dest, ITextRectangle rect, int page, byte[] sealImage, string reason, string location)
        {
            PdfReader reader = new PdfReader(src);
            try
            {
                using (FileStream fs = new FileStream(dest, FileMode.Create))
                {
                    PdfStamper stamper = PdfStamper.CreateSignature(reader, fs, '\0', null, true);
                    PdfSignatureAppearance sap = stamper.SignatureAppearance;
                    sap.SetCrypto(privateKey, chain, null, PdfSignatureAppearance.WincerSigned);
                    sap.Reason = reason ?? "";
                    sap.Location = location ?? "";
                    if (rect != null)
                    {
                        sap.SetVisibleSignature(rect, page, null);
                        if (sealImage != null)
                        {
                            sap.Image = ITextImage.GetInstance(sealImage);
                            sap.Layer2Text = "";
                        }
                        else
                        {
                            sap.Layer2Text = SignerName(sealCert);
                        }
                    }
                    stamper.Close();
                }
            }
            finally { reader.Close(); }
        }

        bool Verify(string file, string password, Func<List<string>, List<string>> pick, string sealName, out string msg)
        {
            if (!File.Exists(file)) { msg = Answer(-2, "文件不存在"); return false; }
            var results = new List<Dictionary<string, object>>();
            bool ok;
            try
            {
                PdfReader reader = OpenReader(file, password);
                try
                {
                    AcroFields fields = reader.AcroFields;
                    foreach (string name in pick(fields.GetSignatureNames().ToList()))
                    {
                        PdfPkcs7 pk = fields.VerifySignature(name);
                        string signer = SignerName(pk.SigningCertificate);
                        if (sealName != null && sealName != name && sealName != signer) continue;
                        results.Add(new Dictionary<string, object> {
                            { "name", name }, { "signer", signer }, { "valid", pk.Verify() },
                            { "wholeDocument", fields.SignatureCoversWholeDocument(name) },
                            { "signDate", pk.SignDate.ToString("yyyy-MM-dd HH:mm:ss") } });
                    }
                }
                finally { reader.Close(); }
                ok = results.Count > 0 && results.All(r => (bool)r["valid"]);
            }
            catch (Exception ex) { msg = Answer(-5, "验签失败:" + ex.Message); return false; }
            msg = json.Serialize(new Dictionary<string, object> { { "result", ok ? 0 : -1 }, { "count", results.Count }, { "signatures", results } });
            return ok;
        }

        List<KeywordHit> FindKeyword(string file, string keyWord)
        {
            List<KeywordHit> hits = new List<KeywordHit>();
            using (UglyToad.PdfPig.PdfDocument doc = UglyToad.PdfPig.PdfDocument.Open(file))
            {
                foreach (Page page in doc.GetPages())
                {
                    IReadOnlyList<Letter> letters = page.Letters;
                    StringBuilder text = new StringBuilder();
                    List<int> owner = new List<int>();
                    for (int i = 0; i < letters.Count; i++)
                    {
                        text.Append(letters[i].Value);
                        for (int k = 0; k < letters[i].Value.Length; k++) owner.Add(i);
                    }
                    string s = text.ToString();
                    for (int at = s.IndexOf(keyWord, StringComparison.Ordinal); at >= 0; at = s.IndexOf(keyWord, at + keyWord.Length, StringComparison.Ordinal))
                    {
                        var box = Enumerable.Range(owner[at], owner[at + keyWord.Length - 1] - owner[at] + 1).Select(i => letters[i].GlyphRectangle).ToList();
                        double left = box.Min(b => b.Left), bottom = box.Min(b => b.Bottom), right = box.Max(b => b.Right), top = box.Max(b => b.Top);
                        hits.Add(new KeywordHit { Page = page.Number, X = (float)left, Y = (float)bottom, Width = (float)(right - left), Height = (float)(top - bottom) });
                    }
                }
            }
            return hits;
        }

        static PdfReader OpenReader(string file, string password)
        {
            return string.IsNullOrEmpty(password) ? new PdfReader(file) : new PdfReader(file, Encoding.ASCII.GetBytes(password));
        }

        static string SignerName(X509Certificate cert)
        {
            if (cert == null) return "";
            var cn = cert.SubjectDN.GetValueList(Org.BouncyCastle.Asn1.X509.X509Name.CN);
            return cn.Count > 0 ? cn[0].ToString() : cert.SubjectDN.ToString();
        }

        string TempFile()
        {
            string f = Path.Combine(Path.GetTempPath(), "hxpdfsign_" + Guid.NewGuid().ToString("N") + ".pdf");
            tempFiles.Add(f);
            return f;
        }

        string Answer(int result, string msg)
        {
            return json.Serialize(new Dictionary<string, object> { { "result", result }, { "msg", msg } });
        }

        static string Str(Dictionary<string, object> p, string key)
        {
            object v;
            return p != null && p.TryGetValue(key, out v) && v != null ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : "";
        }

        static float Num(Dictionary<string, object> p, string key, float dflt)
        {
            string s = Str(p, key);
            float v;
            return float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : dflt;
        }

        static byte[] Bytes(string s)
        {
            s = (s ?? "").Trim();
            if (s.Length % 2 == 0 && s.All(Uri.IsHexDigit))
                return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();
            return Convert.FromBase64String(s);
        }

        class KeywordHit
        {
            public int Page;
            public float X, Y, Width, Height;
        }
    }
}
