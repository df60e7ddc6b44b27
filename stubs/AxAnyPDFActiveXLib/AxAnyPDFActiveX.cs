// Stand-in for AxAnyPDFActiveXLib.AxAnyPDFActiveX, the Windows Forms wrapper of the AnyPDF seal ActiveX control (vendor, can't be had here). As on a
// machine where the control is not registered, creating it fails, so nothing can be done through it.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxAnyPDFActiveXLib
{
    public class AxAnyPDFActiveX : Control
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxAnyPDFActiveX()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The AnyPDF ActiveX control is not registered.", REGDB_E_CLASSNOTREG);
        }

        public void BeginInit() { throw NotRegistered(); }
        public void EndInit() { throw NotRegistered(); }
        public string GetKeyID() { throw NotRegistered(); }
        public int CheckUserPin(int type, string pin, string provider) { throw NotRegistered(); }
        public int OpenFile(int type, string fileName, string password, string reserved) { throw NotRegistered(); }
        public int CloseFile(int flag) { throw NotRegistered(); }
        public int GetPageCount() { throw NotRegistered(); }
        public int GetSignCount(int type, int page, string reserved) { throw NotRegistered(); }
        public string GetSignImage(int type, string reserved) { throw NotRegistered(); }
        public int SetSignCert(int type, string cert, string password, string reserved) { throw NotRegistered(); }
        public int SetSignImage(int type, string image, string reserved) { throw NotRegistered(); }
        public int AddKeyWordSign(int startPage, int endPage, string keyWord, string reserved) { throw NotRegistered(); }
    }
}
