/*
 * Wraps a native certificate and cryptography DLL behind the CABase members, so callers get one
 * managed interface for loading certificates, signing, verifying, encrypting and decrypting files
 * and data. Most members forward their arguments to a P/Invoke declaration. Exports that return a
 * char pointer are copied into managed strings with Marshal.PtrToStringAnsi, while the few
 * declared as String or Boolean are converted by the interop marshaller. The three
 * CreateLastTBFile-style methods read the file version of the DLL next to the executable, choose
 * an older or newer native signature, and record the choice through ShowLog. The machine key is
 * built in managed code from network, disk, CPU, motherboard and registry values.
 */
namespace NorvoBex._CppAlvorioCA
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using System.IO;

    /// <summary>
    /// C++ AlvoRioCA Dll 包装类
    /// </summary>
    class AlvoRioCA : CABase
    {
        #region 引用C++ AlvoRioCA.Dll 引用
        /// <summary>
        /// Every declaration here uses the DllImport defaults. String parameters are marshalled as
        /// ANSI char pointers and the platform's default calling convention is used, so each native
        /// export must take narrow strings.
        /// </summary>
        [DllImport("AlvoRioCA.Dll")]
        public static extern int EpCAInit(int CAType);

        [DllImport("AlvoRioCA.Dll")]
        public static extern void EpCAClose();

        [DllImport("AlvoRioCA.Dll")]
        public static extern int EpCertInit(int CertType, String szSignCert, String szEncCert);

        /// <summary>
        /// IntPtr-returning exports hand back a native char pointer. The wrapper methods below copy
        /// it with PtrToStringAnsi, and that copy does not free the native memory.
        /// </summary>
        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetCertValidDate();

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetCertDN(String WhichDN);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetCertUnitName();

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetCertSN();

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetCertConext();

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetCertEncrypt();

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpSignData(String strData, Int16 nDigest);

        /// <summary>
        /// Because the return type is declared as String, the marshaller copies the native ANSI
        /// result and then frees the native buffer with CoTaskMemFree. The same applies to
        /// EpEncryptFile, EPMakeMD5, EpEncryptFileWithSK and EpEncryptDataWithSK.
        /// </summary>
        [DllImport("AlvoRioCA.Dll")]
        public static extern String EpDataVerify(String strOrgData, String strCer, String StrDs,
            Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpSignFile(String strFileName, Int16 nDigest);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpFileVerify(String strFileName, String strCer, String StrDs,
            Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetSeparatorC();

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetSeparator();

        /// <summary>
        /// This takes one more string, FileType, than the managed CreateLastTBFileExt exposes. The
        /// wrapper always passes "0" for it.
        /// </summary>
        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpCreateLastTBFileExt(String strOrgFilePaths, Int32 OrgFileCount, String strTBFilePath, 
            String strZBDLCertPath, String strTBRCertPath, String strZBBCertsPath, Int32 ZBBCertsCount,
            Int32 intCryptType, Int32 nDigest, String TBFileGuid, String FileGLGuid, 
            String strBiaoDuanNo, String strBiaoDuanName, String strVersion, String FileType, String strSoftVersion);

        /// <summary>
        /// This is the twelve-argument form used when the DLL's file version is at least 26.3.2.0.
        /// The ten-argument form for older DLLs lives in the nested oldVersion and DEoldVersion
        /// classes.
        /// </summary>
        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpCreateLastTBFile(String strOrgFilePath, String strTBFilePath,
            String strCertPath, Int32 intCryptType, Int32 nDigest, String TBFileGuid, String FileGLGuid,
            String strBiaoDuanNo, String strBiaoDuanName, String strVersion, String FileType, String strSoftVersion);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpCreateLastTBFileMore(String strOrgFilePath, String strTBFilePath,
            String strCertPath, Int32 intCryptType, Int32 nDigest, String TBFileGuid, String FileGLGuid,
            String strBiaoDuanNo, String strBiaoDuanName, String strVersion, String FileType, String strSoftVersion, String strPMName);

        [DllImport("AlvoRioCA.Dll")]
        public static extern String EpEncryptFile(String strFileName,String strCertPath, Boolean bolCreateXml);

        /// <summary>
        /// A Boolean return is marshalled by default as a 4-byte Win32 BOOL, so any nonzero native
        /// result becomes true.
        /// </summary>
        [DllImport("AlvoRioCA.Dll")]
        public static extern Boolean EpDecryptFile(String strEncName,String strSourceFile, String strSK, String strVerify);

        [DllImport("AlvoRioCA.Dll")]
        public static extern Boolean EpDecryptFileEx(String strEncName, String strSourceFile, String strSK, Int32 SrcFileCount, String strVerify);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetEncryptSK(String strData,String strCertPath);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetDecryptSK(String strData);

        [DllImport("AlvoRioCA.Dll")]
        public static extern String EPMakeMD5(String strSK);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EPReadSerialNo(String KeyType);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EPReadInfo(String KeyType);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpGetCurrentMachineKey();

        [DllImport("AlvoRioCA.Dll")]
        public static extern String EpEncryptFileWithSK(String strFileName, String strSK);

        [DllImport("AlvoRioCA.Dll")]
        public static extern int EpEncryptStrEx(String Mac, String Pwd, String RetMac);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpEncryptStr(String Mac, String Pwd);

        /// <summary>
        /// The StringBuilder is passed as a writable ANSI buffer whose size comes from the
        /// builder's capacity. Text the native code writes is copied back into strOut, so the
        /// caller must allocate enough capacity first.
        /// </summary>
        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpDecryptEx(String MacCry, StringBuilder strOut);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpDecrypt(String MacCry);

        [DllImport("AlvoRioCA.Dll")]
        public static extern String EpEncryptDataWithSK(String strData, String strSK);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpDecryptData(String strData, String strSK);

        [DllImport("AlvoRioCA.Dll")]
        public static extern IntPtr EpHashFile(String strFileName);

        [DllImport("AlvoRioCA.Dll")]
        public static extern Int32 EpRe_registCert(Int32 keyType, String deviceName);

        /// <summary>
        /// This is private and is reached only through the public ReleaseMemory override.
        /// </summary>
        [DllImport("AlvoRioCA.Dll")]
        private static extern void EpReleaseMemory();

        #endregion 引用C++ AlvoRioCA.Dll 引用

        #region CABase 成员

        public override int CAInit(int CAType)
        {
            // The native return code is passed through unchanged. This class does not interpret
            // it.
            int initResult = AlvoRioCA.EpCAInit(CAType);
            return initResult;
        }

        public override void CAClose()
        {
            AlvoRioCA.EpCAClose();
        }

        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            // The sign and encryption certificate arguments are forwarded as given, and the native
            // status code is returned unchanged.
            int i = AlvoRioCA.EpCertInit(CertType, szSignCert, szEncCert);
            return i;
        }

        public override string GetCertValidDate()
        {
            IntPtr hb = AlvoRioCA.EpGetCertValidDate();
            // PtrToStringAnsi returns null when given IntPtr.Zero. This getter and the ones like
            // it therefore return null if the native call yields a null pointer, instead of
            // throwing.
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string GetCertDN(String WhichDN)
        {
            IntPtr hb = AlvoRioCA.EpGetCertDN(WhichDN);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string GetCertUnitName()
        {
            IntPtr hb = AlvoRioCA.EpGetCertUnitName();
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string GetCertSN()
        {
            IntPtr hb = AlvoRioCA.EpGetCertSN();
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string GetCertConext()
        {
            IntPtr hb = AlvoRioCA.EpGetCertConext();
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string GetCertEncrypt()
        {
            IntPtr hb = AlvoRioCA.EpGetCertEncrypt();
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string SignData(String strData, Int16 nDigest)
        {
            // nDigest is passed as a 16-bit value. The signature text is copied from the native
            // ANSI buffer.
            IntPtr hb = AlvoRioCA.EpSignData(strData, nDigest);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // No IntPtr step is needed here because EpDataVerify is declared to return String, so
            // the marshaller produces the managed string directly.
            return AlvoRioCA.EpDataVerify(strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify);
        }

        public override string SignFile(string strFileName, short nDigest)
        {
            IntPtr hb = AlvoRioCA.EpSignFile(strFileName, nDigest);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string FileVerify(string strFileName, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // The verification address, port and server-verify flag reach the native code exactly
            // as given. The result is copied from the returned ANSI pointer.
            IntPtr hb = AlvoRioCA.EpFileVerify(strFileName, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string GetSeparatorC()
        {
            IntPtr hb = AlvoRioCA.EpGetSeparatorC();
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string GetSeparator()
        {
            IntPtr hb = AlvoRioCA.EpGetSeparator();
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override String CreateLastTBFileExt(String strOrgFilePaths, Int32 OrgFileCount, String strTBFilePath, 
            String strZBDLCertPath, String strTBRCertPath, String strZBBCertsPath, Int32 ZBBCertsCount,
            Int32 intCryptType, Int32 nDigest, String TBFileGuid, String FileGLGuid, 
            String strBiaoDuanNo, String strBiaoDuanName, String strVersion, String strSoftVersion)
        {
            // FileType is fixed at "0", so callers cannot choose it through this override.
            IntPtr hb = AlvoRioCA.EpCreateLastTBFileExt(strOrgFilePaths, OrgFileCount, strTBFilePath, strZBDLCertPath, strTBRCertPath, strZBBCertsPath, 
                ZBBCertsCount, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, "0", strSoftVersion);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override String CreateLastTBFile(String strOrgFilePath, String strTBFilePath,
            String strCertPath, Int32 intCryptType, short nDigest, String TBFileGuid, String FileGLGuid,
            String strBiaoDuanNo, String strBiaoDuanName, String strVersion, String strSoftVersion, String strSoftVersionHash)
        {
            // The version check reads the DLL's version resource from the application startup
            // folder on every call. If the file is missing, GetVersionInfo throws. If the file has
            // no version string, FileVersion is null and the Replace call throws.
            string strFileVer = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.StartupPath + "\\AlvorioCA.dll").FileVersion;
            Version epCAVer = new Version(strFileVer.Replace(",","."));
            Version epCAVerComp = new Version("26.3.2.0");
            if (epCAVer < epCAVerComp)
            {
                // ShowLog runs before the native call. If writing the log throws, the exception
                // escapes and no file is created.
                this.ShowLog("使用的EpointCA版本号小于26.3.2.0");
                // PtrToStringAnsi reads the ANSI text the returned pointer points at, so callers
                // receive the native result string.
                return Marshal.PtrToStringAnsi(AlvoRioCA.oldVersion.EpCreateLastTBFile(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion));
            }
            else
            {
                this.ShowLog("使用的EpointCA版本号大于26.3.2.0");
                // FileType is fixed at "0" and strSoftVersion is forwarded. strCertPath is passed
                // as the certificate argument.
                return Marshal.PtrToStringAnsi(AlvoRioCA.EpCreateLastTBFile(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, "0", strSoftVersion));
            }
        }

        /// <summary>
        /// This overload branches on the DLL version the same way as the one above. In both
        /// branches it calls the single-path native exports with strOrgFilePath.
        /// </summary>
        public override String CreateLastTBFile(String strOrgFilePath, Int32 OrgFileCountstring, String strTBFilePath,
            String strCertPath, Int32 intCryptType, short nDigest, String TBFileGuid, String FileGLGuid,
            String strBiaoDuanNo, String strBiaoDuanName, String strVersion, String strSoftVersion, String strSoftVersionHash)
        {
            string strFileVer = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.StartupPath + "\\AlvorioCA.dll").FileVersion;
            Version epCAVer = new Version(strFileVer.Replace(",", "."));
            Version epCAVerComp = new Version("26.3.2.0");
            if (epCAVer < epCAVerComp)
            {
                this.ShowLog("使用的EpointCA版本号小于26.3.2.0");
                // On an older DLL, the ten-argument declaration in DEoldVersion is used. It binds
                // to the same export name as oldVersion.
                return Marshal.PtrToStringAnsi(AlvoRioCA.DEoldVersion.EpCreateLastTBFile(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion));
            }
            else
            {
                this.ShowLog("使用的EpointCA版本号大于26.3.2.0");
                return Marshal.PtrToStringAnsi(AlvoRioCA.EpCreateLastTBFile(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, "0", strSoftVersion));
            }
        }

        public override String CreateLastTBFileMore(String strOrgFilePath, String strTBFilePath, String strCertPath, Int32 intCryptType, short nDigest, String TBFileGuid, String FileGLGuid, String strBiaoDuanNo, String strBiaoDuanName, String strVersion, String strSoftVersion, String strSoftVersionHash,String strPMName)
        {
            // This uses the same version parsing as CreateLastTBFile, but with a higher threshold
            // of 34.2.0.0.
            string strFileVer = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.StartupPath + "\\AlvorioCA.dll").FileVersion;
            Version epCAVer = new Version(strFileVer.Replace(",", "."));
            Version epCAVerComp = new Version("34.2.0.0");
            if (epCAVer < epCAVerComp)
            {
                this.ShowLog("使用的EpointCA版本号小于34.2.0.0");
                return "0";
            }
            else
            {
                this.ShowLog("使用的EpointCA版本号大于34.2.0.0");
                // The last argument, strPMName, is what separates this from EpCreateLastTBFile.
                // FileType is again fixed at "0".
                return Marshal.PtrToStringAnsi(AlvoRioCA.EpCreateLastTBFileMore(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, "0", strSoftVersion,strPMName));
            }
        }

        public override string EncryptFile(string strFileName, string strCertPath, bool bolCreateXml)
        {
            return AlvoRioCA.EpEncryptFile(strFileName,strCertPath, bolCreateXml);
        }

        public override bool DecryptFile(string strEncName, string strSourceFile, string strSK, string strVerify)
        {
            // The Boolean comes straight from the native BOOL result, so nonzero means true.
            return AlvoRioCA.EpDecryptFile(strEncName, strSourceFile, strSK, strVerify);
        }

        public override bool DecryptFile(string strEncName, string strSourceFile, string strSK, string strVerify, int iTechOrEconFlag)
        {
            // This forwards the same four arguments as the overload above to EpDecryptFile.
            return AlvoRioCA.EpDecryptFile(strEncName, strSourceFile, strSK, strVerify);
        }

        public override bool DecryptFileEx(string strEncName, string strSourceFile, string strSK, Int32 SrcFileCount, string strVerify)
        {
            // SrcFileCount is passed to the native code as a 32-bit integer, in the position the
            // native Ex export expects.
            return AlvoRioCA.EpDecryptFileEx(strEncName, strSourceFile, strSK,SrcFileCount, strVerify);
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            IntPtr hb = AlvoRioCA.EpGetEncryptSK(strData, strCertPath);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string GetDecryptSK(string strData)
        {
            IntPtr hb = AlvoRioCA.EpGetDecryptSK(strData);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string MakeMD5(string strSK)
        {
            // EPMakeMD5 is declared as String, so its result is copied and released by the
            // marshaller.
            return AlvoRioCA.EPMakeMD5(strSK);
        }

        public override string ReadSerialNo(string KeyType)
        {
            IntPtr hb = AlvoRioCA.EPReadSerialNo(KeyType);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string ReadInfo(String KeyType)
        {
            IntPtr hb = AlvoRioCA.EPReadInfo(KeyType);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string GetMACAddr()
        {
            string AdapterDescription = "";

            // The adapters are walked in the order the system reports them. The first one that
            // passes both filters is used and the loop stops.
            System.Net.NetworkInformation.NetworkInterface[] Interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            for (int i = 0; i < Interfaces.Length; i++)
            {
                System.Net.NetworkInformation.NetworkInterface Interface = Interfaces[i];
                // Only Ethernet-type adapters are considered, so wireless and loopback interfaces
                // are skipped.
                if (Interface.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                {
                    continue;
                }

                // Skip virtual network interfaces
                if (Interface.Description.Contains("Virtual"))
                {
                    continue;
                }

                // The text is reset here so that only the chosen adapter's bytes end up in the
                // result.
                AdapterDescription = "";
                byte[] MAC = Interface.GetPhysicalAddress().GetAddressBytes();
                for (int j = 0; j < MAC.Length; j++)
                {
                    // Each byte is written as two uppercase hex digits followed by a dash. For
                    // example, bytes 0x00, 0x1A, 0xB3 build "00-1A-B3-", and the TrimEnd below
                    // turns that into "00-1A-B3".
                    AdapterDescription = AdapterDescription + ((byte)MAC[j]).ToString("X2") + "-";
                }

                //用此方法找到的网卡可能是拨号上网中新用到的VPN建立的虚拟网卡
                AdapterDescription = AdapterDescription.TrimEnd("-".ToCharArray());

                break;
            }
            // If no adapter qualifies, the method returns an empty string.
            return AdapterDescription;
        }

        public override string GetHardDiskID()
        {
            string a = "";

            try
            {
                // 获取硬盘编号
                HardDiskInfo HDInfo = AtapiDevice.GetHddInfo(0);
                // The result is formatted as ModuleNumber followed by the SerialNumber in
                // parentheses. Any exception from the lookup leaves the result as an empty string.
                a = HDInfo.ModuleNumber + "(" + HDInfo.SerialNumber + ")";
            }
            catch (Exception)
            {
            }
            return a;
        }

        public override string GetCPUID()
        {
            try
            {
                String cpuInfo = "";
                // WMI is queried for Win32_Processor instances through System.Management.
                System.Management.ManagementClass cimobject
                    = new System.Management.ManagementClass("Win32_Processor");
                System.Management.ManagementObjectCollection moc = cimobject.GetInstances();

                foreach (System.Management.ManagementObject mo in moc)
                {
                    // Only the first processor's ProcessorId is taken. A null Value throws in
                    // ToString and is caught below, giving "".
                    cpuInfo = (mo.Properties["ProcessorId"].Value.ToString());
                    break;
                }

                return cpuInfo;
            }
            catch
            {
                // Any failure, including a missing WMI class, produces an empty string rather than
                // an exception.
                return "";
            }
        }

        /// <summary>
        /// 获取当前的机器身份KEY：网卡基于电脑主板的物理位置，硬盘出厂编码是写死在芯片里面的
        /// </summary>
        /// <returns></returns>
        public override string GetCurrentMachineKey()
        {
            // The key is opened read-only. If CLSID cannot be opened, the whole machine key is "".
            RegistryKey CLSID = Registry.ClassesRoot.OpenSubKey("CLSID", false);
            // The key is read-only and comes from HKEY_CLASSES_ROOT\CLSID.
            if (CLSID != null)
            {
                RegistryKey cartomCommon = CLSID.OpenSubKey("{BB6188B8-1C4E-4AF8-A9BA-518D4E4B10AD}", false);

                object regValue = null;
                // If the subkey or its "key" value is missing, regValue stays null. It then adds
                // nothing after the last "@" in the concatenation.
                if (cartomCommon != null)
                    regValue = cartomCommon.GetValue("key");
                // The five parts are joined with "@": MAC, disk, CPU, motherboard, then the
                // registry value. Any part that fails in its own method contributes an empty
                // string, so the separators still appear.
                String FullMachineKey = this.GetMACAddr() + "@" +
                    this.GetHardDiskID() + "@" + this.GetCPUID() + "@" + CommonCA.GetMotherBoardSerialNumber() + "@" + regValue;
                FullMachineKey = FullMachineKey.Replace(((Char)(0)).ToString(), "");
                // Codes 0 to 8 are removed, then 11 and 12, then 14 to 49. Tab, line feed and
                // carriage return (9, 10, 13) are left in place.
                for (int Code = 00; Code <= 8; Code++)
                {
                    FullMachineKey = FullMachineKey.Replace(((Char)(Code)).ToString(), "");
                }
                FullMachineKey = FullMachineKey.Replace(((Char)(11)).ToString(), "");
                FullMachineKey = FullMachineKey.Replace(((Char)(12)).ToString(), "");
                // The range 14 to 49 also covers space, punctuation such as '(' ')' '-' '.', and
                // the digits '0' and '1'. For example, "00-1A" becomes "A", and "M(S)" becomes
                // "MS". The '@' separator (64) is kept.
                for (int Code = 14; Code <= 49; Code++)
                {
                    FullMachineKey = FullMachineKey.Replace(((Char)(Code)).ToString(), "");
                }
                return FullMachineKey;
            }
            else
                return "";
        }

        public override string EncryptFileWithSK(string strFileName, string strSK)
        {
            return AlvoRioCA.EpEncryptFileWithSK(strFileName, strSK);
        }

        public override int EncryptStrEx(string Mac, string Pwd, string RetMac)
        {
            return AlvoRioCA.EpEncryptStrEx(Mac, Pwd, RetMac);
        }

        public override string EncryptStr(string Mac, string Pwd)
        {
            IntPtr hb = AlvoRioCA.EpEncryptStr(Mac, Pwd);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string DecryptEx(string MacCry, StringBuilder strOut)
        {
            IntPtr hb = AlvoRioCA.EpDecryptEx(MacCry, strOut);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string Decrypt(string MacCry)
        {
            IntPtr hb = AlvoRioCA.EpDecrypt(MacCry);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string EncryptDataWithSK(String strData, String strSK)
        {
            return AlvoRioCA.EpEncryptDataWithSK(strData, strSK);
        }

        public override string DecryptData(String strData, String strSK)
        {
            IntPtr hb = AlvoRioCA.EpDecryptData(strData, strSK);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }

        public override string HashFile(string strFileName)
        {
            IntPtr hb = AlvoRioCA.EpHashFile(strFileName);
            String strResult = Marshal.PtrToStringAnsi(hb);
            return strResult;
        }
        public override int Re_registCert(int keyType, string deviceName)
        {
            return AlvoRioCA.EpRe_registCert(keyType, deviceName);
        }

        public override void ReleaseMemory()
        {
            AlvoRioCA.EpReleaseMemory();
        }

        #endregion CABase 成员

        /// <summary>
        /// Both logging methods share this field and rewrite it on every call, so its value
        /// reflects whichever method ran last.
        /// </summary>
        private String LogPath = "";
        protected void ShowDecLogEx(String p)
        {
            string dateString = "";
            string logString = "";
            try
            {
                // The primary location is the NorvoBex folder under the application startup path,
                // with one dated subfolder per day.
                this.LogPath = System.Windows.Forms.Application.StartupPath + "\\NorvoBex";
                dateString = DateTime.Now.ToString("yyyyMMdd");
                // One folder is created per day, e.g. ...\NorvoBex\AlvorioCADec_20240101.
                logString = this.LogPath + "\\AlvorioCADec_" + dateString;

                if (!Directory.Exists(logString))
                    Directory.CreateDirectory(logString);
            }
            catch (Exception e)
            {
                // If the startup-path route throws, the method falls back to the web application
                // root from HttpContext. Outside a web request, HttpContext.Current is null, and
                // the resulting exception leaves this method.
                this.LogPath = System.Web.HttpContext.Current.Server.MapPath("~");
                dateString = DateTime.Now.ToString("yyyyMMdd");
                logString = this.LogPath + "\\AlvorioCADec_" + dateString;

                if (!Directory.Exists(logString))
                    Directory.CreateDirectory(logString);
            }

            // The file name includes the timestamp to the second, so calls in different seconds
            // write to separate files.
            string Str1 = DateTime.Now.ToString("yyyyMMddHHmmss");
            String strLogFile = logString;
            strLogFile = strLogFile + @"\AlvorioCADec_" + Str1 + ".log";

            FileStream fs = null;
            try
            {
                // OpenOrCreate does not truncate or seek to the end, so writing starts at offset
                // 0. A second call within the same second writes over the beginning of the
                // existing file.
                fs = File.Open(strLogFile, FileMode.OpenOrCreate, FileAccess.Write);
                // Each message is written as UTF-8 followed by CRLF. Write errors are caught and
                // ignored, and the finally block still closes the stream.
                Byte[] bs = System.Text.Encoding.UTF8.GetBytes(p + "\r\n");
                fs.Write(bs, 0, bs.Length);
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return;
        }

        /// <summary>
        /// ShowLog appends one UTF-8 line per call to a single AlvoRioCA.log file in the NorvoBex
        /// folder, or in the web root if creating that folder throws.
        /// </summary>
        protected void ShowLog(String p)
        {
            try
            {
                this.LogPath = System.Windows.Forms.Application.StartupPath + "\\NorvoBex";
                if (!Directory.Exists(LogPath))
                    Directory.CreateDirectory(LogPath);
            }
            catch (Exception e)
            {
                // This fallback uses HttpContext and therefore only works inside a web request.
                // Otherwise the exception propagates to the caller.
                this.LogPath = System.Web.HttpContext.Current.Server.MapPath("~");
                if (!Directory.Exists(LogPath))
                    Directory.CreateDirectory(LogPath);
            }
            String strLogFile = LogPath;
            strLogFile = strLogFile + @"\AlvoRioCA.log";

            // FileMode.Append adds to the end of the file and creates it if needed. Exceptions
            // from opening or writing are not caught here, so they reach the caller.
            FileStream fs = File.Open(strLogFile, FileMode.Append, FileAccess.Write);
            Byte[] bs = System.Text.Encoding.UTF8.GetBytes(p + "\r\n");
            fs.Write(bs, 0, bs.Length);
            fs.Close();
            return;
        }

        /// <summary>
        /// This and the following overrides up to GetRandomData have no native counterpart. They
        /// return null or "".
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            return null;
        }

        public override StringBuilder EpClientObj()
        {
            return null;
        }

        public override string EpClientAxdName()
        {
            return null;
        }

        public override string ZhengShuType()
        {
            return null;
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
             return null;
        }
        public override String[] GetProgID()
        {
            return null;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Unlike EpClientJS, this returns a new, empty StringBuilder rather than null, so
            // callers can append to it without a null check.
            StringBuilder m_Str = new StringBuilder();

            return m_Str;
        }

        public override string GetServerCer()
        {
            return "";
        }

        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            return "";
        }

        public override string SignDataOnServer(string strData, short nDigest)
        {
            return "";
        }

        public override string GetRandomData(int length)
        {
            return "";
        }

        private class oldVersion
        {
            [DllImport("AlvoRioCA.Dll")]
            public static extern IntPtr EpCreateLastTBFile(String strOrgFilePath, String strTBFilePath,
                String strCertPath, Int32 intCryptType, Int32 nDigest, String TBFileGuid, String FileGLGuid,
                String strBiaoDuanNo, String strBiaoDuanName, String strVersion);
        }

        /// <summary>
        /// This declares the same ten-argument export as oldVersion. The CreateLastTBFile overload
        /// that takes a file-count argument uses it for older DLLs.
        /// </summary>
        private class DEoldVersion
        {
            [DllImport("AlvoRioCA.Dll")]
            public static extern IntPtr EpCreateLastTBFile(String strOrgFilePath, String strTBFilePath,
                String strCertPath, Int32 intCryptType, Int32 nDigest, String TBFileGuid, String FileGLGuid,
                String strBiaoDuanNo, String strBiaoDuanName, String strVersion);
        }
    }
}
