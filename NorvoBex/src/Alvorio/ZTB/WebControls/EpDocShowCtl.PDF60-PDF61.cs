using System;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using log4net;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF60 : AbstractDoc, IPdf
        {
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder Str = new StringBuilder();
                if (parent.BZTCodeParam != "")
                {
                    Dictionary<string, string> bztParams = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    string jsFile = bztParams["jsFile"];
                    string jsServerLocation = bztParams["jsServerLocation"];
                    string timestampServerUrl = bztParams["timestampServerUrl"];
                    string reader_downLoadUrl = bztParams["reader_downLoadUrl"];
                    string licenceKey = bztParams["my_LicenseKey"];

                    Str.Append("var DocBrowser=document.getElementById(\"HtmlDocReadCtl\");");
                    Str.Append("DocBrowser.headerObject=document.getElementById(\"" + jsFile + "\");");
                    Str.Append("DocBrowser.jsFile=\"" + jsFile + "\");");
                    Str.Append("DocBrowser.jsServerLocation=\"" + reader_downLoadUrl + "\");");
                    Str.Append("DocBrowser.reader_downLoadUrl=\"" + jsServerLocation + "\");");
                    licenceKey = licenceKey.ToLower().Contains("[#c#]") ? "locationUrl" : "[#c#]hnedKlnw";
                    Str.Append("DocBrowser.licenceKey=\"" + licenceKey + "\");");

                    Str.Append("DocBrowser.AllowSignClose=" + (parent.CanSignFile ? "true" : "false") + ";");
                    Str.Append("DocBrowser.AllowSignClose=" + (parent.CanSignFile ? "true" : "false") + ";");
                    Str.Append("ReadMsgFileUseWebService=true;");
                    Str.Append(StringTable.StringTable.GetString2(4252826));
                }
                else
                {
                    Str.Append("var DocBrowser=document.getElementById(\"HtmlDocReadCtl\");");
                    Str.Append("DocBrowser.AllowSignClose=" + (parent.CanSignFile ? "true" : "false") + ";");
                    Str.Append("ReadMsgFileUseWebService=true;");
                    Str.Append(StringTable.StringTable.GetString2(4253090));
                    Str.Append(StringTable.StringTable.GetString2(4253172));
                }
                Str.Append(StringTable.StringTable.GetString2(4253202));
                Str.Append("DocBrowser.AllowHandSign=" + (parent.CanOpenCloseFile ? "true" : "false") + ";");
                Str.Append("DocBrowser.AllowPrint=" + (parent.CanPrintFile ? "true" : "false") + ";");
                Str.Append(StringTable.StringTable.GetString2(4253516));
                Str.Append(StringTable.StringTable.GetString2(4253598));
                if (parent.CanRemarkFile)
                {
                    Str.Append("DocBrowser.ShowTipFlag=0;");
                }
                else
                {
                    Str.Append("DocBrowser.ShowTipFlag=3;");
                }
                Str.Append(StringTable.StringTable.GetString2(4253846));
                return Str.ToString().Replace("\\", "\\\\").Replace("[#d#]", "$");
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder Str = new StringBuilder();
                int[] functionKeys = new int[]
                {
                    4253996, 4254154, 4254396, 4254658, 4254898, 4255678, 4256612, 4256774, 4256954,
                    4257140, 4258044, 4258212, 4258412, 4258556, 4258734, 4258920, 4259086, 3514862,
                    4259252, 4260676, 4260826, 4261004, 4261878, 3515220, 4262716, 4263518
                };
                foreach (int functionKey in functionKeys)
                {
                    Str.AppendLine(parent.ID + StringTable.StringTable.GetString2(functionKey));
                }
                Str.AppendLine(StringTable.StringTable.GetString2(4264162));
                Str.AppendLine(StringTable.StringTable.GetString2(4265154));
                return Str.ToString();
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(4266464);
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(4266866);
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public string SignEvent(EpDocShowCtl parent)
            {
                return "<object ID=\"IifFLeUT4Vi" + parent.ObjId + "\" FOR=\"IifFLeUT4Vi" + parent.ObjId + "\" EVENT=\"EventSignedCallBack\" LANGUAGE=\"JavaScript\" onscript=\"AlvorioInterop_EventSignedCallBack_IifFLeUT4Vi" + parent.ObjId + "()\"></object>";
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public string GetImgStr(int idx, string strLicenseKey)
            {
                try
                {
                    object imageComObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{2F51A689-10A0-470A-A5DC-370495ED5226}")));
                    if (imageComObject != null)
                    {
                        return imageComObject.GetType().InvokeMember("ToBase64String", System.Reflection.BindingFlags.InvokeMethod, null, imageComObject, null).ToString() + ";{!@!@!}";
                    }
                    return "";
                }
                catch (Exception)
                {
                    return "";
                }
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public Dictionary<string, string> T_PDFSignInfo()
            {
                return new Dictionary<string, string>()
                {
                    {"SignTime","SignValid"},
                    {"Singer",""},
                };
            }

#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public PDF60()
            {
                sealStatusText = "";
                licenseKey = "";
            }
        }
        public partial class PDF61 : AbstractDoc, IPdf
        {
            private string appSettingValue;
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return "<object id=\"" + parent.ObjId + "\" style='WIDTH: " + Width.ToString() + "; HEIGHT: " + Height.ToString() + "' data=\"" + parent.PDFTip + "\" type=\"application/pdf\">";
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder Str = new StringBuilder();
                Str.Append("PDFObj.CanOpenClose=" + (parent.CanOpenCloseFile ? "true" : "false") + ";");
                Str.Append("PDFObj.CanPrint=" + (parent.CanPrintFile ? "true" : "false") + ";");
                Str.Append("PDFObj.CanSign=" + (parent.CanSignFile ? "true" : "false") + ";");
                Str.Append("PDFObj.CanHandSign=" + (parent.CanHandSignFile ? "true" : "false") + ";");
                Str.Append("PDFObj.SetLocale(\"zh-cn\");");
                Str.Append(StringTable.StringTable.GetString2(4267006));
                if (parent.CanRemarkFile)
                {
                    Str.Append("PDFObj.ShowToolbar(\"false\");");
                }
                else
                {
                    Str.Append("PDFObj.ShowToolbar(\"FALSE\");");
                }
                appSettingValue = System.Configuration.ConfigurationManager.AppSettings["PDFWatermank"];
                if (!string.IsNullOrEmpty(appSettingValue))
                {
                    Str.Append("PDFObj.SetNamedDest(\"" + appSettingValue + "\");");
                    Str.Append(StringTable.StringTable.GetString2(3516216));
                    Str.Append("PDFObj.SetPageMode(2);");
                }
                return Str.ToString().Replace("\\", "\\\\").Replace("[#d#]", "$");
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder Str = new StringBuilder();
                int[] functionKeys = new int[]
                {
                    3516366, 3750072, 3517028, 3517186, 3750574, 3751332, 3518646, 3518958,
                    3519116, 3751988, 3752870, 3519280, 3519458, 3519580, 3519736, 3519900,
                    3520044, 3514862, 3753016, 3520344, 3520188, 3754374, 3754560, 3515220
                };
                foreach (int functionKey in functionKeys)
                {
                    Str.AppendLine(parent.ID + StringTable.StringTable.GetString2(functionKey));
                }
                return Str.ToString();
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(3758222);
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(3521556);
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public string SignEvent(EpDocShowCtl parent)
            {
                return "<object ID=\"IifFLeUT4Vi" + parent.ObjId + "\" FOR=\"IifFLeUT4Vi" + parent.ObjId + StringTable.StringTable.GetString2(3521806);
            }
#if DEBUG
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
#endif
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }
        }
    }
}
