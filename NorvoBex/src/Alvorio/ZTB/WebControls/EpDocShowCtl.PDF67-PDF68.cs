/*
 * Two nested viewer variants of the web control turn settings into client-side script text. Every
 * literal comes from the string table, and the control's values are spliced in between those
 * pieces. PDF67 counts images by splitting the string returned for image index 0, and it supplies
 * a fixed two-entry sign-info map. PDF68 builds object markup from the requested size, and builds
 * an init script from the parent's permission flags and application settings. When the parent
 * carries a code parameter, the init script also carries an activation code fetched by an HTTP
 * POST. InitScript overwrites PDF68's three configuration fields on each call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using NorvoBex.TBFile;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF67 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Returns the number of pieces produced by splitting the string for image index 0 on a
            /// table-supplied regex pattern. Two pattern matches give three pieces, so the count is
            /// 3.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                try
                {
                    string imgStr = GetImgStr(0, strLicenseKey);
                    // Null or empty is answered before splitting, because Regex.Split on an empty
                    // string returns one empty element and would report 1.
                    if (string.IsNullOrEmpty(imgStr))
                    {
                        return 0;
                    }
                    // The count is matches plus one. A trailing match adds an empty final piece,
                    // and that piece is counted too.
                    return Regex.Split(imgStr, StringTable.StringTable.GetString2(3522138)).Length;
                }
                catch
                {
                    // Any exception from fetching or splitting is swallowed, and the method
                    // reports one image instead of failing.
                    return 1;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // A new dictionary is built on each call. Both keys and both values are looked up
                // from the string table, so callers can modify their copy without affecting later
                // calls.
                return new Dictionary<string, string>
				{
					{
						StringTable.StringTable.GetString2(3515466),
						StringTable.StringTable.GetString2(3565516)
					},
					{
						StringTable.StringTable.GetString2(3515498),
						StringTable.StringTable.GetString2(3565524)
					}
				};
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        public partial class PDF68 : AbstractDoc, IPdf
        {
            public bool IsH5;

            /// <summary>
            /// Overwritten by InitScript with the application setting read there. When it is null
            /// or empty, no extra-script block is emitted.
            /// </summary>
            private string appExtraScript;

            /// <summary>
            /// Set by InitScript from configuration. Only a non-empty value adds the server-related
            /// option fragments.
            /// </summary>
            private string appServerAddress;
            /// <summary>
            /// Set by InitScript from configuration. Only a non-empty value adds the license option
            /// fragment.
            /// </summary>
            private string appLicenseFile;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Width, Height and parent.PDFTip are each inserted twice, so both markup sections
                // get the same size and tip. Unit.ToString renders values such as Unit.Pixel(800)
                // as "800px" and Unit.Percentage(100) as "100%".
                return StringTable.StringTable.GetString2(4319828) + Width.ToString()
                    + StringTable.StringTable.GetString2(3500424) + Height.ToString()
                    + StringTable.StringTable.GetString2(3515640) + parent.PDFTip
                    + StringTable.StringTable.GetString2(4320024) + Width.ToString()
                    + StringTable.StringTable.GetString2(3500424) + Height.ToString()
                    + StringTable.StringTable.GetString2(3515640) + parent.PDFTip
                    + StringTable.StringTable.GetString2(4320252);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // Three buffers are used: viewerOptions collects option entries, viewerSetup
                // collects setup statements, and script is the outer wrapper into which both are
                // spliced at the end.
                StringBuilder script = new StringBuilder();
                StringBuilder viewerOptions = new StringBuilder();
                StringBuilder viewerSetup = new StringBuilder();
                // For each permission flag, false appends a fixed fragment, while true embeds
                // bool.ToString() between two fragments. The embedded text is therefore "True",
                // with a capital T.
                if (!parent.CanOpenCloseFile)
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3749170));
                }
                else
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3749258) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                }
                if (!parent.CanPrintFile)
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3749336));
                }
                else
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3515864) + parent.CanPrintFile.ToString() + StringTable.StringTable.GetString2(3515914));
                }
                if (!parent.CanSignFile)
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3749396));
                }
                else
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3515922) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
                }
                if (!parent.CanHandSignFile)
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3749576));
                }
                else
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3749636) + parent.CanHandSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
                }
                // Appended unconditionally, between the hand-sign and remark entries.
                viewerOptions.Append(StringTable.StringTable.GetString2(3749686));
                // Unlike the flags above, CanRemarkFile only selects one of two fixed fragments
                // and embeds no value.
                if (!parent.CanRemarkFile)
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3516052));
                }
                else
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3516114));
                }
                // Configuration is read on every call. A missing key yields null, which skips the
                // block.
                appServerAddress = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1590006)];
                if (!string.IsNullOrEmpty(appServerAddress))
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3516174) + appServerAddress + StringTable.StringTable.GetString2(3386400));
                    viewerOptions.Append(StringTable.StringTable.GetString2(3516216));
                    viewerOptions.Append(StringTable.StringTable.GetString2(3516268));
                }
                appLicenseFile = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3749916)];
                if (!string.IsNullOrEmpty(appLicenseFile))
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3749936) + appLicenseFile + StringTable.StringTable.GetString2(3749998));
                }
                // Kept in a local variable rather than a field. It adds an option entry only when
                // non-empty.
                string appSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3750014)];
                if (!string.IsNullOrEmpty(appSetting))
                {
                    viewerOptions.Append(StringTable.StringTable.GetString2(3750034) + appSetting + StringTable.StringTable.GetString2(2479720));
                }
                // Without a code parameter, setup needs no remote call and embeds only the
                // parent's RegisterKey.
                if (string.IsNullOrEmpty(parent.BZTCodeParam))
                {
                    viewerSetup.Append(StringTable.StringTable.GetString2(3626910));
                    viewerSetup.Append(StringTable.StringTable.GetString2(3825158));
                    viewerSetup.Append(StringTable.StringTable.GetString2(3985004) + parent.RegisterKey + StringTable.StringTable.GetString2(2479720));
                }
                else
                {
                    // The parameter must be a flat JSON object of strings. Invalid JSON throws
                    // from JsonConvert, and any of the four required keys that is missing throws
                    // KeyNotFoundException out of InitScript. The fifth key is optional and
                    // defaults to "".
                    Dictionary<string, string> codeParams = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    string accessKey = codeParams[StringTable.StringTable.GetString2(1704362)];
                    string secretKey = codeParams[StringTable.StringTable.GetString2(1704380)];
                    string paramValue = codeParams[StringTable.StringTable.GetString2(91776)];
                    string serviceUrl = codeParams[StringTable.StringTable.GetString2(1704334)];
                    string extParam = "";
                    if (codeParams.ContainsKey(StringTable.StringTable.GetString2(1272966)))
                    {
                        extParam = codeParams[StringTable.StringTable.GetString2(1272966)];
                    }
                    // A token is derived from the access key and the UTF-8 bytes of the secret
                    // key, with the lifetime argument 120. The POST body fills format slots {0} to
                    // {3} with paramValue, utcTime, token and extParam, in that order.
                    long utcTime = NorvoBex.ComFunction.GetUTCTime();
                    string token = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(new AlvorioServiceSecurity.Util.Mac(accessKey, Encoding.UTF8.GetBytes(secretKey)), 120L);
                    string postData = string.Format(StringTable.StringTable.GetString2(3627086), new object[] { paramValue, utcTime, token, extParam });
                    // The response body is deserialized into TBFileCAQRResponse. If it yields a
                    // null response or a null custom section, reading activecode below throws.
                    TBFileCAQRResponse response = Newtonsoft.Json.JsonConvert.DeserializeObject<TBFileCAQRResponse>(NorvoBex.ComFunction.PostMsg(serviceUrl, Encoding.UTF8.GetBytes(postData)).RtnContent);
                    // The batch flag only picks the opening setup fragment. The fragments that
                    // follow are the same for both cases.
                    if (parent.isBZTBatchSign)
                    {
                        viewerSetup.Append(StringTable.StringTable.GetString2(3627280));
                    }
                    else
                    {
                        viewerSetup.Append(StringTable.StringTable.GetString2(3627328));
                    }
                    viewerSetup.Append(StringTable.StringTable.GetString2(3825158));
                    // The URL is lowercased before the containment test, so its own casing does
                    // not matter, while the table text is compared as is.
                    if (serviceUrl.ToLower().Contains(StringTable.StringTable.GetString2(3627376)))
                    {
                        viewerSetup.Append(StringTable.StringTable.GetString2(3627388));
                    }
                    viewerSetup.Append(StringTable.StringTable.GetString2(3627484));
                    viewerSetup.Append(StringTable.StringTable.GetString2(3985004) + parent.RegisterKey + StringTable.StringTable.GetString2(2479720));
                    // The fetched activation code and extParam are embedded; an empty extParam
                    // still emits its fragment pair.
                    viewerSetup.Append(StringTable.StringTable.GetString2(3627618) + response.custom.activecode + StringTable.StringTable.GetString2(2479720));
                    viewerSetup.Append(StringTable.StringTable.GetString2(3627738) + extParam + StringTable.StringTable.GetString2(2479720));
                }
                appExtraScript = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3985040)];
                if (!string.IsNullOrEmpty(appExtraScript))
                {
                    // The configured text is wrapped between two fixed fragments and placed after
                    // the branch-specific setup.
                    viewerSetup.Append(StringTable.StringTable.GetString2(3985084) + appExtraScript + StringTable.StringTable.GetString2(3985130));
                }
                // These entries are appended on both branches. CanOpenCloseFile feeds two entries,
                // CanSignFile three and CanRemarkFile five, each through its own fragment.
                viewerSetup.Append(StringTable.StringTable.GetString2(3985144) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985196) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985248));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985314) + parent.CanPrintFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985366) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985420) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985474) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3553970));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985676) + parent.CanFullScreen.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985730) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985784) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985838) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985892) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                viewerSetup.Append(StringTable.StringTable.GetString2(3985946) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                // The first two pieces are written with AppendLine, so each ends with a newline.
                // The pieces appended after them do not.
                script.AppendLine(StringTable.StringTable.GetString2(4320702));
                script.AppendLine(StringTable.StringTable.GetString2(4320800));
                // Fragments for a disabled sign permission and for special signing are added
                // before the main body, independently of each other.
                if (!parent.CanSignFile)
                {
                    script.Append(StringTable.StringTable.GetString2(4321050));
                }
                if (parent.IsSpecialSign)
                {
                    script.Append(StringTable.StringTable.GetString2(4321074));
                }
                // The body splices viewerOptions and then viewerSetup between fixed fragments, so
                // options always precede setup.
                script.Append(StringTable.StringTable.GetString2(4321194) + viewerOptions.ToString()
                    + StringTable.StringTable.GetString2(4321676) + viewerSetup.ToString()
                    + StringTable.StringTable.GetString2(1184));
                // The two replacements run on the finished text. They therefore also alter any
                // matching text inside configuration values, the register key or the activation
                // code spliced in above.
                return script.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                StringBuilder script = new StringBuilder();
                // A single fixed fragment; the builder only wraps it.
                script.Append(StringTable.StringTable.GetString2(4322132));
                return script.ToString();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                StringBuilder script = new StringBuilder();
                // Returns one fixed fragment with no parent-dependent values.
                script.Append(StringTable.StringTable.GetString2(4322480));
                return script.ToString();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return "";
            }
        }
    }
}
