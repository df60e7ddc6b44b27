// Stand-in for AxHWPOSTILLib.AxHWPostil, the Windows Forms wrapper of DianJu's HWPostil ActiveX
// control (vendor, can't be had here). As on a machine where the control is not registered,
// creating it fails, so the merge through it can't run.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxHWPOSTILLib
{
    public class AxHWPostil : Control, System.ComponentModel.ISupportInitialize
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public AxHWPostil()
        {
            throw NotRegistered();
        }

        private static COMException NotRegistered()
        {
            return new COMException("The HWPostil ActiveX control is not registered: the merge can't run.", REGDB_E_CLASSNOTREG);
        }

        public int Login(string userName, int loginType, int flag, string password, string reserved) { throw NotRegistered(); }
        public int MergeFile(int position, string fileName) { throw NotRegistered(); }
        public int SaveTo(string fileName, string fileType, int flag) { throw NotRegistered(); }
        public int LoadFile(string fileName) { throw NotRegistered(); }
        public int AddQifengSeal(int type, string userName, string sealName, string reserved) { throw NotRegistered(); }
        public int GetNoteNum(int type) { throw NotRegistered(); }
        public string GetValueEx(string name, int subIndex, string subName, int subIndex2, string reserved) { throw NotRegistered(); }
        public string GetValue(string name) { throw NotRegistered(); }
        public void BeginInit() { throw NotRegistered(); }
        public void EndInit() { throw NotRegistered(); }
    }
}
