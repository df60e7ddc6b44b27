/*
 * Check classes derived from CheckBase, each returning a ChkMsg whose rtnResut reports pass or
 * fail and whose rtnExtends may carry an "errorMsgTip" text. Classes tagged with
 * CheckMethodAttribute carry a group, a description and an Xh number. Settings come from
 * DetectionContext.Instance. The work is passed on to CheckControl.Instance (registered
 * components, root certificates), SignControl.Instance (PDF signature verification) and the CA
 * object returned by AlvoRioCA.GetCAInstance for the configured CAType. The three component checks
 * turn any exception into a pass. The other checks either let exceptions propagate or report them
 * as a failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IPCCheckServer.CheckBizlogic;
using MessageObject;
using System.Windows.Forms;
using System.IO;

namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// 签章检测--终极检测
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.b证书检测, Des_CN = "签章检测", Xh = 7, AreaFlag = "nomoralCA")]
    public class SignatureCheck : CheckBase
    {
        /// <summary>
        /// Verifies a signature on a copy of SignCheck.pdf from the startup folder, using the
        /// "BalaBala" value from param and the license key. On failure, the context's
        /// CheckErrorMsgTip is attached.
        /// </summary>
        public override ChkMsg Check(object param)
        {
            // The check only runs when the CA object's CheckPinLevel returns 9. Any other value
            // counts as a pass without verification.
            if (AlvoRioCA.GetCAInstance(Convert.ToInt32(DetectionContext.Instance.CAType)).CheckPinLevel() != 9)
            {
                return new ChkMsg { rtnResut = true };
            }
            // param must be a Dictionary<string, string> holding "BalaBala". Otherwise
            // InvalidCastException or KeyNotFoundException escapes, because nothing here catches
            // it.
            var BalaBalaKey = ((Dictionary<string, string>)param)["BalaBala"];

            // Verification receives a freshly named copy, never SignCheck.pdf itself.
            var fileLoc = CopyPDFFile(System.Windows.Forms.Application.StartupPath, "SignCheck.pdf");
            var result = IPCCheckServer.SignCheck.SignControl.Instance.SignCheck(fileLoc, BalaBalaKey, DetectionContext.Instance.LicenseKey);
            if (result)
                return new ChkMsg { rtnResut = result };
            else
                return new ChkMsg { rtnResut = result, rtnExtends = new Dictionary<string, string> { { "errorMsgTip", DetectionContext.Instance.CheckErrorMsgTip } } };


        }

        /// <summary>
        /// Builds dicPath\fileName, makes sure its folder and a "0" subfolder exist, and copies the
        /// file to a GUID-named pdf there. Example: "C:\App" and "SignCheck.pdf" give
        /// "C:\App\0\&lt;guid&gt;.pdf". SignControl.CopyPDFFile follows the same steps.
        /// </summary>
        private string CopyPDFFile(string dicPath, string fileName)
        {
            string filePath = Path.Combine(dicPath, fileName);

            FileInfo fi = new FileInfo(filePath);
            // Creating the folder does not create the source file. If SignCheck.pdf is missing,
            // File.Copy below throws FileNotFoundException.
            if (!Directory.Exists(fi.DirectoryName))
            {
                Directory.CreateDirectory(fi.DirectoryName);//目录不存在则创建
            }

            MessageObject.Bizlogic.FileOpi.CreateDir(fi.DirectoryName + "\\0\\", false);

            // A new GUID per call means the target never already exists. File.Copy without the
            // overwrite flag would throw IOException if it did.
            string fp = fi.DirectoryName + "\\0\\" + Guid.NewGuid().ToString() + ".pdf";

            File.Copy(filePath, fp);
            return fp;

        }
    }




    /// <summary>
    /// 获取签章次数
    /// </summary>
    public class CountOfSignature : CheckBase
    {
        /// <summary>
        /// Reports the signature image count from GetImgCnt as text in rtnMsg. Errors become a
        /// failure whose rtnMsg holds the exception message and stack trace.
        /// </summary>
        public override ChkMsg Check(object param)
        {
            try
            {
                // When the entry matching SignatureCheck's Des_CN is listed in NoCheckDes_CN, the
                // count is skipped and an empty message passes.
                if (DetectionContext.Instance.NoCheckDes_CN.Contains("签章检测"))
                {
                    return new ChkMsg { rtnResut = true, rtnMsg = "" };
                }

                // The first use of SignControl.Instance loads PdfSign.dll. A load failure throws,
                // and the catch below reports it.
                int imgCnt = IPCCheckServer.SignCheck.SignControl.Instance.GetImgCnt(DetectionContext.Instance.LicenseKey);
                return new ChkMsg { rtnResut = true, rtnMsg = imgCnt.ToString() };
            }
            catch (Exception e2)
            {
                return new ChkMsg { rtnResut = false, rtnMsg = "获取失败" + e2.Message + e2.StackTrace };
            }

        }
    }

    /// <summary>
    /// 笔锋控件版本检测
    /// </summary>
    public class OcxVersionCheck : CheckBase
    {
        /// <summary>
        /// Always passes, whatever param holds.
        /// </summary>
        public override ChkMsg Check(object param)
        {
            return new ChkMsg { rtnResut = true };
        }
    }


    /// <summary>
    /// 控件版本检测
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.e控件检测, Des_CN = "核心组件检测", Xh = 5, AreaFlag = "nomoralCo")]
    public class CoreDllCheck : CheckBase
    {
        /// <summary>
        /// Works in stages and returns at the first failure. It finds the address width, requires a
        /// CLSID registry entry for that width, and chooses the system folder. It then requires
        /// minimum versions of two runtime DLLs under mouldControl. Finally it compares the version
        /// text in the component version file with DetectionContext.Instance.OcxVersion.
        /// </summary>
        public override ChkMsg Check(object param)
        {


            string bittype = string.Empty;
            string systemDir = string.Empty;
            try
            {
                System.Management.ConnectionOptions coOption = new System.Management.ConnectionOptions();
                System.Management.ManagementScope coScope = new System.Management.ManagementScope("root\\cimv2", coOption);
                System.Management.ObjectQuery coQuery = new System.Management.ObjectQuery("select AddressWidth from Win32_Processor");
                System.Management.ManagementObjectSearcher csSearcher = new System.Management.ManagementObjectSearcher(coScope, coQuery);
                // With several processors, the AddressWidth of the last one returned is kept.
                foreach (System.Management.ManagementObject coReturn in csSearcher.Get())
                {
                    bittype = coReturn["AddressWidth"].ToString();
                }
            }
            catch (Exception)
            {
                // If the WMI query fails, the width falls back to the pointer size of this
                // process. That is the process's bitness, so a 32-bit process gives "32" on any
                // OS.
                if (IntPtr.Size == 4)
                {
                    bittype = "32";
                }
                else if (IntPtr.Size == 8)
                {
                    bittype = "64";
                }
                else
                {
                    return new ChkMsg { rtnResut = false, rtnMsg = "操作系统位数获取失败" };
                }
            }

            // Takes the parent of the system folder, e.g. "C:\Windows\System32" becomes
            // "C:\Windows". One of the subfolder names is appended below.
            systemDir = System.IO.Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.System));
            //新增检查第三方插件注册信息


            if (bittype.Equals("32"))
            {
                // Failing the registry check returns false with no errorMsgTip, unlike the version
                // failures below.
                if (!MessageObject.Bizlogic.RegHelper.IsRegistryExist(Microsoft.Win32.Registry.ClassesRoot, @"CLSID\{A190CEFC-130C-4D7C-99E5-BED66CE32170}", "IAAP64 Class"))
                {
                    return new ChkMsg { rtnResut = false };
                }
                // On 32-bit address width SysWOW64 is appended when it exists, otherwise system32.
                systemDir += System.IO.Directory.Exists(systemDir + "\\SysWOW64") ? "\\SysWOW64" : "\\system32";
            }
            else
            {
                // Any width other than "32", not only "64", takes this branch and checks a
                // different CLSID.
                if (!MessageObject.Bizlogic.RegHelper.IsRegistryExist(Microsoft.Win32.Registry.ClassesRoot, @"CLSID\{4F59F778-6704-4c52-8A8D-7FDB4D989D09}", "IAAP64 Class"))
                {
                    return new ChkMsg { rtnResut = false };
                }
                // For example, "C:\Windows" becomes "C:\Windows\system32".
                systemDir += "\\system32";
            }
            List<string> ListFileVersion = new List<string>();
            // Index 0 is msvcr100 and index 1 is msvcp100. ListFileVersion keeps the same order,
            // and the comparisons below rely on it.
            FileVersionInfo[] Info = new FileVersionInfo[2];
            try
            {

                // A missing DLL makes GetVersionInfo throw FileNotFoundException. The catch turns
                // that into a plain failure.
                Info[0] = FileVersionInfo.GetVersionInfo(systemDir + @"\mouldControl\msvcr100.dll");
                Info[1] = FileVersionInfo.GetVersionInfo(systemDir + @"\mouldControl\msvcp100.dll");
                for (int i = 0; i < Info.Length; i++)
                {
                    // Formats the version as "major.minor.build.private", e.g. "12.0.21005.1".
                    ListFileVersion.Add(Info[i].FileMajorPart.ToString() +
                                        "."
                                        + Info[i].FileMinorPart.ToString() +
                                        "."
                                        + Info[i].FileBuildPart.ToString() +
                                        "."
                                        + Info[i].FilePrivatePart.ToString());
                }
            }
            catch (Exception)
            {
                return new ChkMsg { rtnResut = false };
            }

            // ComparerVersion only compares as many parts as the shorter string has. So
            // "12.0.21005.1" checked against "12.0.21005" passes, because the fourth part is
            // ignored.
            if (!ComparerVersion(ListFileVersion[0], "12.0.21005"))
            {
                return new ChkMsg { rtnResut = false, rtnExtends = new Dictionary<string, string> { { "errorMsgTip", "vcr100版本过低。最低要求12.0.21005，本机目前版本为" + ListFileVersion[0] } } };
            }
            if (!ComparerVersion(ListFileVersion[1], "12.0.40660"))
            {
                return new ChkMsg { rtnResut = false, rtnExtends = new Dictionary<string, string> { { "errorMsgTip", "vcp100版本过低。最低要求12.0.40660，本机目前版本为" + ListFileVersion[1] } } };
            }


            //实时版本比对
            if (!System.IO.File.Exists(systemDir + DetectionContext.Instance.OcxVersionFileName))
            {
                // OcxVersionFileName is joined to systemDir without a separator, so the configured
                // name must start with a backslash.
                return new ChkMsg { rtnResut = false, rtnExtends = new Dictionary<string, string> { { "errorMsgTip", "未安装验签控件，如已安装，请重新安装！" } } };
            }
            using (System.IO.FileStream sr = System.IO.File.OpenRead(systemDir + DetectionContext.Instance.OcxVersionFileName))
            {
                using (StreamReader sTR = new StreamReader(sr))
                {
                    // Only the third line of the file is read. The loop breaks as soon as cnt
                    // reaches 3.
                    string ver = null;
                    int cnt = 0;
                    while (!sTR.EndOfStream)
                    {
                        string line = sTR.ReadLine();

                        cnt++;
                        if (cnt == 3)
                        {
                            ver = line;
                            break;
                        }


                    }
                    // Takes the six characters after the first double quote. For example,
                    // Version="1.0.12" gives "1.0.12". A file with fewer than three lines leaves
                    // ver null, and fewer than six characters after the quote make Substring
                    // throw. Neither case is caught here.
                    ver = ver.Substring(ver.IndexOf('"') + 1, 6);

                    // Fails only when the required OcxVersion is strictly higher, compared part by
                    // part as numbers. An equal version passes. A malformed string makes the
                    // Version constructor throw.
                    if (new Version(DetectionContext.Instance.OcxVersion) > new Version(ver))
                    {
                        return new ChkMsg { rtnResut = false, rtnExtends = new Dictionary<string, string> { { "errorMsgTip", "验签控件版本过低，请重新安装！" } } };
                    }
                    else
                    {
                        return new ChkMsg { rtnResut = true };
                    }



                }

            }
        }

        /// <summary>
        /// Compares the dot-separated parts as integers, from left to right, over the length of the
        /// shorter string. The first part that differs decides the result, and an equal prefix
        /// counts as high enough. Example: "12.0.40219.1" against "12.0.40660" gives false, because
        /// 40219 &lt; 40660. A non-numeric part makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private bool ComparerVersion(string now, string must)
        {
            string[] nowver = now.Split('.');
            string[] mustver = must.Split('.');

            for (int i = 0; i < nowver.Length && i < mustver.Length; i++)
            {
                if (Convert.ToInt32(nowver[i]) > Convert.ToInt32(mustver[i]))
                {
                    return true;
                }
                else if (Convert.ToInt32(nowver[i]) < Convert.ToInt32(mustver[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }



    /// <summary>
    /// 根证书检测
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.b证书检测, Des_CN = "根证书检测", Xh = 1, AreaFlag = "nomoralCA")]
    public class CheckRootControl : CheckBase
    {
        /// <summary>
        /// Passes at once when the CA object says no root check is needed. Otherwise it requires
        /// the first, and if present the second, comma-separated name in RootCA to be found by
        /// CheckRoot. Any further names are ignored.
        /// </summary>
        public override ChkMsg Check(object param)
        {
            if (!AlvoRioCA.GetCAInstance(Convert.ToInt32(DetectionContext.Instance.CAType)).NeedRootCheck())
            {
                return new ChkMsg { rtnResut = true };
            }

            string[] roots = DetectionContext.Instance.RootCA.Split(',');
            // An empty RootCA gives roots[0] == "". CheckRoot("") finds no match, because
            // IndexOf("") returns 0, so the check fails with the tip "未安装".
            if (!IPCCheckServer.Controls.CheckControl.Instance.CheckRoot(roots[0]))
            {
                return new ChkMsg { rtnResut = false, rtnExtends = new Dictionary<string, string> { { "errorMsgTip", roots[0] + "未安装" } } };
            }
            if (roots.Length>1 && !IPCCheckServer.Controls.CheckControl.Instance.CheckRoot(roots[1]))
            {
                return new ChkMsg { rtnResut = false, rtnExtends = new Dictionary<string, string> { { "errorMsgTip", roots[1] + "未安装" } } };
            }
           
            return new ChkMsg { rtnResut = true };
        }
    }

    /// <summary>
    /// 读锁检测
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.e控件检测, Des_CN = "读锁控件检测", Xh = 4, AreaFlag = "nomoralCo")]
    public class CheckKeyControl : CheckBase
    {
        /// <summary>
        /// The result comes from whether the IReadControl ProgID resolves. Any exception, from
        /// Instance, CheckKeyObj or the version lookup, yields a pass.
        /// </summary>
        public override ChkMsg Check(object param)
        {
            bool b = false;
            try
            {
                if (IPCCheckServer.Controls.CheckControl.Instance.CheckKeyObj())
                {
                    b = true;
                }
                else
                {
                    b = false;
                }

                // The returned version is not kept. If this call throws, the catch sets b to true
                // even when CheckKeyObj returned false.
                IPCCheckServer.Controls.CheckControl.Instance.GetKeyObjVersion();
            }
            catch (Exception)
            {
                //系统安装优化项目
                b = true;

            }

            return new ChkMsg { rtnResut = b };

        }
    }

    /// <summary>
    /// 加密控件检测
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.e控件检测, Des_CN = "加密控件检测", Xh = 3, AreaFlag = "nomoralCo")]
    public class CheckDecryptControl : CheckBase
    {
        /// <summary>
        /// Requires the DecryptControl ProgID to resolve. When "CheckDecryptControl:requireVersion"
        /// is non-empty, the registered version must also equal it exactly. Any exception yields a
        /// pass.
        /// </summary>
        public override ChkMsg Check(object param)
        {

            bool b = false;
            try
            {
                if (IPCCheckServer.Controls.CheckControl.Instance.CheckDecryptObj())
                {
                    b = true;
                }
                else
                {
                    b = false;
                }

                var v = IPCCheckServer.Controls.CheckControl.Instance.GetDecryptObjVersion();
                string cv = DetectionContext.Instance.Controls["CheckDecryptControl:requireVersion"];
                if (cv != "")
                {
                    if (v.CompareTo(cv) != 0)
                    {
                        b = false;
                    }
                }
            }
            catch (Exception)
            {
                //系统安装优化项目
                b = true;
            }



            return new ChkMsg { rtnResut = b };

        }
    }

    /// <summary>
    /// 签章控件检测
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.e控件检测, Des_CN = "签章控件检测", Xh = 2, AreaFlag = "nomoralCo")]
    public class CheckSignnatureControl : CheckBase
    {
        /// <summary>
        /// Passes when the SignatureControl ProgID resolves. The version text is always attached in
        /// errorMsgTip, even on a pass. After an exception ver stays "" and the result is a pass.
        /// </summary>
        public override ChkMsg Check(object param)
        {

            bool b = false;
            string ver = "";
            try
            {
                if (IPCCheckServer.Controls.CheckControl.Instance.CheckSignature())
                {
                    b = true;
                }
                else
                {
                    b = false;
                }

                ver = IPCCheckServer.Controls.CheckControl.Instance.GetSignatureVersion();




            }
            catch (Exception)
            {
                //系统安装优化项目
                b = true;
            }



            return new ChkMsg { rtnResut = b, rtnExtends = new Dictionary<string, string> { { "errorMsgTip", "签章控件版本为：" + ver } } };

        }
    }


    [CheckMethodAttribute(GName = CheckGroup.b证书检测, Des_CN = "硬件介质号检测", Xh = 8, AreaFlag = "nomoralCA")]
    public class CheckDeviceNum : CheckBase
    {
        /// <summary>
        /// Fetches the device number from the CA object for the configured CAType. An empty or null
        /// result fails. Nothing here catches exceptions.
        /// </summary>
        public override ChkMsg Check(object param)
        {
            NorvoBex.CABase device = AlvoRioCA.GetCAInstance(Convert.ToInt32(DetectionContext.Instance.CAType));
            
            string diviceNum = "";
            // The IReadControl setting is upper-cased first, so "dll" in any casing selects the
            // licensed lookup.
            if (DetectionContext.Instance.Controls["IReadControl"].ToUpper().Contains("DLL"))
            {
                diviceNum = device.GetDeviceNumWithLic(DetectionContext.Instance.LicenseKey.ToString());
            }else
                diviceNum = device.GetDeviceNum();

            if (diviceNum == "" || diviceNum == null)
            {
                return new ChkMsg { rtnResut = false };
            }
            return new ChkMsg { rtnResut = true };
        }
    }


}
