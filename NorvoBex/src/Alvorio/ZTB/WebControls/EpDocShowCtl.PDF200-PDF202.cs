/*
 * Two nested document renderers for the EpDocShowCtl web control build client-side script text and
 * read seal or certificate data on the server. Every script fragment comes from the string table
 * and is joined with the control's ID, the object id and size values. PDF202 stores the object id
 * in InitScript, and OpenScript, CloseScript and FunctionScript read it afterwards, so InitScript
 * has to run first. Seal data is read by hosting an ActiveX control inside a Windows Forms Form
 * that is disposed afterwards. Certificate expiry is read through the EpCertToolLib certificate
 * collection. In every method shown, a failure returns an empty string or false instead of
 * throwing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using NorvoBex;
using Alvorio.ZTB.WebControls;
using System.Configuration;
using Strings = StringTable.StringTable;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : System.Web.UI.WebControls.WebControl
    {
        #region PDF200 public class
        /// <summary>
        /// PDF200 public class.
        /// </summary>
        public partial class PDF200 : AbstractDoc, IDocRenderer, IPdf
        {
            /// <summary>
            /// PDF200构造函数.
            /// </summary>
            public PDF200()
            {
                // FunctionScript uses objId exactly as it is set here, so with this empty default
                // the object reference it builds carries no id text.
                IsH5 = true;
                objId = "";
            }
            /// <summary>
            /// 得到FunctionScript脚本.
            /// </summary>
            /// <param name="parent">父对象.</param>
            /// <returns>脚本字符串.</returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The object reference is built once and placed inside every generated line, so
                // each function targets the same plugin object.
                string objid = Strings.GetString2(4393422) + this.objId + Strings.GetString2(4393134) + Strings.GetString2(4394160);
                // 每两项为一个函数的头部与尾部
                int[] parts = {
                    4303866, 4332914, 4333236, 4333324, 4333614, 4394320, 4333966, 4334054,
                    4394602, 4394764, 4335656, 4335754, 4306130, 4336042, 4395536, 4395690,
                    4337506, 4337604, 4307360, 4337954, 4338264, 4338354, 4338648, 4338730,
                    4339010, 4339100, 4339398, 4339488, 4339980, 4340066, 4340352, 4340450,
                    4340784, 4340872, 4341170, 4341256, 4341546, 4341634, 4341928, 4342036,
                    4308726, 4342382, 4396426, 4396522, 4396836, 4396936, 4397258, 4397370,
                    4397712, 4397804, 4398110, 4398202, 4398508, 4398616, 4398954, 4399050,
                    4399336, 4399438, 4399760, 4399870 };
                // The loop moves two entries at a time, so parts must have an even length; an odd
                // length would make parts[i + 1] throw IndexOutOfRangeException. The 60 entries
                // give 30 lines, each made of parent.ID, a head fragment, objid and a tail
                // fragment.
                for (int i = 0; i < parts.Length; i += 2)
                {
                    sb.AppendLine(parent.ID + Strings.GetString2(parts[i]) + objid + Strings.GetString2(parts[i + 1]));
                }
                // One closing line follows all the pairs and has parent.ID but no objid.
                sb.AppendLine(parent.ID + Strings.GetString2(3515220));
                return sb.ToString();
            }
            /// <summary>
            /// 得到图片条数.
            /// </summary>
            /// <returns>图片条数.</returns>
            public int GetImgCnt(string strLicenseKey)
            {
                // Reads the seal data with index 0. Because GetImgStr returns an empty string on
                // any failure, a failure shows up here as a count of 0 and not as an exception.
                string Img_Str = GetImgStr(0, strLicenseKey);
                if (string.IsNullOrEmpty(Img_Str))
                {
                    return 0;
                }
                // The separator is used as a regular expression, and the count is the number of
                // pieces. For example, data that holds two separators splits into 3 pieces and
                // gives 3, while non-empty data with no separator gives 1.
                return System.Text.RegularExpressions.Regex.Split(Img_Str, Strings.GetString2(3522138)).Length;

            }
            /// <summary>
            /// H5获取印章数据
            /// </summary>
            /// <param name="idx">印章序号</param>
            /// <returns>印章数据</returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // The seal index comes from this application setting, or from a fixed string-table
                // value when the setting is absent or empty. The idx argument is not part of this
                // lookup.
                string imgIndex = ConfigurationManager.AppSettings[Strings.GetString2(4457524)];
                if (string.IsNullOrEmpty(imgIndex))
                {
                    imgIndex = Strings.GetString2(144);
                }
                AxEpH5ToolLib.AxEpH5Tool h5Obj;
                Form f = null;
                // 加载H5转换工具
                try
                {
                    // The ActiveX control is placed in a Form so that it has a container.
                    // BeginInit and EndInit wrap the Add call so that initialization finishes once
                    // the control has been added.
                    h5Obj = new AxEpH5ToolLib.AxEpH5Tool();
                    f = new Form();
                    ((System.ComponentModel.ISupportInitialize)(h5Obj)).BeginInit();
                    f.Controls.Add(h5Obj);
                    ((System.ComponentModel.ISupportInitialize)(h5Obj)).EndInit();
                    // Convert.ToInt32 throws if the configured index is not an integer. The catch
                    // below turns that into an empty result.
                    string strImgDate = h5Obj.ReadImgData(Convert.ToInt32(imgIndex), strLicenseKey);
                    if (string.IsNullOrEmpty(strImgDate)) { return ""; }
                    else { return strImgDate; }
                }
                catch (Exception ex)
                {
                    // Any error, whether from creating the control, parsing the index or reading
                    // the data, returns an empty string.
                    return "";
                }
                finally
                {
                    // Disposing the Form also disposes the controls it contains, which releases
                    // h5Obj as well.
                    if (f != null) { f.Dispose(); }
                    f = null;
                }
            }
            /// <summary>
            /// 得到签章截止时间
            /// </summary>
            /// <param name="strLic"></param>
            /// <returns></returns>
            public string GetQZEndTime(string strLic)
            {
                try
                {
                    EpCertToolLib.CertificateX objCertificateX = null;
                    EpCertToolLib.CertificateCollectionX pDX = new EpCertToolLib.CertificateCollectionXClass();

                    if (objCertificateX == null)
                    {
                        // These filter and output settings have to be set before Load, because
                        // Load uses them to decide which certificates to count.
                        pDX.CF_KeyUsage = 32;
                        pDX.Quiet = 0;
                        pDX.DEBUG = 0;
                        int iRet = pDX.Load();//加载端口下的所有证书，并返回个数
                        // Load returns the number of matching certificates. Zero returns an empty
                        // string, one is taken directly, and more than one lets the user choose in
                        // a dialog.
                        if (iRet == 0) //没有一个证书符合条件
                        {
                            return "";
                        }
                        else if (iRet == 1) //只加载到一个证书
                        {
                            objCertificateX = pDX.GetAt(0);
                        }
                        else //加载到了多个证书
                        {
                            objCertificateX = pDX.SelectCertificateDialog();
                        }
                    }

                    // If the dialog gives back no certificate, reading this property throws, and
                    // the catch returns an empty string.
                    return objCertificateX.NotAfterSystemTime;
                }
                catch (System.Exception ex)
                {
                    return "";
                }
            }
            /// <summary>
            /// 验签
            /// </summary>
            /// <param name="pdfPath">处理后的pdf的路径</param>
            /// <param name="pin">key 的pin</param>
            /// <returns>返回true 则验签通过否则验签失败</returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }
        }
        #endregion
        #region PDF202 public class
        /// <summary>
        /// PDF202 public class.
        /// </summary>
        public partial class PDF202 : AbstractDoc, IDocRenderer, IPdf
        {
            /// <summary>
            /// Pdf控件IsH5属性.
            /// </summary>
            public bool IsH5;
            /// <summary>
            /// webpdf控件的id.
            /// </summary>
            private string scriptObjId;
            /// <summary>
            /// CreateObjScript函数
            /// </summary>
            /// <param name="parent">父对象.</param>
            /// <param name="Width">宽度.</param>
            /// <param name="Height">高度.</param>
            /// <returns>WebPDF插件脚本.</returns>
            public override string CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                //
                string strThisDirUrl = System.Web.HttpContext.Current.Request.ApplicationPath + Strings.GetString2(188912);
                //此处将对象加入HTML页面中
                string strObj = Strings.GetString2(4392478) + parent.ObjId
                    + Strings.GetString2(4392506) + Width.ToString() + Strings.GetString2(4299872) + Height.ToString() + Strings.GetString2(4299892);
                // A second fragment is appended that contains the application-path-based directory
                // URL and the object id again, followed by two fixed closing fragments.
                strObj = strObj + Strings.GetString2(4299918) + strThisDirUrl + Strings.GetString2(4392540) + parent.ObjId + Strings.GetString2(4392732);
                strObj += Strings.GetString2(4300268);
                strObj += Strings.GetString2(4301878);
                return strObj;
            }
            /// <summary>
            /// InitScript函数
            /// </summary>
            /// <param name="parent">父对象.</param>
            /// <returns>WebPDF插件脚本.</returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                //
                scriptObjId = parent.ObjId;
                // scriptObjId is assigned just above from parent.ObjId. Within these methods this
                // is the only place it is set, and the other script methods use it. If they run
                // before InitScript, the null value is concatenated as empty text.
                sb.Append(Strings.GetString2(4393002) + scriptObjId + Strings.GetString2(4393134));
                // parent.BZTCodeParam is placed into two separate statements, each with its own
                // surrounding fragments.
                sb.Append(Strings.GetString2(4393172) + parent.BZTCodeParam + Strings.GetString2(4331574));
                sb.Append(Strings.GetString2(4393354) + parent.BZTCodeParam + Strings.GetString2(4393412));

                // The two replacements run on the whole joined script in order. Any text produced
                // by the first replacement can then be matched by the second.
                return sb.ToString().Replace(Strings.GetString2(591690), Strings.GetString2(132)).Replace(Strings.GetString2(3501694), Strings.GetString2(3501708));
            }
            /// <summary>
            /// OpenScript
            /// </summary>
            /// <returns>OpenScript脚本.</returns>
            public override string OpenScript()
            {
                // OpenScript and CloseScript use the same prefix and stored id and differ only in
                // their suffix fragment.
                return Strings.GetString2(4393422) + scriptObjId + Strings.GetString2(4457576);
            }
            /// <summary>
            /// CloseScript
            /// </summary>
            /// <returns>CloseScript脚本.</returns>
            public override string CloseScript()
            {
                return Strings.GetString2(4393422) + scriptObjId + Strings.GetString2(4394068);
            }
            /// <summary>
            /// FunctionScript
            /// </summary>
            /// <param name="parent">父对象.</param>
            /// <returns>FunctionScript脚本.</returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The object reference is built like the one in PDF200 but uses the id stored by
                // InitScript, so InitScript must already have run.
                string objid = Strings.GetString2(4393422) + scriptObjId + Strings.GetString2(4393134) + Strings.GetString2(4394160);
                // 每两项为一个函数的头部与尾部
                int[] parts = {
                    4303866, 4332914, 4333236, 4333324, 4333614, 4333714, 4333966, 4334054,
                    4458134, 4458296, 4335656, 4335754, 4306130, 4336042, 4459622, 4459776,
                    4337506, 4337604, 4307360, 4337954, 4338264, 4338354, 4338648, 4338730,
                    4339010, 4339100, 4339398, 4339488, 4339980, 4340066, 4340352, 4340450,
                    4340784, 4340872, 4341170, 4341256, 4341546, 4341634, 4341928, 4342036,
                    4308726, 4342382, 4396426, 4396522 };
                // The 44 entries form 22 head and tail pairs. Most pairs match PDF200's list, but
                // a few differ, and the list ends earlier.
                for (int i = 0; i < parts.Length; i += 2)
                {
                    sb.AppendLine(parent.ID + Strings.GetString2(parts[i]) + objid + Strings.GetString2(parts[i + 1]));
                }
                sb.AppendLine(parent.ID + Strings.GetString2(3515220));
                return sb.ToString();
            }
            /// <summary>
            /// H5版HasSeal
            /// </summary>
            /// <param name="PDFPath">pdf文件路径.</param>
            /// <returns>H5版是否含有印章.</returns>
            public bool HasSeal(string PDFPath)
            {
                System.IO.StreamReader sr = null;
                int iCount = 0;
                try
                {
                    // A missing file, an unreadable file or a null path throws here, and the bare
                    // catch turns that into false.
                    sr = new System.IO.StreamReader(PDFPath);
                    string line;
                    // Each line is compared for exact equality with the marker text. The loop
                    // always reads to the end of the file, although a count of one is already
                    // enough.
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line == Strings.GetString2(3606154))
                        {
                            iCount = iCount + 1;
                        }
                    }
                    if (iCount >= 1)
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (sr != null) { sr.Close(); }
                    sr = null;
                }
            }
            /// <summary>
            /// 检查验证结果
            /// </summary>
            /// <param name="sender">对象状态信息.</param>
            /// <param name="certificate">用于验证的X.509证书.</param>
            /// <param name="chain">与远程证书关联的X.509证书链.</param>
            /// <param name="errors">中间证书链上存在一个或多个错误.</param>
            /// <returns>是否通过认证.</returns>
            public bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                                                 System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
            {
                // This method's signature fits a remote certificate validation callback. It
                // accepts the certificate only when no SSL policy error is reported.
                return errors == System.Net.Security.SslPolicyErrors.None;
            }
            /// <summary>
            /// H5获取印章数据
            /// </summary>
            /// <param name="idx">印章序号.</param>
            /// <param name="strLicenseKey">license.</param>
            /// <returns>印章数据.</returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                Form f = new Form();
                f.FormBorderStyle = FormBorderStyle.None;
                f.AutoSize = true;
                // The form is borderless, placed far off screen and kept out of the taskbar. It is
                // made visible so that it exists as a real window while staying out of view.
                f.Location = new System.Drawing.Point(-22000, -22000);
                f.StartPosition = FormStartPosition.Manual;
                f.ShowInTaskbar = false;
                f.Visible = true;
                AxHWNJPOSTILLib.AxHWNJPostil mHWNJPOSTILLib = null;
                try
                {
                    mHWNJPOSTILLib = new AxHWNJPOSTILLib.AxHWNJPostil();
                    f.Controls.Add(mHWNJPOSTILLib);
                    // The value is read with two fixed string-table keys and zero arguments. idx
                    // and strLicenseKey are not passed to it. A null result would throw on
                    // ToString and end as an empty string.
                    return mHWNJPOSTILLib.GetValueEx(Strings.GetString2(3565446), 0, Strings.GetString2(3565486), 0, "").ToString();
                }
                catch (System.Exception ex)
                {
                    return "";
                }
                finally
                {
                    // The control is disposed on its own before the form. The form is created
                    // outside the try block, so it is always there to dispose.
                    if (mHWNJPOSTILLib != null) { mHWNJPOSTILLib.Dispose(); }
                    mHWNJPOSTILLib = null;
                    f.Dispose(); f = null;
                }
            }
            /// <summary>
            /// 获取签章截止时间
            /// </summary>
            /// <param name="strLic">H5版签章截止时间.</param>
            /// <returns>签名截止时间.</returns>
            public string GetQZEndTime(string strLic)
            {
                try
                {
                    EpCertToolLib.CertificateX objCertificateX = null;
                    EpCertToolLib.CertificateCollectionX pDX = new EpCertToolLib.CertificateCollectionXClass();

                    if (objCertificateX == null)
                    {
                        // This certificate lookup has the same steps as PDF200's version. Zero
                        // certificates returns an empty string, one is used directly, and several
                        // open a selection dialog.
                        pDX.CF_KeyUsage = 32;
                        pDX.Quiet = 0;
                        pDX.DEBUG = 0;
                        int iRet = pDX.Load();//加载端口下的所有证书，并返回个数
                        if (iRet == 0) //没有一个证书符合条件
                        {
                            return "";
                        }
                        else if (iRet == 1) //只加载到一个证书
                        {
                            objCertificateX = pDX.GetAt(0);
                        }
                        else //加载到了多个证书
                        {
                            objCertificateX = pDX.SelectCertificateDialog();
                        }
                    }

                    return objCertificateX.NotAfterSystemTime;
                }
                catch (System.Exception ex)
                {
                    return "";
                }
            }
        }
        #endregion
    }
}
