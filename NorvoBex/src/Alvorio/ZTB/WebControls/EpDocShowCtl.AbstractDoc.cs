// Written for the build: the pieces of AbstractDoc that the parts do not hold. Two inherited text
// fields, IDoc.PDFSignEvent
// and the IPdf members that about half of the PDFnn viewers declare IPdf for without writing
// them themselves (a viewer that writes a member hides this one). The defaults follow the
// viewers' own pattern for a job they do not offer: no script, and NotSupportedException for a
// PDF job (as PDF1's GetSealCnt/GetImgCnt/SignCheck do).
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// 另一个名字的文件操作接口（PDF99、PDF200、PDF209 等按此名实现 IDoc）
        /// </summary>
        public interface IDocRenderer : IDoc
        {
        }

        public partial class AbstractDoc : IDoc
        {
            /// <summary>Text fields that viewers inherit (PDF18 sets both to "" when made).</summary>
            protected string _ModuleTag;
            protected string placeholderText;

            public virtual string PDFSignEvent(EpDocShowCtl parent)
            {
                return "";
            }

            public int GetSealCnt(string pdfPath)
            {
                throw new NotSupportedException();
            }

            public bool HasSeal(string PDFPath)
            {
                throw new NotSupportedException();
            }

            public int GetImgCnt(string strLicenseKey)
            {
                throw new NotSupportedException();
            }

            public string GetImgStr(int idx, string strLicenseKey)
            {
                throw new NotSupportedException();
            }

            public string GetQZEndTime(string strLic)
            {
                throw new NotSupportedException();
            }

            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                throw new NotSupportedException();
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {
                throw new NotSupportedException();
            }
        }
    }
}
