/*
 * Emits the client-side script for the document viewer control's PDF type and reads seal data from
 * local signing components. Script lines are built from numbered string-table entries, each
 * prefixed with the parent control's ID. deviceNum probes a COM component, and each seal method
 * branches on its result: one path when the probe returns 1, and a file- or ActiveX-based path for
 * every other value. GetImgCnt counts the entries in the string that GetImgStr builds, so both
 * methods depend on its '||'-separated format.
 */
using System;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.IO;
using AxOCXTOCHENLib;
using System.Collections.Generic;
using AxiSignatureManage;
using AxiSignaturePortalLib;
using iSignatureManage;

namespace Alvorio.ZTB.WebControls
{
    //使用sealsdk签章
    public partial class EpDocShowCtl
    {
        //PDF
        public partial class PDF68 : AbstractDoc, IPdf
        {
            private static string GetText(int key)
            {
                // Every piece of script text comes from this numeric-key lookup, so changing a key
                // changes the emitted script.
                return StringTable.StringTable.GetString2(key);
            }

            private static string[] GetTexts(params int[] keys)
            {
                // The output has one text per key, in the same order as the keys, so callers can
                // pair results by index.
                string[] texts = new string[keys.Length];
                for (int i = 0; i < keys.Length; i++)
                {
                    texts[i] = GetText(keys[i]);
                }
                return texts;
            }

            private static void AppendMembers(StringBuilder script, string id, params int[] keys)
            {
                foreach (int key in keys)
                {
                    // Writes one line per key, in the order given, each prefixed with the control
                    // ID so the emitted members are scoped to that control instance.
                    script.AppendLine(id + GetText(key));
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder JavaScriptFunctions = new StringBuilder();
                StringBuilder AddButtonFun_Year = new StringBuilder();
                StringBuilder AddButtonFun_Month = new StringBuilder();

                // handlerNames, targetNames and bindingKeys each have 17 entries and are matched
                // by index in the binding loop below, so all three must stay the same length and
                // order.
                string[] handlerNames = GetTexts(4322638, 4322684, 4323096, 4323168, 4323230, 4323828, 4324330, 4324388, 4325164,
                    4325236, 4325284, 4325328, 4325388, 4325456, 4325496, 4325564, 4325630);

                //js方法----------------------------
                #region js方法
                AppendMembers(JavaScriptFunctions, parent.ID, 3519116, 3752870, 3753016, 3754374, 3754560, 3754768, 3755514, 3755868);

                string[] targetNames = GetTexts(4325674, 4325734, 4325814, 4325898, 4325966, 4326294, 4326772, 4326862, 4327032,
                    4327080, 4327144, 4327204, 4327260, 4327474, 4327610, 4327610, 4327636);

                AppendMembers(JavaScriptFunctions, parent.ID, 3629302, 3630364, 3988344, 3989192, 3989346);
                // appExtraScript is placed between two table fragments on a single line, so
                // whatever it holds becomes part of that one emitted statement.
                JavaScriptFunctions.AppendLine(parent.ID + GetText(3989500) + appExtraScript + GetText(3989670));
                AppendMembers(JavaScriptFunctions, parent.ID, 3989736, 3989886, 3990124, 3991514, 3991732, 3633926, 3634124, 3634880,
                    3992516, 3631768, 3831038);

                // This line has no control-ID prefix, unlike the lines around it.
                JavaScriptFunctions.AppendLine(GetText(4327708));

                int[] bindingKeys = new int[] { 4327748, 4327942, 4328072, 4328200, 4328338, 4328522, 4328712, 4328854, 4328994,
                    4329138, 4329276, 4329398, 4329534, 4329662, 4329780, 4329906, 4330040 };
                for (int i = 0; i < bindingKeys.Length; i++)
                {
                    // Each line is the control ID, then binding fragment i, handler name i, a
                    // fixed separator, target name i and a fixed closing fragment. For example, i
                    // = 0 pairs key 4327748 with the first handler and the first target.
                    JavaScriptFunctions.AppendLine(parent.ID + GetText(bindingKeys[i]) + handlerNames[i] + GetText(4327878) + targetNames[i] + GetText(4327932));
                }
                #endregion
                //----------------------------

                JavaScriptFunctions.AppendLine(parent.ID + GetText(3515220));
                // The lines appear in the script in the same order they were appended here.
                return JavaScriptFunctions.ToString();

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                // Returns a new, empty builder with nothing appended.
                return new StringBuilder();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int deviceNum()
            {
                object create_SealDataApiObject = null;
                AxiSignaturePortal SealDataApi = null;
                try
                {
                    // Creates the COM class by its CLSID. If the class is not registered, this
                    // throws and the method returns 0.
                    create_SealDataApiObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("9F9FF036-539D-48E5-B27D-011A46BBD3AA")));

                    // The return value depends only on whether GetDevice(0) gives a non-empty
                    // string: non-empty gives 2, empty gives 1. A null result throws on ToString
                    // and is reported as 0. Callers test only for 1, so 0 and 2 both take their
                    // alternate path.
                    if (!string.IsNullOrEmpty(create_SealDataApiObject.GetType().InvokeMember("GetDevice", BindingFlags.InvokeMethod, null, create_SealDataApiObject, new object[] { 0 }).ToString()))
                    {
                        return 2;
                    }
                    else
                    {
                        return 1;
                    }
                }
                catch (Exception)
                {
                    return 0;
                }
                finally
                {
                    create_SealDataApiObject = null;
                    // SealDataApi is never assigned in this method, so this Dispose call is not
                    // reached.
                    if (SealDataApi != null)
                    {
                        SealDataApi.Dispose();
                    }
                }
            }

