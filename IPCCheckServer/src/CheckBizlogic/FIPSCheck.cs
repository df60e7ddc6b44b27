/*
 * Fails when the Enabled value of the FIPS algorithm policy key under HKLM is "1", and Repair
 * writes 0 there. Check creates the key when it is missing, so Repair's writable open finds it
 * afterwards. Both methods need write access to HKLM.
 */
using Microsoft.Win32;
namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// 检查FIP验证的加解密算法检测
    /// </summary>
    [CheckMethod( GName = CheckGroup.h系统检测, Des_CN = "FIP验证的加解密算法检测", Xh = 19, AreaFlag = "nomoralsys" )]
    public class FIPSCheck : CheckBase
    {
        public override ChkMsg Check( object state )
        {
            RegistryKey reg = Registry.LocalMachine.OpenSubKey( "SYSTEM\\CurrentControlSet\\Control\\Lsa\\FipsAlgorithmPolicy", true );
            if (reg == null)
            {
                reg = Registry.LocalMachine.CreateSubKey( "SYSTEM\\CurrentControlSet\\Control\\Lsa\\FipsAlgorithmPolicy" );
            }

            // A missing value defaults to an empty string and passes. Only the exact string "1"
            // fails; a DWORD 1, for example, converts to "1".
            string strVla = reg.GetValue( "Enabled", "" ).ToString();
            if (strVla == "1")
                return new ChkMsg() { rtnResut = false };
            else
                return new ChkMsg() { rtnResut = true };
        }

        public override ChkMsg Repair( object state )
        {
            RegistryKey reg = Registry.LocalMachine.OpenSubKey( "SYSTEM\\CurrentControlSet\\Control\\Lsa\\FipsAlgorithmPolicy", true );
            // An Int32 argument is stored as a DWORD.
            reg.SetValue( "Enabled", 0 );

            return new ChkMsg() { rtnResut = true };
        }
    }
}
