/*
 * Server-side helpers for one PDF signing plug-in: spotting seal markers in a PDF file, reading
 * and counting seal data, checking a signature with a PIN, reading a certificate's expiry, and
 * hashing and merging signatures for files. GetImgStr and SignCheck each create their own Form,
 * host an ActiveX control on it and dispose the form in finally, so no control outlives a call.
 * GetImgCnt is built on GetImgStr. GetBZTFileSigndata writes two temporary files under the
 * application startup folder through AppendTextToFile; the signature library reads them, and they
 * are deleted afterwards. Most methods turn failure into false, 0 or an empty string.
 */
using static NorvoBex.CABase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        #region EpUDSDK
        public partial class PDF38 : AbstractDoc, IPdf
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF38()
            {
                // Sets the inherited appSettingValue to an empty string for every new instance.
                appSettingValue = "";
            }
            #region 成都电通提供
            /// <summary>
            /// 是否含有印章
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                // Stops at the first line that starts with "/XS_Signature", so one or more markers
                // give true, and a longer name with that prefix also matches. Any exception, such
                // as a missing file, gives false.
                bool rts = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.StartsWith("/XS_Signature"))
                        {
                            rts = true;
                            break;
                        }
                    }
                    return rts;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Closing in finally releases the file handle on every exit path.
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    sr = null;
                }
            }
            /// <summary>
            /// 读取印章图片StreamData
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                Form content = new Form();
                // Making the form visible creates its window; it sits far off-screen and out of
                // the taskbar, so nothing appears to the user.
                content.Visible = true;
                content.Location = new Point(-10000, -10000);
                content.ShowInTaskbar = false;
                content.Size = new Size(500, 500);
                try
                {
                    AxOCXTOCHENLib.AxOcxToChen axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                    axOcxToChen1.Location = new System.Drawing.Point(-22000, -22000);
                    axOcxToChen1.Dock = System.Windows.Forms.DockStyle.Fill;
                    // Dock Fill and the final Location of (0, 0) override the first off-screen
                    // position, so the control fills the 500 by 500 form.
                    axOcxToChen1.Location = new System.Drawing.Point(0, 0);
                    axOcxToChen1.Name = "axOcxToChen1";

                    content.Controls.Add(axOcxToChen1);
                    // The license is applied only when it is non-empty; otherwise ReadSealInfo
                    // runs without one.
                    if (!string.IsNullOrEmpty(strLicenseKey))
                    {
                        axOcxToChen1.XSAddAboutLicense(strLicenseKey);
                    }
                    string resultl = axOcxToChen1.ReadSealInfo();
                    // Null and empty results are both normalized to "". Any exception also yields
                    // "".
                    if (string.IsNullOrEmpty(resultl))
                    {
                        return "";
                    }
                    return resultl;
                }
                catch (Exception)
                {
                    return "";
                }
                finally
                {
                    if (content != null)
                    {
                        // Disposing the form also disposes the control it hosts.
                        content.Dispose();
                    }
                    content = null;
                }
            }
            /// <summary>
            /// 读取印章个数
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                // The count comes from splitting the seal data on the literal separator "!&!&!".
                // For example, "a!&!&!b!&!&!c" gives 3 and data without a separator gives 1. A
                // trailing separator, as in "a!&!&!", gives 2. Empty data gives 0.
                string streamData = GetImgStr(0, strLicenseKey);
                if (string.IsNullOrEmpty(streamData))
                {
                    return 0;
                }
                else
                {
                    return Regex.Split(streamData, "!&!&!").Length;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // The form is borderless, auto-sized and placed manually at an off-screen point
                // outside the taskbar. Visible is set to true only after positioning, so the
                // window never shows on screen.
                Form fm = new Form();
                fm.FormBorderStyle = FormBorderStyle.None;
                fm.AutoSize = true;
                fm.Location = new Point(-12000, -12000);
                fm.Visible = false;
                fm.StartPosition = FormStartPosition.Manual;
                fm.ShowInTaskbar = false;
                fm.Visible = true;
                try
                {

                    AxXSPDFComSDKEpUDLib.AxActiveX axActiveX1 = new AxXSPDFComSDKEpUDLib.AxActiveX();
                    axActiveX1.Location = new System.Drawing.Point(0, 0);
                    axActiveX1.Name = "axActiveX1";
                    fm.Controls.Add(axActiveX1);

                    string strLic = LicenseKey;

                    // Unlocking with fixed arguments, switching on layout design mode and adding
                    // the license all happen before OpenFile, in this order.
                    axActiveX1.UnLockActiveX("YHBYHB", "YHBYHB");
                    axActiveX1.XS_API_SetLayeoutDesignMode("1");
                    axActiveX1.FX_SignPDF_AddAboutLicense(strLic);


                    bool bRes = axActiveX1.OpenFile(pdfPath, "");
                    // After a successful open, a signature is added using the fixed search text,
                    // type 0 and the PIN. A failed add returns false. Otherwise the result is true
                    // only when the control reports at least one current signature.
                    if (bRes)
                    {
                        //添加数字签名
                        if (axActiveX1.AddSignatureFromSearchType("电通签名", 0, pin) == false)
                        {
                            return false; //返回不含签章	
                        }
                        if (axActiveX1.GetCurrentSignatureCount() > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception E)
                {
                    E.StackTrace.ToString();
                    // Any exception gives false, with no details kept.
                    return false;
                }
                finally
                {
                    // Disposing the form also disposes the hosted plug-in control.
                    fm.Dispose();
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Returns a new dictionary with the same space-padded keys as the other signing
                // type, paired with different fixed values.
                Dictionary<string, string> Data = new Dictionary<string, string>();
                Data.Add(" /Length ", " 2160 ");
                Data.Add(" /ByteRange ", " [0 403 2164 105] ");
                return Data;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                try
                {
                    // The collection is configured with quiet mode, a crypto interface, a provider
                    // module, a key-usage filter and an issuer-contains filter before Load returns
                    // the number of matching certificates. The license argument is not read.
                    CertificateLib.CertificateXClass objCert502 = null;
                    CertificateLib.CertificateCollectionXClass objCertCol502 = new CertificateLib.CertificateCollectionXClass();
                    if (objCert502 == null)
                    {
                        objCertCol502.Quiet = 1;
                        objCertCol502.CryptoInterface = 3;
                        objCertCol502.ProviderModuleName = "hebcasvsclient.dll";
                        objCertCol502.CF_KeyUsage = 32;
                        objCertCol502.CF_Issuer_Contains = "GZCA";
                        int nCount = objCertCol502.Load();
                        // With no certificate the result is "". With exactly one, it is taken
                        // directly. With several, the user picks one in a dialog.
                        if (nCount == 0)
                        {
                            return "";
                        }

                        CertificateLib.CertificateXClass xCert = null;
                        if (nCount == 1)
                        {
                            xCert = (CertificateLib.CertificateXClass)objCertCol502.GetAt(0);
                        }
                        else
                        {
                            xCert = (CertificateLib.CertificateXClass)objCertCol502.SelectCertificateDialog();
                        }

                        objCert502 = xCert;
                    }
                    // Returns the chosen certificate's NotAfterSystemTime text. If the dialog
                    // yields null, this access throws and the catch returns "".
                    return objCert502.NotAfterSystemTime;
                }
                catch (Exception)
                {
                    return "";
                }
            }
            #endregion
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetBZTFileHash(string filePath)
            {
                try
                {
                    // The signature component is created by class id through Type.GetTypeFromCLSID
                    // and Activator.CreateInstance. An unregistered class or a hashing failure
                    // both end in the catch and return "".
                    Type type = Type.GetTypeFromCLSID(new Guid("D3B69308-64D1-4C09-9157-24D06F87EE12"));
                    XSServerSignatureLib.IServerSignature sPr = (XSServerSignatureLib.IServerSignature)System.Activator.CreateInstance(type);
                    string szHash = sPr.XSCalcHashEx(filePath);
                    // RemoveAll clears the component's state after the hash is taken.
                    sPr.RemoveAll();
                    return szHash;
                }
                catch (Exception)
                {
                    return "";
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void GetBZTFileSigndata(List<string> MergeDataLst,List<string> HashSignLst, List<string> pathSignLst)
            {
                // Joins all entries of each list without separators, e.g. ["ab", "cd"] becomes
                // "abcd". Each joined string is then written as one line.
                string strMergeData = "";
                string strHashSignData = "";
                foreach (string MergeData in MergeDataLst)
                {
                    strMergeData += MergeData;
                }
                foreach (string HashSignData in HashSignLst)
                {
                    strHashSignData += HashSignData;
                }
                // All three files live in the application startup folder, so concurrent calls
                // share the same file names.
                string localPath = Application.StartupPath + "\\" + "temppath.log";
                string localHashSignLogpath = Application.StartupPath + "\\" + "hashsignedpath.log";
                string localMergeLogpath = Application.StartupPath + "\\" + "mergedatapath.log";
                // The data is appended, not overwritten.
                try
                {
                // Both files must be written before merging, because XSAddMergeDataFromFileEx
                // reads them by path.
                AppendTextToFile(localPath, strMergeData);
                AppendTextToFile(localHashSignLogpath, strHashSignData);

                Type type = Type.GetTypeFromCLSID(new Guid("D3B69308-64D1-4C09-9157-24D06F87EE12"));
                XSServerSignatureLib.IServerSignature sPr = (XSServerSignatureLib.IServerSignature)System.Activator.CreateInstance(type);
                foreach (string path in pathSignLst)
                {
                    // For each target path, the same two files are loaded again, so every path
                    // receives identical merge data. An empty pathSignLst writes the files and
                    // then only deletes them.
                    if (File.Exists(localPath) && File.Exists(localHashSignLogpath))
                    {
                        sPr.XSAddMergeDataFromFileEx(localPath, localHashSignLogpath);
                        int iRet = sPr.XSMergeSignatureEx(path, "");
                        if (iRet != 0)
                        {
                            // Non-zero merge return codes are appended to mergedatapath.log, which
                            // the finally block does not delete, so codes accumulate across calls.
                            AppendTextToFile(localMergeLogpath, iRet.ToString());
                        }
                        // RemoveAll after each path resets the loaded merge data before the next
                        // path loads the files again.
                        sPr.RemoveAll();
                    }
                }
                }
                finally
                {
                    // The temp files are removed whether or not an exception occurred. File.Delete
                    // does not throw when a file is already absent.
                    File.Delete(localPath);
                    // Exceptions from writing or merging still propagate to the caller after these
                    // deletions.
                    File.Delete(localHashSignLogpath);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void AppendTextToFile(string path, string result)
            {
                // OpenOrCreate keeps any existing content, and the using blocks dispose the writer
                // and the stream on every path.
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        try
                        {
                            // Seeking to the end before the first write is needed: OpenOrCreate
                            // starts at position 0 and would otherwise overwrite the start of the
                            // file. For a file holding "x" plus a newline, appending "y" leaves
                            // "x" and then "y", each on its own line.
                            sw.BaseStream.Seek(0, SeekOrigin.End);
                            sw.WriteLine(result);
                        }
                        catch (Exception)
                        {
                            // The exception is rethrown unchanged, so the caller sees the failure.
                            throw;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