            /// <summary>
            /// 获取Pdf印章数量
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {

                if (deviceNum() == 1)
                {
                    object sealManage = null;
                    int sealCnt = 0;
                    try
                    {
                        string path = this.GetType().Assembly.Location;
                        // Cuts the assembly path back to its directory. If that leaves an empty
                        // string, the application startup directory is used instead.
                        path = path.Substring(0, path.LastIndexOf(@"\"));
                        if (string.IsNullOrEmpty(path))
                        {
                            path = Application.StartupPath;
                        }
                        // Loads SealDataInterop.dll from the bin subfolder by reflection and calls
                        // the static XS_GetSealCertWithPosFromPDF with the PDF path, a null byte
                        // array and true.
                        sealManage = Assembly.LoadFile(path + @"\bin\SealDataInterop.dll").GetType("SealDataLib.SealDataInteropClass").GetMethod("XS_GetSealCertWithPosFromPDF", new Type[] { typeof(string), typeof(byte[]), typeof(bool) }).Invoke(null, new object[] { pdfPath, null, true });
                        // The seal count is the number of entries in the certificate list returned
                        // by the result object's userSealCertPairs getter.
                        sealCnt = ((List<X509Certificate>)sealManage.GetType().InvokeMember("get_userSealCertPairs", BindingFlags.InvokeMethod, null, sealManage, null)).Count;
                        return sealCnt;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        if (sealManage != null)
                        {
                            // Clear runs on the result object on both success and failure, as long
                            // as the call above returned an object.
                            sealManage.GetType().InvokeMember("Clear", BindingFlags.InvokeMethod, null, sealManage, null);
                        }
                    }
                }
                else
                {

                    // The alternate path passes seal information through a fixed temporary file in
                    // the startup directory. Any copy left from an earlier call is deleted first,
                    // so stale data cannot be counted.
                    string tmpStr = Application.StartupPath + "\\sealstr.txt";
                    try
                    {
                        if (File.Exists(tmpStr))
                        {
                            File.Delete(tmpStr);
                        }
                        EpDocShowCtl.XS_GetSealInfosInPDF(pdfPath, tmpStr);
                        // Removes the start and end markers, splits on '|' and subtracts one. For
                        // example, "a|b|" splits into three parts and gives 2, so each seal is
                        // expected to end with a '|'.
                        return File.ReadAllText(tmpStr, Encoding.Default).Replace("<startmark>", "").Replace("<endmark>", "").Split('|').Length - 1;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // The temporary file is deleted whether or not reading succeeded.
                        File.Delete(tmpStr);
                    }
                }
            }

            /// <summary>
            /// 判断PDF是否含有有效印章
            /// </summary>
            /// <param name="PDFPath"></param>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                if (deviceNum() == 1)
                {
                    bool sealFound = false;
                    StreamReader sr = null;
                    try
                    {
                        // The PDF is read as text, line by line, and the method returns at the
                        // first marker it finds. Any read error makes it return false rather than
                        // throw.
                        sr = new StreamReader(PDFPath);
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // On the probe-equals-1 path, a seal is recognised by the substring
                            // X509Certificate appearing anywhere in a line.
                            if (line.Contains("X509Certificate"))
                            {
                                sealFound = true;
                                break;
                            }
                        }

                        return sealFound;
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        if (sr != null)
                        {
                            sr.Close();
                        }
                        sr = null;
                    }
                }
                else
                {
                    bool sealFound = false;
                    StreamReader sr = null;
                    try
                    {
                        sr = new StreamReader(PDFPath);
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            // On the other path, the line must begin with the sig-dict-types tag;
                            // a tag that appears later in the line does not count.
                            if (line.StartsWith("<sig-dict-types>"))
                            {
                                sealFound = true;
                                break;
                            }
                        }

                        return sealFound;
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        if (sr != null)
                        {
                            sr.Close();
                        }
                        sr = null;
                    }
                }
            }

