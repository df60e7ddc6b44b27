/*
 * Places one or more visible PDF signature widgets for a seal image and prepares the data needed
 * to sign them outside the PDF library. LoadByXML or LoadMergeByXML fills in the position,
 * certificate, seal and algorithm settings. CreateSignStamper then builds page areas for the
 * chosen signType, moves them into each page's visible box and sets the crypto dictionary.
 * GetHashFromMergeInfo digests the stamped file's merge range; for SM2 it also wraps the digest in
 * authenticated attributes. The signature comes from SignMergeInfo, from the MergeSignResult
 * setter, or through GenSM2P7Data. GenSM2P7Data reuses the hash, PKCS#7 object and time that
 * GetHashFromMergeInfo stored, so that call has to come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using DrabeRiaSharp.text.pdf;
using DrabeRiaSharp.text.pdf.security;
using LanvaNia.draberia.util;
using DrabeRiaSharp.text;
using ThoughtWorks.QRCode.Codec;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace LanvaNia.draberia.sign
{
    /// <summary>
    /// One instance holds the settings for one signing operation across several calls. Placement,
    /// merge range, digest and signature result all live in fields, so the methods have to be
    /// called in order on the same object.
    /// </summary>
    internal class Signature
    {
        /// <summary>
        /// Algorithm identifiers kept in signatureAlgorithm. ComputeHash maps them to SHA1, SHA256
        /// or SM3, and CreateSignStamper and SetSignatureField compare against SIGN_ALG_SM3_SM2 to
        /// add the "_SM2" field suffix.
        /// </summary>
        public const string SIGN_ALG_SHA1_RSA = "SGD_SHA1_RSA";
        public const string SIGN_ALG_SHA256_RSA = "SGD_SHA256_RSA";
        public const string SIGN_ALG_SM3_SM2 = "SGD_SM3_SM2";

        /// <summary>
        /// Written as &lt;signVer&gt; by ToXMLString; nothing in the class changes it.
        /// </summary>
        private int signVer = 2;
        /// <summary>
        /// Layout mode used by CreateSignStamper. 1 is one page at posX/posY, 2 is the same
        /// position on every page from posPage, 3 is a seal split into slices across pages, and 4
        /// is positions read from keywordPos.
        /// </summary>
        private int signType;
        private string sid;
        private string certB64;

        /// <summary>
        /// Page specification kept as text. It can be a single number, "0" for every page, or a
        /// comma list of numbers and "a-b" ranges, which GetPageNums expands.
        /// </summary>
        private string posPage;
        private float  posX;
        private float posY;

        /// <summary>
        /// Used only when signType is 4. It holds ';'-separated "page,x,y" entries that
        /// GetKeywordPos parses.
        /// </summary>
        private string keywordPos;

        LanvaNia.draberia.seal.SESeal seal;
       
        private string hashB64;
        private string signDate;
        private string signResult;
        public string signatureAlgorithm;

        private string fieldName;

        /// <summary>
        /// Byte count passed to sap.MergeRangeInfo. When no earlier value is given,
        /// GetHashFromMergeInfo sets it to the reader's file length minus 9, and GetMergeXMLString
        /// writes it out so the value can be restored later.
        /// </summary>
        private long mergeRange;
        private string mergeHashB64;
        private string mergeSignResult;

        /// <summary>
        /// Set by GetQFSealNum and read by SetSignAppearanceQF. They hold the number of seal copies
        /// and the number of pages (slices) each copy covers.
        /// </summary>
        private int qfSealCount;
        private int qfPerSealNum;

        /// <summary>
        /// 2 treats posX/posY as the left and top edges of the seal box. Any other value centres
        /// the box on posX/posY.
        /// </summary>
        private int posType;

        /// <summary>
        /// LoadByXML forces any value other than 0 or 1 back to 0.
        /// </summary>
        private int isCloud;

        private string xmlSrcData;


        //偏移
        private int nDeviation = 0;

        /// <summary>
        /// hash, m_sgn and m_cal are filled by GetHashFromMergeInfo (hash through ComputeHash) and
        /// read again by GenSM2P7Data. The SM2 container can only be encoded with the same digest
        /// and signing time that were used to build its authenticated attributes.
        /// </summary>
        byte[] hash = null;
        PdfPKCS7 m_sgn = null;
        DateTime m_cal = DateTime.Now;
        ICollection<byte[]> crlBytes = null;
        byte[] ocsp = null; 
        CryptoStandard sigtype = CryptoStandard.CMS;
        /// <summary>
        /// Static, so a value set through SetProjectFlag on one instance applies to every
        /// Signature. A value of 6 switches the algorithm to SHA256 and the filter to detached
        /// PKCS#7.
        /// </summary>
        static int m_ProjectFlag = 0;
        private string ProviderName = null;
        /// <summary>
        /// -1 means no CAType was given. After loading, only 0 and 1 are kept, and either of them
        /// requires ProviderName and selects SHA256.
        /// </summary>
        private int CAType = -1;
        
        /// <summary>
        /// Defaults give a single-page signature on page 1, centred at (100,100), with SHA1/RSA and
        /// an empty seal. LoadByXML overwrites each of these only when the matching element is
        /// present.
        /// </summary>
        public Signature()
        {
            signType = 1;
            posPage = "1";
            posX = 100f;
            posY = 100f;
            signatureAlgorithm = SIGN_ALG_SHA1_RSA;
            seal     = new LanvaNia.draberia.seal.SESeal();
            posType = 1;
            xmlSrcData = "";
            isSM2 = false;
        }

        private bool isSM2;
        public bool IsSM2
        {
            get { return isSM2; }
            set { isSM2 = value; }
        }

        public string XmlSrcData { 
            get { return xmlSrcData; }
            set { xmlSrcData = value; }
        }

        public string CertB64 {
            get { return certB64; } 
            set { certB64 = value; }
        }
        public string MergeSignResult { 
            get { return mergeSignResult; } 
            set { mergeSignResult = value; }
        }
        public string MergeHashB64{
            get { return mergeHashB64; }
        }
        public long MergeRange {
            get { return mergeRange; }
        }

        public string PosPage { 
            get { return posPage; }
            set { posPage = value; }
        }
        /// <summary>
        /// Null until SetSignAppearance fills it from the appearance's sign date, or until
        /// LoadMergeByXML reads &lt;dateTime&gt;.
        /// </summary>
        public string SignDate { get { return signDate; } }

        /// <summary>
        /// Write-only inputs. ToXMLString copies them into &lt;hash&gt; and &lt;signResult&gt;.
        /// </summary>
        public string HashB64 { set { hashB64 = value; } }
        public string SignResult { set { signResult = value; } }

        public string FieldName { get { return fieldName; } }

        /// <summary>
        /// Call this before LoadByXML or LoadMergeByXML, because both read m_ProjectFlag to choose
        /// the algorithm. It also pushes the flag into the seal picture.
        /// </summary>
        public void SetProjectFlag(int nFlag)
        {
            m_ProjectFlag = nFlag;
            this.seal.SealInfo.Picture.ProjectFlag = nFlag;
        }

        /// <summary>
        /// Returns 0 on success, 1 when sid, sealData, or ProviderName (for a CAType of 0 or 1) is
        /// missing, 2 when the seal fails to load, and 9 on any exception, such as a non-numeric
        /// field. Elements that are absent keep their constructor defaults.
        /// </summary>
        public int LoadByXML(string xmlInfo)
        {
            try
            {
                xmlSrcData = xmlInfo;
                XmlElement  root = null;
                XmlDocument xml;
                xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.LoadXml(xmlInfo);
                root = xml.DocumentElement;

                string strText = null;

                strText = XmlUtil.GetElementText(root, "signType");
                if (!string.IsNullOrEmpty(strText))
                    this.signType = System.Convert.ToInt32(strText);

                // Only the value 2 changes anything. It selects SM3/SM2 and sets isSM2; other
                // values leave SHA1/RSA in place.
                strText = XmlUtil.GetElementText(root, "algType");//算法格式1-RSA 2-SM2
                if (!string.IsNullOrEmpty(strText))
                {
                    int nAlgType = System.Convert.ToInt32(strText);
                    if (2 == nAlgType)
                    {
                        this.signatureAlgorithm = SIGN_ALG_SM3_SM2;
                        isSM2 = true;
                    }
                }

                strText = XmlUtil.GetElementText(root, "sid");
                if (string.IsNullOrEmpty(strText))
                    return 1;
                sid = strText;

                strText = XmlUtil.GetElementText(root, "certB64");
                certB64 = strText;

                // Keyword signing reads only keywordPos. The other types read posPage, posX and
                // posY, which mirrors what ToXMLString writes.
                if (4 == signType)
                {
                    strText = XmlUtil.GetElementText(root, "keywordPos");
                    if (!string.IsNullOrEmpty(strText))
                        this.keywordPos = strText;
                }
                else
                {
                    strText = XmlUtil.GetElementText(root, "posPage");
                    if (!string.IsNullOrEmpty(strText))
                        this.posPage = strText;

                    strText = XmlUtil.GetElementText(root, "posX");
                    if (!string.IsNullOrEmpty(strText))
                        this.posX = System.Convert.ToSingle(strText);
                    strText = XmlUtil.GetElementText(root, "posY");
                    if (!string.IsNullOrEmpty(strText))
                        this.posY = System.Convert.ToSingle(strText);
                }

                strText = XmlUtil.GetElementText(root, "posType");
                if (!string.IsNullOrEmpty(strText))
                    this.posType = System.Convert.ToInt32(strText);

                int nIsBlock = 0;
                strText = XmlUtil.GetElementText(root, "isBlock");
                if (!string.IsNullOrEmpty(strText))
                    nIsBlock = System.Convert.ToInt32(strText);

                strText = XmlUtil.GetElementText(root, "sealData");
                if (string.IsNullOrEmpty(strText))
                    return 1;
                //水印信息
                XmlElement waterMarkNode = XmlUtil.GetElement(root, "waterMark");
                // The seal is parsed from the sealData text, together with the optional waterMark
                // element and the isBlock value. Any positive result from LoatByXML is reported as
                // 2.
                if (seal.LoatByXML(strText, waterMarkNode, nIsBlock) > 0)
                    return 2;

                //2015-06-18：增加签名云平台
                strText = XmlUtil.GetElementText(root, "isCloud");
                if (!string.IsNullOrEmpty(strText))
                    this.isCloud = System.Convert.ToInt32(strText);
                if (1 != isCloud && 0 != isCloud)
                    isCloud = 0;

                //2017-06-06：增加第三方CA服务商
                strText = XmlUtil.GetElementText(root, "CAType");
                if (!string.IsNullOrEmpty(strText))
                    this.CAType = System.Convert.ToInt32(strText);
                // A CAType outside 0 and 1 is treated as absent. A valid one makes ProviderName
                // mandatory.
                if (0 != CAType && 1 != CAType)
                    CAType = -1;
                else
                {
                    ProviderName = XmlUtil.GetElementText(root, "ProviderName");
                    if (string.IsNullOrEmpty(ProviderName))
                        return 1;
                }

                //如果是定制版或第三方CA，则改成使用SHA256摘要算法生成证书请求
                if (6 == m_ProjectFlag||-1 != CAType)
                {
                    signatureAlgorithm = SIGN_ALG_SHA256_RSA;
                }

            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                belneRel.logWrite(ex.StackTrace);

                return 9;
            }

            return 0;
        }

        /// <summary>
        /// Decodes certB64 and parses the DER bytes again with the BouncyCastle parser, so the
        /// result fits the BouncyCastle-based signing code. It returns null for an empty certB64
        /// and, after passing the message to belneRel.logWrite, for bad base64 or an unreadable
        /// certificate.
        /// </summary>
        public X509Certificate GetSignCertX509()
        {
            if ((certB64 == null) || certB64.Equals(""))
                return null;

            X509Certificate cert = null;
            try
            {
                byte[] rawdata = Convert.FromBase64String(certB64);

                X509Certificate2 x509 = new X509Certificate2(rawdata);
                if (null == x509)
                    return null;
                X509CertificateParser cp = new X509CertificateParser();
                cert = cp.ReadCertificate(x509.RawData);
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return null;
            }

            return cert;
        }

        //根据文档位置，获取签章显示区域
        private Rectangle GetSealArea()
        {
            Rectangle area = null;

            float witdh = (int)Math.Ceiling(seal.SealInfo.Picture.Width * 0.78f);
            float height = (int)Math.Ceiling(seal.SealInfo.Picture.Height * 0.78f);
            if (2 == posType)
            {
                //左下角
                area = new Rectangle(posX, posY - height, posX + witdh, posY);
            }
            else
            {
                //中心位置
                area = new Rectangle(posX - witdh / 2, posY - height / 2, posX + witdh / 2, posY + height / 2);
            }
            return area;

        }

        /// <summary>
        /// Builds the box for one cross-page slice. Its width is 78% of the picture width divided
        /// by sealNum, and its height is 78% of the picture height rounded up, centred vertically
        /// on posY. It sits against the crop box's right edge, minus nDeviation. When the page
        /// rotation is 90 or 270, the crop box's Top value is used as that edge instead of Right.
        /// </summary>
        private Rectangle GetSealArea(PdfReader reader, int pageNum, int sealNum)
        {
            Rectangle area = null;
            float witdh = (float)(seal.SealInfo.Picture.Width * 0.78f / sealNum);
            float height = (int)Math.Ceiling(seal.SealInfo.Picture.Height * 0.78f);
            //在页面底部
            Rectangle rectPage = reader.GetCropBox(pageNum);
            if ((0 != reader.GetPageRotation(pageNum) % 180))
            {
                area = new Rectangle(rectPage.Top - witdh - nDeviation, posY - height / 2, rectPage.Top - nDeviation, posY + height / 2);
            }
            else
            {
                area = new Rectangle(rectPage.Right - witdh - nDeviation, posY - height / 2, rectPage.Right - nDeviation, posY + height / 2);
            }
            return area;
        }

        /// <summary>
        /// Converts area from coordinates relative to the visible crop region into page
        /// coordinates, and computes the visible rectangle in the rotated view. Both rectangles are
        /// changed in place, so the caller's area object is modified. For example, a crop box of
        /// (10,20)–(590,820) on a 612×842 page at rotation 0 gives left, right, bottom and top
        /// margins of 10, 22, 20 and 22, and area is shifted by +10 and +20.
        /// </summary>
        private void GetPageVisibleRectAndFixArea(Rectangle cropBoxRect, Rectangle pageRect, int rotation, ref Rectangle visibleRect, ref Rectangle area)
        {
            try
            {
                float marginLeft = cropBoxRect.Left;
                float marginRight = pageRect.Width - cropBoxRect.Width - marginLeft;
                float marginBottom = cropBoxRect.Bottom;
                float marginTop = pageRect.Height - cropBoxRect.Height - marginBottom;
                // When the crop box differs from the page size, visibility is limited to the
                // overlap of the two boxes.
                if (!cropBoxRect.Equals(pageRect))
                {
                    visibleRect.Left = Math.Max(cropBoxRect.Left, pageRect.Left);
                    visibleRect.Bottom = Math.Max(cropBoxRect.Bottom, pageRect.Bottom);
                    visibleRect.Right = Math.Min(cropBoxRect.Right, pageRect.Right);
                    visibleRect.Top = Math.Min(cropBoxRect.Top, pageRect.Top);
                }
                // visibleRect is passed through Rotate() once for each 90 degrees of page
                // rotation.
                int times = rotation;
                while (times > 0)
                {
                    visibleRect = visibleRect.Rotate();
                    times -= 90;
                }

                float fixLeft = marginLeft;
                float fixBottom = marginBottom;
                // Picks the margin that sits at the left and at the bottom of the rotated view.
                // For example, at 90 degrees the original bottom margin becomes the left offset.
                // Negative margins are clamped to 0 below.
                switch (rotation)
                {
                    case 90:
                        fixLeft = marginBottom;
                        fixBottom = marginRight;
                        break;

                    case 180:
                        fixLeft = marginRight;
                        fixBottom = marginTop;
                        break;

                    case 270:
                        fixLeft = marginTop;
                        fixBottom = marginLeft;
                        break;
                }

                area.Left += Math.Max(fixLeft, 0);
                area.Right += Math.Max(fixLeft, 0);
                area.Bottom += Math.Max(fixBottom, 0);
                area.Top += Math.Max(fixBottom, 0);

                fixLeft = 0;
                fixBottom = 0;
                // The visible rectangle gets a second, different shift table. For rotation 0 it is
                // not shifted at all, because the crop box it came from is already in page
                // coordinates.
                switch (rotation)
                {
                    case 90:
                        fixLeft = 0;
                        fixBottom = marginRight;
                        break;

                    case 180:
                        fixLeft = marginRight;
                        fixBottom = marginTop;
                        break;

                    case 270:
                        fixLeft = marginTop;
                        fixBottom = 0;
                        break;
                }
                visibleRect.Left += fixLeft;
                visibleRect.Right += fixLeft;
                visibleRect.Bottom += fixBottom;
                visibleRect.Top += fixBottom;
            }
            catch (Exception e)
            {
                belneRel.logWrite(e.Message);
                belneRel.logWrite(e.StackTrace);
            }
        }

        // check and fix position for sign out of pdf
        private Rectangle CheckAndUpdateSignPos(Rectangle area, PdfReader reader, int pageNum)
        {
            Rectangle fixArea = new Rectangle(area);

            try
            {
                Rectangle cropBoxRect = reader.GetCropBox(pageNum);
                Rectangle pageRect = reader.GetPageSize(pageNum);
                int rotation = reader.GetPageRotation(pageNum);

                Rectangle visibleRect = new Rectangle(cropBoxRect);
                // This call changes the fields of the area object passed in, so callers that reuse
                // a rectangle pass a new Rectangle copy.
                GetPageVisibleRectAndFixArea(cropBoxRect, pageRect, rotation, ref visibleRect, ref area);

                float fixOffset = 0f;

                // Modify Left
                if (area.Left < visibleRect.Left)
                {
                    fixOffset = visibleRect.Left - area.Left;
                    if (area.Right + fixOffset <= visibleRect.Right)
                    {
                        area.Left += fixOffset;
                        area.Right += fixOffset;
                    }
                }
                else if (area.Right > visibleRect.Right)
                {
                    fixOffset = visibleRect.Right - area.Right;
                    if (area.Left + fixOffset >= visibleRect.Left)
                    {
                        area.Left += fixOffset;
                        area.Right += fixOffset;
                    }
                }

                // Modify Bottom
                if (area.Bottom < visibleRect.Bottom)
                {
                    fixOffset = visibleRect.Bottom - area.Bottom;
                    if (area.Top + fixOffset <= visibleRect.Top)
                    {
                        area.Top += fixOffset;
                        area.Bottom += fixOffset;
                    }
                }
                else if (area.Top > visibleRect.Top)
                {
                    fixOffset = visibleRect.Top - area.Top;
                    if (area.Bottom + fixOffset >= visibleRect.Bottom)
                    {
                        area.Top += fixOffset;
                        area.Bottom += fixOffset;
                    }
                }

                fixArea = area;
            }
            catch (Exception e)
            {
                belneRel.logWrite(e.Message);
                belneRel.logWrite(e.StackTrace);
            }

            return fixArea;
        }
        
        /// <summary>
        /// Returns 0 when posPage is not a plain integer. For example, "1-3" or "0" both give 0
        /// here, because they fail to parse or are the all-pages value.
        /// </summary>
        private int GetPosPage(){
            int pageNum = 0;
            try
            {
                pageNum = Convert.ToInt32(this.posPage);
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
            }
            return pageNum;
        }

        /// <summary>
        /// Takes the value after the first "CN=" in the subject DN, up to the next comma. For
        /// example, "CN=Test,O=Org" gives "Test". A DN without "CN=" makes Substring throw.
        /// </summary>
        public String GetCertCN(X509Certificate cert) 
        {
            string dn = cert.SubjectDN.ToString();
            string reDN = null;
            dn = dn.Substring(dn.IndexOf("CN="));
            if (dn.IndexOf(",") > 0)
                reDN = dn.Substring(dn.IndexOf("CN=") + 3, dn.IndexOf(",") - 3);
            else
                reDN = dn.Substring(dn.IndexOf("CN=") + 3);
            return reDN;
        }

        /// <summary>
        /// Produces the XML that SetSignAppearance base64-encodes into the signature's Contact
        /// entry. The certificate serial is written as upper-case hex, and the &lt;certCN&gt;
        /// element is filled with certB64. CAType and ProviderName are written only when CAType is
        /// not -1.
        /// </summary>
        private string ToXMLString()
        {
            X509Certificate cert = GetSignCertX509();

            StringBuilder signInfo = new StringBuilder();
            signInfo.Append("<Signature>");
            signInfo.Append("<signVer>").Append(signVer).Append("</signVer>");
            signInfo.Append("<signType>").Append(signType).Append("</signType>");
            if (4 == signType)
            {
                signInfo.Append("<keywordPos>").Append(keywordPos).Append("</keywordPos>");
            }
            else
            {
                signInfo.Append("<posPage>").Append(posPage).Append("</posPage>");
                signInfo.Append("<posX>").Append(posX).Append("</posX>");
                signInfo.Append("<posY>").Append(posY).Append("</posY>");
            }
            signInfo.Append("<isCloud>").Append(isCloud).Append("</isCloud>");
            signInfo.Append("<sid>").Append(sid).Append("</sid>");
            signInfo.Append("<seal>").Append(seal.GetXMLStr()).Append("</seal>");
            signInfo.Append("<signDate>").Append(signDate).Append("</signDate>");
            signInfo.Append("<hash>").Append(hashB64).Append("</hash>");
            if (null != cert)
            {
                signInfo.Append("<certSN>").Append(cert.SerialNumber.ToString(16).ToUpper()).Append("</certSN>");
                signInfo.Append("<certCN>").Append(certB64).Append("</certCN>");
            }
            signInfo.Append("<signatureAlgorithm>").Append(signatureAlgorithm).Append("</signatureAlgorithm>");
            signInfo.Append("<signResult>").Append(signResult).Append("</signResult>");
            if (-1 != this.CAType)
            {
                signInfo.Append("<CAType>").Append(this.CAType).Append("</CAType>");
                signInfo.Append("<ProviderName>").Append(this.ProviderName).Append("</ProviderName>");
            }
            signInfo.Append("</Signature>");

            return signInfo.ToString();
        }

        /// <summary>
        /// "0" expands to 1..totolePageNum. Otherwise each comma part is a number or a "start-end"
        /// range; duplicates and pages above the total are dropped, and the result is sorted. For
        /// example, "3,1-2,5" with 4 pages gives [1,2,3]. A reversed range such as "5-3" adds
        /// nothing, and a non-numeric part throws from int.Parse.
        /// </summary>
        public int[] GetPageNums(int totolePageNum)
        {
            int[] pageNums = null;

            if (0 == this.posPage.Trim().CompareTo("0"))
            {
                pageNums = new int[totolePageNum];
                for (int i = 0; i < totolePageNum; i++)
                    pageNums[i] = i + 1;
                return pageNums;
            }

            List<int> pageNumList = new List<int>();

            String[] pagePart = this.posPage.Split(',');

            foreach (string part in pagePart)
            {
                string[] pod = part.Split('-');

                int start = int.Parse(pod[0]);
                int end = int.Parse(pod[pod.Length - 1]);

                for (int i = start; i <= end; i++)
                {
                    if (pageNumList.Contains(i))
                        continue;
                    if (i <= totolePageNum)
                        pageNumList.Add(i);
                }
            }

            pageNumList.Sort();
            pageNums = pageNumList.ToArray();

            return pageNums;
        }

        /// <summary>
        /// Fills one page number and one seal box per ';' entry in keywordPos. Each entry is read
        /// as "page,x,y" and sized like GetSealArea(). Any parse failure, including an entry with
        /// fewer than three values, returns 1022, and the arrays may then be partly filled.
        /// </summary>
        public int GetKeywordPos(ref int[] pageNums, ref Rectangle[] areas)
        {
            int nRetCode = 0;
            try
            {
                string[] parts = this.keywordPos.Split(';');
                int iCount = parts.Length;

                pageNums = new int[iCount];
                areas = new Rectangle[iCount];

                float witdh = (int)Math.Ceiling(seal.SealInfo.Picture.Width * 0.78f);
                float height = (int)Math.Ceiling(seal.SealInfo.Picture.Height * 0.78f);

                for (int i = 0; i < iCount; i++)
                {
                    string part = parts[i];

                    string[] arrPos = part.Split(',');
                    pageNums[i] = System.Convert.ToInt32(arrPos[0]);
                    float fPosX = System.Convert.ToSingle(arrPos[1]);
                    float fPosY = System.Convert.ToSingle(arrPos[2]);

                    Rectangle area = null;

                    if (2 == posType)
                    {
                        //左下角
                        area = new Rectangle(fPosX, fPosY - height, fPosX + witdh, fPosY);
                    }
                    else
                    {
                        //中心位置
                        area = new Rectangle(fPosX - witdh / 2f, fPosY - height / 2f, fPosX + witdh / 2f, fPosY + height / 2f);
                    }

                    areas[i] = area;
                }

            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);

                nRetCode = 1022;
            }

            return nRetCode;
        }

        /// <summary>
        /// Sets the appearance of the main signature. signDate is filled before ToXMLString runs so
        /// that the embedded XML includes it. The full state is stored as base64 UTF-8 XML in
        /// Contact, which CreateSignStamper later copies into the signature dictionary.
        /// </summary>
        private void SetSignAppearance(PdfSignatureAppearance sap, int pageStart, X509Certificate cert, Rectangle area, Image sealImage)
        {
            sap.SignatureGraphic = sealImage;
            sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
            sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC_AND_DESCRIPTION;
            sap.Certificate = cert;
            sap.Reason = this.sid;
            if (string.IsNullOrEmpty(this.signDate))
                this.signDate = sap.SignDate.ToString("yyyy-MM-dd HH:mm:ss");

            sap.Contact = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.ToXMLString()));
            sap.Acro6Layers = true;
            sap.Layer2Text = "";

        }

        /// <summary>
        /// Builds an extra widget for one more page. It points its value (V) at refSig, so every
        /// widget shares the single signature object. The field name is the appearance's field
        /// name, with "_SM2" added for SM2, plus "_QF_" and either the page number or, when index
        /// is given, the index. An invisible appearance gets a zero-size widget.
        /// </summary>
        private PdfFormField SetSignatureField(PdfWriter writer, PdfIndirectReference refSig, PdfSignatureAppearance sap,
            Rectangle area, int currentPageNum, int index = -1)
        {
            PdfFormField signatureField = PdfFormField.CreateSignature(writer);

            signatureField.Flags = PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_LOCKED;

            string tmpName = sap.FieldName;

            if (signatureAlgorithm.CompareTo(SIGN_ALG_SM3_SM2) == 0)
            {
                if (!tmpName.EndsWith("_SM2"))
                {
                    tmpName += "_SM2";
                }
            }

            if (-1 == index)
                signatureField.FieldName = tmpName + "_QF_" +  currentPageNum;
            else
                signatureField.FieldName = tmpName + "_QF_" + index;

            signatureField.Put(PdfName.V, refSig);
            signatureField.Page = currentPageNum;
            if (!sap.IsInvisible())
                signatureField.SetWidget(area, null);
            else
                signatureField.SetWidget(new Rectangle(0, 0), null);
            signatureField.SetAppearance(PdfAnnotation.APPEARANCE_NORMAL, sap.GetReAppearance());

            return signatureField;
        }


        /// <summary>
        /// Adds widgets for pageNums[1..]; the first page is set up by the caller. isDiffer becomes
        /// true when any page has a rotation, or an adjusted first area, that differs from the
        /// first page. In that case the visible signature is re-targeted for each page before its
        /// appearance is taken, and afterwards restored to the first page under fieldName.
        /// </summary>
        private void SetSignAppearanceMuti(PdfSignatureAppearance sap, PdfStamper stp, int[] pageNums, Rectangle[] areas, int signType)
        {
            PdfWriter stamperWriter = stp.Writer;
            PdfIndirectReference refsig = stamperWriter.PdfIndirectReference;

            int nRotation = stp.Reader.GetPageRotation(pageNums[0]);
            Rectangle firstArea = CheckAndUpdateSignPos(new Rectangle(areas[0]), stp.Reader, pageNums[0]);

            bool isDiffer = false;
            // This comparison uses areas[0] for every page, including under signType 4.
            for (int i = 1; i < pageNums.Length; i++)
            {
                Rectangle pageArea = CheckAndUpdateSignPos(new Rectangle(areas[0]), stp.Reader, pageNums[i]);
                if (nRotation != stp.Reader.GetPageRotation(pageNums[i])
                    || !pageArea.Equals(firstArea))
                {
                    isDiffer = true;
                    break;
                }
            }

            Image image = seal.SealInfo.Picture.GetImage();

            int nIndex = -1;

            for (int index = 1; index < pageNums.Length; index++) {
                int nPageNum = pageNums[index];

                Rectangle area;

                // For keyword signing each page has its own box and the field is named by position
                // (index+1). Other types reuse areas[0] and name the field by page number.
                if (signType == 4) {
                    nIndex = index + 1;
                    area = new Rectangle(areas[index]);
                } else {
                    area = new Rectangle(areas[0]);
                }

                area = CheckAndUpdateSignPos(area, stp.Reader, nPageNum);
                if (isDiffer) {
                    sap.SetVisibleSignature(area, nPageNum, null);
                    sap.SignatureGraphic = image;
                    sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
                }

                PdfFormField signatureField = SetSignatureField(stamperWriter, refsig, sap, area, nPageNum, nIndex);
                stp.AddAnnotation(signatureField, nPageNum);
            }
            if (isDiffer) {
                Rectangle area = new Rectangle(areas[0]);
                area = CheckAndUpdateSignPos(area, stp.Reader, pageNums[0]);
                sap.SetVisibleSignature(area, pageNums[0], fieldName);
                sap.SignatureGraphic = image;
                sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
            }
        }

        /// <summary>
        /// Splits pageCount pages into seal copies of up to 20 slices each, then spreads the
        /// shortfall in the last group across all copies, rounding half up. For example, 45 pages
        /// give 3 copies of 15, and 50 pages give 3 copies of 17 (the last covers 16). 10 pages
        /// give 1 copy of 10, and 40 pages give 2 copies of 20.
        /// </summary>
        private void GetQFSealNum(int pageCount) {
            int perPageCount = 20;
            // The int division happens before the value is stored as double, so fullGroupCount
            // holds a whole number, for example 2 for 45.
            double fullGroupCount = pageCount / perPageCount;
            int sealCount = 0;
            int perSealNum = 0;
            if (fullGroupCount < 1) {
                sealCount = 1;
                perSealNum = (int) pageCount;
            } else {
                int mo = pageCount % perPageCount;
                sealCount = (int) (fullGroupCount);
                if (mo > 0) {
                    sealCount++;
                    int perMO = (perPageCount - mo) / sealCount;
                    double rePerMo = (double)(perPageCount - mo) / sealCount;
                    if (rePerMo - perMO >= 0.5)
                        perMO++;
                    perSealNum = perPageCount - perMO;
                } else {
                    perSealNum = 20;
                }
            }

            qfSealCount = sealCount;
            qfPerSealNum = perSealNum;
        }

        /// <summary>
        /// Places one slice per page. Copies 1..qfSealCount-1 each use qfPerSealNum slices. The
        /// first copy starts at slice 1, because slice 0 on pageNums[0] is placed by
        /// CreateSignStamper, and index starts at 1 for the same reason. For the last copy the
        /// images are fetched again for the remaining perNum pages. For example, with 50 pages and
        /// 17 per copy it gets 50 − 34 = 16 slices.
        /// </summary>
        private int SetSignAppearanceQF(PdfSignatureAppearance sap, PdfStamper stp, int[] pageNums, List<Image> sealImages) {
            PdfReader reader = stp.Reader;
            PdfWriter stamperWriter = stp.Writer;
            PdfIndirectReference refsig = stamperWriter.PdfIndirectReference;

            int index = 1;
            int count = pageNums.Length;
            Rectangle area = null;

            for (int i = 1; i <= qfSealCount; i++) {
                int start = 0;
                int end = qfPerSealNum;
                if (i == 1) {
                    start = 1;
                }
                if (i == qfSealCount) {
                    int perNum = count - qfPerSealNum * (i - 1);
                    sealImages = seal.SealInfo.Picture.GetImage(perNum);
                    end = perNum;
                }
                for (int j = start; j < end; j++) {
                    int page = pageNums[index++];
                    // The slice width is divided by end, so the last copy's slices match its own
                    // slice count.
                    area = GetSealArea(reader, page, end);
                    area = CheckAndUpdateSignPos(area, stp.Reader, page);
                    sap.SetVisibleSignature(area, page, null);
                    sap.SignatureGraphic = sealImages[j];
                    sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
                    PdfFormField signatureField = SetSignatureField(stamperWriter, refsig, sap, area, page);
                    stp.AddAnnotation(signatureField, page);
                }
            }

            return 0;
        }

        public int SetDeviation1(int x)
        {
            nDeviation = x;
            return 0;
        }

        /// <summary>
        /// Lays out the widgets for the current signType, fills the appearance and sets the
        /// signature dictionary. It returns 0, 1023 when no seal image is available, 1024 for an
        /// unusable page specification or cross-page split, and 1022 when no area is available. An
        /// unknown signType skips the layout but still sets the dictionary.
        /// </summary>
        public int CreateSignStamper(PdfSignatureAppearance sap, PdfStamper stp)
        {
            //填写证书信息
            X509Certificate cert = null;
            cert = GetSignCertX509();
            // fieldName is kept so that SetSignAppearanceMuti can restore it and GetMergeXMLString
            // can write it out.
            fieldName = sap.FieldName;

            if (signatureAlgorithm.CompareTo(SIGN_ALG_SM3_SM2) == 0)
            {
                if (!fieldName.EndsWith("_SM2"))
                {
                    fieldName += "_SM2";
                }
            }

            Image seaImage = null;
            List<Image> seaImages = null;
            Rectangle area = null;
            Rectangle[] areaMi = null;

            int pageNum = 0;
            int[] pageNums = null;

            switch (this.signType)
            {
                case 1:
                    if (null == (seaImage = seal.SealInfo.Picture.GetImage()))
                        return 1023;
                    // A posPage that is not an integer makes Convert.ToInt32 throw here rather
                    // than return 1024.
                    if (0 >= (pageNum = Convert.ToInt32(this.posPage)))
                        return 1024;
                    if (null == (area = GetSealArea()))
                        return 1022;

                    area = CheckAndUpdateSignPos(area, stp.Reader, pageNum);
                    sap.SetVisibleSignature(area, pageNum, fieldName);
                    SetSignAppearance(sap, pageNum, cert, area, seaImage);
                    break;

                case 2:
                    if (null == (seaImage = seal.SealInfo.Picture.GetImage()))
                        return 1023;
                    if (null == (pageNums = GetPageNums(stp.Reader.NumberOfPages)))
                        return 1024;

                    pageNum = pageNums[0];

                    if (null == (area = GetSealArea()))
                        return 1022;

                    // The unadjusted area is copied before CheckAndUpdateSignPos changes it, so
                    // each extra page is adjusted from the original coordinates.
                    areaMi = new Rectangle[1];
                    areaMi[0] = new Rectangle(area);

                    area = CheckAndUpdateSignPos(area, stp.Reader, pageNum);
                    sap.SetVisibleSignature(area, pageNum, fieldName);
                    SetSignAppearance(sap, pageNum, cert, area, seaImage);

                    SetSignAppearanceMuti(sap, stp, pageNums, areaMi, signType);
                    break;
                case 3:
                    if (null == (pageNums = GetPageNums(stp.Reader.NumberOfPages)))
                        return 1024;
                    GetQFSealNum(pageNums.Length);
                    if (qfSealCount <= 0 || qfPerSealNum <= 0)
                        return 1024;
                    if (null == (seaImages = seal.SealInfo.Picture.GetImage(qfPerSealNum)))
                        return 1023;

                    pageNum = pageNums[0];

                    if (null == (area = GetSealArea(stp.Reader, pageNum, qfPerSealNum)))
                        return 1022;

                    area = CheckAndUpdateSignPos(area, stp.Reader, pageNum);
                    // The order matters here. SetSignAppearanceQF calls SetVisibleSignature with a
                    // null name for every slice, so afterwards the visible signature and graphic
                    // are set back to the first page, the first slice and fieldName.
                    SetSignAppearance(sap, pageNum, cert, area, seaImages[0]);
                    SetSignAppearanceQF(sap, stp, pageNums, seaImages);
                    sap.SetVisibleSignature(area, pageNum, fieldName);

                    sap.SignatureGraphic = seaImages[0];
                    sap.SignatureGraphic.SetAbsolutePosition(area.Left, area.Bottom);
                    break;

                case 4:
                    if (null == (seaImage = seal.SealInfo.Picture.GetImage()))
                        return 1023;
                    if (0 != GetKeywordPos(ref pageNums, ref areaMi))
                        return 1022;

                    pageNum = pageNums[0];
                    area = new Rectangle(areaMi[0]);

                    area = CheckAndUpdateSignPos(area, stp.Reader, pageNum);
                    sap.SetVisibleSignature(area, pageNum, fieldName);
                    SetSignAppearance(sap, pageNum, cert, area, seaImage);

                    SetSignAppearanceMuti(sap, stp, pageNums, areaMi, signType);
                    break;
                default:
                    break;
            }


            // SM2, project flag 6 and third-party CA signatures use the detached PKCS#7 filter.
            // All others keep the SHA1 PKCS#7 filter.
            PdfName filterName = PdfName.ADBE_PKCS7_SHA1;
            if (isSM2 || 6 == m_ProjectFlag || -1 != this.CAType)
                filterName = PdfName.ADBE_PKCS7_DETACHED;

            PdfSignature dic = new PdfSignature(PdfName.ADOBE_PPKMS, filterName);
            dic.Date = new PdfDate(sap.SignDate);
            // The signer name in the dictionary comes from the seal's property name, not from the
            // certificate.
            String tmp = seal.SealInfo.Property.Name;
            dic.Name = tmp;
            if (null != sap.Reason)
                dic.Reason = sap.Reason;
            if (null != sap.Location)
                dic.Location = sap.Location;
            if (null != sap.Contact)
                dic.Contact = sap.Contact;

            sap.CryptoDictionary = dic;

            return 0;
        }

        /// <summary>
        /// Digests the whole stream with SHA1 by default, SM3 for SIGN_ALG_SM3_SM2 and SHA256 for
        /// SIGN_ALG_SHA256_RSA. The result is also stored in the field hash for GenSM2P7Data.
        /// </summary>
        public byte[] ComputeHash(System.IO.Stream stream, string signatureAlgorithm)
        {
            string hashName = "SHA1";
            if (0 == signatureAlgorithm.CompareTo(SIGN_ALG_SM3_SM2))
            {
                hashName = "SM3";
            }
            else if (0 == signatureAlgorithm.CompareTo(SIGN_ALG_SHA256_RSA))
            {
                hashName = "SHA256";
            }
            hash = DrabeRiaSharp.text.pdf.security.DigestAlgorithms.Digest(stream, hashName);
            return hash;

        }

        /// <summary>
        /// Sets the merge range on the appearance, digests the bytes from GetMergeRangeStream, and
        /// stores the base64 data to be signed in mergeHashB64. For RSA this is the plain digest.
        /// For SM2 it is the DER of the authenticated attributes built from the digest and the
        /// current time. It returns "" if any step throws.
        /// </summary>
        public string GetHashFromMergeInfo(PdfSignatureAppearance sap, PdfStamper stp, long preMergeRange)
        {
            if (preMergeRange > 0)
                this.mergeRange = preMergeRange;
            else
                this.mergeRange = stp.Reader.FileLength - 9;

            sap.MergeRangeInfo = this.mergeRange;

            try
            {
                System.IO.Stream src = sap.GetMergeRangeStream();
                src.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] hash = ComputeHash(src, signatureAlgorithm);
                //产生数字签名之前的Hash摘要(为签名者信息集准备数据)
                if (0 == signatureAlgorithm.CompareTo(SIGN_ALG_SM3_SM2))
                {
                    //获取pdf签名字典的算法款项，编写合适的编码设置
                    byte[] certByte = Convert.FromBase64String(this.CertB64);
                    X509CertificateParser cp = new X509CertificateParser();
                    X509Certificate[] chain = new X509Certificate[1];
                    chain[0] = cp.ReadCertificate(certByte);

                    X509Certificate[] certChain = chain; //私钥证书相应的证书链
                    string hashAlgorithmName = "SM3"; //运算符号
                    // m_sgn and m_cal are kept because GenSM2P7Data has to encode with the same
                    // attributes and time that the external SM2 signature covers.
                    m_sgn = new PdfPKCS7(null, certChain, hashAlgorithmName, false);
                    m_cal = DateTime.Now;

                    byte[] resultA = m_sgn.getAuthenticatedAttributeBytes(hash, m_cal, this.ocsp, this.crlBytes, this.sigtype);
                    mergeHashB64 = Convert.ToBase64String(resultA);

                }
                else
                {
                    mergeHashB64 = Convert.ToBase64String(hash);
                }


                src.Close();

            }
            catch (Exception e)
            {
                belneRel.logWrite(e.Message);
                return "";
            }
            return mergeHashB64;
        }

        /// <summary>
        /// Does nothing when a signature result is already present, for example one supplied
        /// through MergeSignResult. Otherwise it finds the certificate in the current user's
        /// personal store with the same serial number as certB64, and builds a CMS SignedData that
        /// carries the hash bytes as content and includes only the signer certificate. Any failure
        /// is passed to belneRel.logWrite, and mergeSignResult stays unset.
        /// </summary>
        public void SignMergeInfo()
        {
            if (!string.IsNullOrEmpty(this.mergeSignResult))
                return;

            try
            {
                byte[] hashData = Convert.FromBase64String(this.mergeHashB64);
                byte[] rawdata = Convert.FromBase64String(this.certB64);
                X509Certificate2 x509 = new X509Certificate2(rawdata);

                System.Security.Cryptography.Pkcs.ContentInfo content = new System.Security.Cryptography.Pkcs.ContentInfo(hashData);
                System.Security.Cryptography.Pkcs.SignedCms signedCMS = new System.Security.Cryptography.Pkcs.SignedCms(content, false);

                System.Security.Cryptography.Pkcs.CmsSigner cmsSigner = null;
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    if (cert.SerialNumber == x509.SerialNumber)
                    {
                        cmsSigner = new System.Security.Cryptography.Pkcs.CmsSigner(cert);
                        break;
                    }
                }
                store.Close();

                cmsSigner.IncludeOption = X509IncludeOption.EndCertOnly;

                signedCMS.ComputeSignature(cmsSigner, false);

                byte[] signature = signedCMS.Encode();

                this.mergeSignResult = Convert.ToBase64String(signature);
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
            }
        }

        /// <summary>
        /// Serializes the state needed to rebuild this signature with LoadMergeByXML. x/y are left
        /// out for keyword signing, and CAType/ProviderName are included only when CAType is not
        /// -1. It returns "" until mergeSignResult has a value.
        /// </summary>
        public string GetMergeXMLString()
        {
            StringBuilder merge = new StringBuilder();
            merge.Append("<signature>");
            merge.Append("<signType>").Append(this.signType).Append("</signType>");
            merge.Append("<signCert>").Append(this.certB64).Append("</signCert>");

            merge.Append("<rect>");
            if (4 != this.signType)
            {
                merge.Append("<x>").Append(this.posX).Append("</x>");
                merge.Append("<y>").Append(this.posY).Append("</y>");
            }
            merge.Append("<width>").Append(seal.SealInfo.Picture.Width).Append("</width>");
            merge.Append("<height>").Append(seal.SealInfo.Picture.Height).Append("</height>");
            merge.Append("</rect>");

            if (4 == this.signType)
            {
                merge.Append("<keywordPos>").Append(this.keywordPos).Append("</keywordPos>");
            }
            else
            {
                merge.Append("<pageNo>").Append(this.posPage).Append("</pageNo>");
            }
            merge.Append("<fieldName>").Append(this.fieldName).Append("</fieldName>");
            merge.Append("<dateTime>").Append(this.signDate).Append("</dateTime>");
            merge.Append("<signId>").Append(this.sid).Append("</signId>");

            merge.Append("<mergeRange>").Append(this.mergeRange).Append("</mergeRange>");
            merge.Append("<imageContent>").Append(this.seal.SealInfo.Picture.Data).Append("</imageContent>");

            if (null != this.seal.SealInfo.Picture.WaterMark && !string.IsNullOrEmpty(this.seal.SealInfo.Picture.WaterMark.GetWaterMarkInfo()))
                merge.Append("<waterMark>").Append(this.seal.SealInfo.Picture.WaterMark.GetWaterMarkInfo()).Append("</waterMark>");

            merge.Append("<signContent>").Append(this.mergeSignResult).Append("</signContent>");
            merge.Append("<isCloud>").Append(this.isCloud).Append("</isCloud>");
            merge.Append("<isSM2>").Append(Convert.ToString(this.isSM2)).Append("</isSM2>");
            if (-1 != this.CAType)
            {
                merge.Append("<CAType>").Append(System.Convert.ToString(this.CAType)).Append("</CAType>");
                merge.Append("<ProviderName>").Append(this.ProviderName).Append("</ProviderName>");
            }
            merge.Append("</signature>");
            if (string.IsNullOrEmpty(this.mergeSignResult))
                return "";

            return merge.ToString();
        }

        /// <summary>
        /// Reads the XML written by GetMergeXMLString back into this instance. Elements that are
        /// absent leave the current values. It returns 9 on any parse exception. The algorithm is
        /// recomputed from the loaded flags rather than read from the XML.
        /// </summary>
        public int LoadMergeByXML(XmlElement merge)
        {
            Signature tmpSign = new Signature();

            try
            {
                string strText = null;
                strText = XmlUtil.GetElementText(merge, "signType");
                if (!string.IsNullOrEmpty(strText))
                    this.signType = System.Convert.ToInt32(strText);
                strText = XmlUtil.GetElementText(merge, "signCert");
                if (!string.IsNullOrEmpty(strText))
                    this.certB64 = strText;

                XmlElement rect = XmlUtil.GetElement(merge, "rect");
                if (4 != this.signType)
                {
                    strText = XmlUtil.GetElementText(rect, "x");
                    if (!string.IsNullOrEmpty(strText))
                        this.posX = System.Convert.ToSingle(strText);
                    strText = XmlUtil.GetElementText(rect, "y");
                    if (!string.IsNullOrEmpty(strText))
                        this.posY = System.Convert.ToSingle(strText);
                }
                strText = XmlUtil.GetElementText(rect, "width");
                if (!string.IsNullOrEmpty(strText))
                    this.seal.SealInfo.Picture.Width = System.Convert.ToSingle(strText);
                strText = XmlUtil.GetElementText(rect, "height");
                if (!string.IsNullOrEmpty(strText))
                    this.seal.SealInfo.Picture.Height = System.Convert.ToSingle(strText);

                if (4 == this.signType)
                {
                    strText = XmlUtil.GetElementText(merge, "keywordPos");
                    if (!string.IsNullOrEmpty(strText))
                        this.keywordPos = strText;
                }
                else
                {
                    strText = XmlUtil.GetElementText(merge, "pageNo");
                    if (!string.IsNullOrEmpty(strText))
                        this.posPage = strText;
                }
                strText = XmlUtil.GetElementText(merge, "fieldName");
                if (!string.IsNullOrEmpty(strText))
                    this.fieldName = strText;
                strText = XmlUtil.GetElementText(merge, "dateTime");
                if (!string.IsNullOrEmpty(strText))
                    this.signDate = strText;
                strText = XmlUtil.GetElementText(merge, "signId");
                if (!string.IsNullOrEmpty(strText))
                    this.sid = strText;
                strText = XmlUtil.GetElementText(merge, "mergeRange");
                if (!string.IsNullOrEmpty(strText))
                    this.mergeRange = System.Convert.ToInt32(strText);
                strText = XmlUtil.GetElementText(merge, "imageContent");
                if (!string.IsNullOrEmpty(strText))
                    this.seal.SealInfo.Picture.Data = strText;

                XmlElement waterMark = XmlUtil.GetElement(merge, "waterMark");

                if (null != waterMark)
                {
                    if (null == this.seal.SealInfo.Picture.WaterMark)
                        this.seal.SealInfo.Picture.WaterMark = new draberia.seal.SES_WaterMark();
                    this.seal.SealInfo.Picture.WaterMark.LoadByXML(waterMark);
                }

                strText = XmlUtil.GetElementText(merge, "signContent");
                if (!string.IsNullOrEmpty(strText))
                    this.mergeSignResult = strText;

                //2015-06-18 增加签名云服务
                strText = XmlUtil.GetElementText(merge, "isCloud");
                if (!string.IsNullOrEmpty(strText))
                    this.isCloud = System.Convert.ToInt32(strText);

                strText = XmlUtil.GetElementText(merge, "isSM2");
                if (!string.IsNullOrEmpty(strText))
                    this.isSM2 = System.Convert.ToBoolean(strText);

                //2017-06-02 增加第三方CA
                strText = XmlUtil.GetElementText(merge, "CAType");
                if (!string.IsNullOrEmpty(strText))
                    this.CAType = System.Convert.ToInt32(strText);

                // Unlike LoadByXML, a missing ProviderName is accepted here.
                if (0 != CAType && 1 != CAType)
                    CAType = -1;
                else
                {
                    ProviderName = XmlUtil.GetElementText(merge, "ProviderName");
                }

                //如果是定制版或第三方CA，则改成使用SHA256摘要算法生成证书请求
                this.signatureAlgorithm = SIGN_ALG_SHA1_RSA;
                if (6 == m_ProjectFlag || -1 != CAType)
                {
                    signatureAlgorithm = SIGN_ALG_SHA256_RSA;
                }

                //SM2算法
                if (isSM2)
                {
                    signatureAlgorithm = SIGN_ALG_SM3_SM2;
                }
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return 9;
            }

            return 0;
        }


        /// <summary>
        /// Puts an externally produced SM2 signature, given as base64, into the PKCS#7 object
        /// created by GetHashFromMergeInfo. It encodes the result with the stored digest, signing
        /// time, OCSP, CRLs and CMS type, and returns the container as base64. GetHashFromMergeInfo
        /// must have run on the SM2 path first, or m_sgn is null.
        /// </summary>
        public String GenSM2P7Data(String signResultB64) {
            byte[] signature = Convert.FromBase64String(signResultB64);
            m_sgn.SetExternalDigest(signature, null, "SM2");
            byte[] encodedSig = m_sgn.GetEncodedPKCS7(hash, m_cal, null, ocsp, crlBytes, sigtype);
            string strRtn = Convert.ToBase64String(encodedSig);
            return strRtn;
        }
    }
}