            /// <summary>
            /// 获取本地印章图片
            /// </summary>
            /// <param name="idx">印章索引，本函数不使用</param>

            /// <returns>Base64字符串</returns>
            /// <remarks>
            /// 带有授权签章检测序列号应用位置：
            /// 1.函数OCXJoinToChen.GetImgStr(參數，签章检测序列号)
            /// </remarks>

           
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                if (deviceNum() == 1)
                {
                    //云签章
                    Form frm = null;
                    try
                    {
                        //签章管理器隐藏显示
                        frm = new Form();
                        frm.FormBorderStyle = FormBorderStyle.None;
                        // The borderless form is placed far off-screen and kept out of the
                        // taskbar, so the signature manager control it hosts stays hidden from the
                        // user.
                        frm.Location = new System.Drawing.Point(-22000, -22000);
                        frm.StartPosition = FormStartPosition.Manual;
                        frm.ShowInTaskbar = false;
                        frm.Visible = true;
                        AxSignatureManageCtrl axiSignatureManage1 = new AxSignatureManageCtrl();
                        frm.Controls.Add(axiSignatureManage1);
                        //获取签章印章数量
                        int result = axiSignatureManage1.LoadSignature(true);
                        int vcSignCount = axiSignatureManage1.SignCount;

                        if (result == 0 && vcSignCount > 0)
                        {
                            string signName = "";
                            string imageValue = "";
                            string allimg = "";
                            //这里一开始为0,不是1
                            for (int i = 0; i < vcSignCount; i++)
                            {
                                HeadInformations pHead = axiSignatureManage1.get_HeadInformations(i);
                                signName = pHead.SignName;
                                // Each seal adds "number~name║image||", numbered from 1. For
                                // example, two seals give "1~A║img1||2~B║img2||", and the trailing
                                // "||" is what GetImgCnt relies on.
                                allimg += (i + 1).ToString() + "~" + signName + "║";
                                imageValue = pHead.ImgValue;
                                int vcPicLen = imageValue.Length - 65;
                                // Drops the first 65 characters of the stored image. A value
                                // shorter than that throws here; the exception is caught and the
                                // second source is tried.
                                imageValue = imageValue.Substring(65, vcPicLen);
                                // The image is decoded using the seal's serial number and then
                                // re-encoded with the key "MapObject" before it is appended.
                                imageValue = axiSignatureManage1.WebBase64Decode(pHead.SerialNumber, imageValue) + "";
                                imageValue = axiSignatureManage1.WebBase64Encode("MapObject", imageValue) + "";
                                allimg += imageValue + "||";
                            }
                            return allimg;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        // Disposing the form also disposes the hosted control on every path.
                        if (frm != null)
                        {
                            frm.Dispose();
                        }
                        frm = null;
                    }


                    //云签批
                    try
                    {
                        // Second source: a different COM class, used only when the first source
                        // gave no seals or failed. Its image gets "||" appended so it reads as a
                        // single entry.
                        Object create_SealDataApiObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("B24F09D1-772C-4146-B26F-E89AD179114F")));
                        if (create_SealDataApiObject != null)
                        {
                            return create_SealDataApiObject.GetType().InvokeMember("GetImg", BindingFlags.InvokeMethod, null, create_SealDataApiObject, null) + "||";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure here, including an unregistered class, gives an empty
                        // string.
                        return "";
                    }




                }
                else
                {
                    Form frm = new Form();
                    // This form is 500 by 500, placed off-screen and shown, and it hosts the
                    // AxOcxToChen control docked to fill it.
                    frm.Visible = true;
                    frm.Location = new System.Drawing.Point(-10000, -10000);
                    frm.ShowInTaskbar = false;
                    //让SEAL窗口可见
                    frm.Size = new System.Drawing.Size(500, 500);

                    try
                    {
                        AxOcxToChen fOCXTohen = new AxOcxToChen();
                        fOCXTohen.Location = new System.Drawing.Point(-22000, -22000);//设置其位置使它不显示
                        fOCXTohen.Dock = DockStyle.Fill;
                        fOCXTohen.Location = new System.Drawing.Point(0, 0);
                        fOCXTohen.Name = "OCXTohen";
                        frm.Controls.Add(fOCXTohen);
                        if (!string.IsNullOrEmpty(strLicenseKey))
                        {
                            // The license key is passed to the control only when one is supplied.
                            // An empty key skips this call.
                            fOCXTohen.XSAddAboutLicense(strLicenseKey);
                        }
                        // ReadSealInfo's string is returned unchanged when it is non-empty; a null
                        // or empty result, or any exception, gives "".
                        string tmpS = fOCXTohen.ReadSealInfo();
                        if (string.IsNullOrEmpty(tmpS))
                        {
                            return "";
                        }
                        else
                        {
                            return tmpS;
                        }
                    }
                    catch (Exception ex)
                    {
                        return "";
                    }
                    finally
                    {
                        if (frm != null)
                        {
                            frm.Dispose();
                        }
                        frm = null;
                    }
                }

                // Reached when neither source on the probe-equals-1 path returned a value, for
                // example when the second COM object is null.
                return "";
            }

            /// <summary>
            /// 获取本地印章个数
            /// </summary>
            /// <returns>签章个数</returns>
            /// <remarks>
            /// 带有授权签章检测序列号应用位置：
            /// 1.函数OCXJoinToChen.GetImgCnt(參數，签章检测序列号)
            /// </remarks>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {

                if (deviceNum() == 1)
                {
                    //云签章
                    string tmpStr = GetImgStr(0, strLicenseKey);
                    // Strings of 10 characters or fewer count as no seals. Otherwise the count is
                    // the number of "||"-separated parts minus one, because each entry ends with
                    // "||". For example, "1~A║x||2~B║y||" splits into three parts, giving 2.
                    if (tmpStr.Length > 10)
                    {
                        return Regex.Split(tmpStr, "\\|\\|").Length - 1;
                    }
                }
                else
                {
                    string tmp = GetImgStr(0, strLicenseKey);
                    if (string.IsNullOrEmpty(tmp))
                    {
                        return 0;
                    }
                    else
                    {
                        // On this path no one is subtracted, since the string is not assumed to
                        // end with "||". For example, "a||b" gives 2, and a string with no
                        // separator gives 1.
                        return Regex.Split(tmp, "\\|\\|").Length;
                    }
                }

                // Also returned when the probe-equals-1 path gets a string that is too short to
                // count.
                return 0;
            }
        }
    }
}
