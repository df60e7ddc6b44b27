/*
 * Builds the markup and script text that embed and drive document viewers for the EpDocShowCtl
 * control, as nested viewer classes. PDF204 and PDF209 emit an element sized from the control's
 * Width and Height whose source path joins the application root with the control's ObjId. PDF204
 * also emits init, open, close and function-wrapper scripts keyed by the object id it stores
 * during InitScript, so InitScript must run before OpenScript, CloseScript or FunctionScript.
 * PDF203 builds one combined init script: it creates the viewer classes named in configuration and
 * collects their init scripts. It passes per-viewer parameters through the parent's H5Param
 * property, which PDF204's InitScript reads back.
 */
namespace Alvorio.ZTB.WebControls
{
    using EpCertToolLib;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web;
    using System.Web.UI.WebControls;

    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF202 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IDocRenderer, EpDocShowCtl.IPdf
        {
            /// <summary>
            /// Returns a new two-entry map on every call, with both values empty, so a caller can
            /// fill it without affecting other callers.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                return new Dictionary<string, string>
            {
                {
                    StringTable.StringTable.GetString2(3515466),
                    ""
                },
                {
                    StringTable.StringTable.GetString2(3515498),
                    ""
                }
            };
            }

            /// <summary>
            /// Marks the viewer as H5 and starts it with an empty script object id.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]

            public PDF202()
            {
                IsH5 = true;
                scriptObjId = "";
            }
        }

        /// <summary>
        /// Combines the init scripts of other viewers, chosen by configuration, into a single
        /// options payload embedded in its own script.
        /// </summary>
        public class PDF203 : PDF99
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            public override string InitScript(EpDocShowCtl parent)
            {
                Dictionary<string, string> options = new Dictionary<string, string>();
                List<string> docScripts = new List<string>();
                StringBuilder script = new StringBuilder();
                options.Add(StringTable.StringTable.GetString2(4392908), StringTable.StringTable.GetString2(1581130));
                string objId = parent.ObjId;
                // A missing appSetting comes back null, and IsNullOrEmpty treats it like an empty
                // one, so both get the fixed default. PDF204.InitScript uses the same key and
                // default, so the two agree.
                string text = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(4392776)];
                if ((string.IsNullOrEmpty(text)))
                {
                    text = StringTable.StringTable.GetString2(4392816);
                }

                options.Add(StringTable.StringTable.GetString2(4392962), text);
                // A semicolon-separated list of viewer names. For example, "A;B" gives two
                // lookups, and each name gets a fixed fragment and then a namespace prefix before
                // it is resolved in this assembly.
                string docTypes = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(4461034)];
                if ((!(string.IsNullOrEmpty(docTypes))))
                {
                    string[] docTypeNames = docTypes.Split(';');
                    for (int i = 0; (i < docTypeNames.Length); i = (i + 1))
                    {
                        string typeName = (StringTable.StringTable.GetString2(4461056) + docTypeNames[i]);
                        // Assembly.GetType returns null for an unknown name, so an entry that does
                        // not resolve is skipped instead of failing the whole script.
                        Type viewerType = GetType().Assembly.GetType((StringTable.StringTable.GetString2(12056) + typeName));
                        if ((!(viewerType == null)))
                        {
                            // Activator.CreateInstance needs a public parameterless constructor on
                            // the resolved type.
                            IDoc doc = (Activator.CreateInstance(viewerType) as IDoc);
                            Dictionary<string, string> h5Params = new Dictionary<string, string>();
                            h5Params.Add(StringTable.StringTable.GetString2(4461066), StringTable.StringTable.GetString2(132));
                            // H5Param is overwritten before each nested InitScript, so that call
                            // sees a one-entry JSON object. After the loop it keeps the value
                            // written for the last viewer that resolved. PDF204.InitScript
                            // deserializes it and overrides a setting only for the keys it finds.
                            parent.H5Param = JsonConvert.SerializeObject(h5Params);
                            docScripts.Add(doc.InitScript(parent));
                        }
                    }
                }

                // The list is first serialized to JSON array text and then stored as a string
                // value. In optionsJson it therefore appears as an escaped string: ["s1"] becomes
                // "[\"s1\"]".
                options.Add(StringTable.StringTable.GetString2(4461088), JsonConvert.SerializeObject(docScripts));
                string optionsJson = JsonConvert.SerializeObject(options);
                // The options JSON is embedded twice, in two separate statements that follow the
                // object-id statement.
                script.Append(StringTable.StringTable.GetString2(4393002) + objId + StringTable.StringTable.GetString2(4393134));
                script.Append(StringTable.StringTable.GetString2(4331446) + optionsJson + StringTable.StringTable.GetString2(4331574));
                script.Append(StringTable.StringTable.GetString2(4393354) + optionsJson + StringTable.StringTable.GetString2(4393412));
                // After assembly, two fixed substitutions from the string table are applied to the
                // whole script. The first uses the same replacement string that the loop stores as
                // the h5Params value.
                return script.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
            }
        }


        /// <summary>
        /// A viewer that renders its own element and init script and exposes open, close and
        /// per-function wrapper scripts bound to one object id.
        /// </summary>
        public class PDF204 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IDocRenderer, EpDocShowCtl.IPdf
        {
            public bool IsH5;
            /// <summary>
            /// Set from parent.ObjId by InitScript. OpenScript, CloseScript and FunctionScript
            /// build their calls from it, so before InitScript runs they reference an empty id.
            /// </summary>
            private string objectId;

            /// <summary>
            /// Unit.ToString renders the size with its unit, for example 100px or 50%. ObjId
            /// appears twice: once next to the size fragments and once inside the source path.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // ApplicationPath is "/" at the site root or "/app" under a virtual directory, and
                // the fixed suffix is appended directly to either form.
                string applicationPath = (HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912));
                string html = (((StringTable.StringTable.GetString2(4392478) + parent.ObjId) + StringTable.StringTable.GetString2(4392506)) + Width.ToString());
                html = (html + StringTable.StringTable.GetString2(4299872) + Height.ToString() + StringTable.StringTable.GetString2(4299892));
                html = (html + StringTable.StringTable.GetString2(4299918) + applicationPath + StringTable.StringTable.GetString2(4392540) + parent.ObjId + StringTable.StringTable.GetString2(4392732));
                html += StringTable.StringTable.GetString2(4300268);
                return html + StringTable.StringTable.GetString2(4301878);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();
                objectId = parent.ObjId;
                Dictionary<string, string> options = new Dictionary<string, string>();
                // Only the first setting gets a fallback. The other two stay null if they are
                // missing from appSettings, and then serialize as JSON null unless H5Param
                // supplies them.
                string text = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(4392776)];
                string text2 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(4392798)];
                string text3 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3084602)];
                string registerKey = parent.RegisterKey;
                // Overrides apply only when H5Param is non-empty. A value such as {"key":"v"}
                // replaces just the setting for a matching key, and the rest keep their
                // appSettings or RegisterKey values.
                if ((!(parent.H5Param == "")))
                {
                    Dictionary<string, string> h5Params = JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.H5Param);
                    if ((h5Params.ContainsKey(StringTable.StringTable.GetString2(4392928))))
                    {
                        text2 = h5Params[StringTable.StringTable.GetString2(4392928)];
                    }

                    if ((h5Params.ContainsKey(StringTable.StringTable.GetString2(4392946))))
                    {
                        text3 = h5Params[StringTable.StringTable.GetString2(4392946)];
                    }

                    if ((h5Params.ContainsKey(StringTable.StringTable.GetString2(4392884))))
                    {
                        registerKey = h5Params[StringTable.StringTable.GetString2(4392884)];
                    }
                }

                // The fallback is applied after the H5Param block, and H5Param has no key for this
                // setting, so it comes only from configuration or the default.
                if ((string.IsNullOrEmpty(text)))
                {
                    text = StringTable.StringTable.GetString2(4392816);
                }

                // Dictionary.Add throws on a repeated key, so each option is added exactly once.
                // The key at 142 has a different fixed value here than in PDF203.
                options.Add(StringTable.StringTable.GetString2(4392884), registerKey);
                options.Add(StringTable.StringTable.GetString2(4392908), StringTable.StringTable.GetString2(68712));
                options.Add(StringTable.StringTable.GetString2(4392928), text2);
                options.Add(StringTable.StringTable.GetString2(4392946), text3);
                options.Add(StringTable.StringTable.GetString2(4392962), text);
                options.Add(StringTable.StringTable.GetString2(4392984), StringTable.StringTable.GetString2(69820));
                string optionsJson = JsonConvert.SerializeObject(options);
                script.Append(StringTable.StringTable.GetString2(4393002) + objectId + StringTable.StringTable.GetString2(4393134));
                // This has the same three-statement layout as PDF203's script, except that this
                // opening fragment differs.
                script.Append(StringTable.StringTable.GetString2(4393172) + optionsJson + StringTable.StringTable.GetString2(4331574));
                script.Append(StringTable.StringTable.GetString2(4393354) + optionsJson + StringTable.StringTable.GetString2(4393412));
                return script.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Open and close differ only in the trailing fragment, and both target the stored
                // objectId.
                return StringTable.StringTable.GetString2(4393422) + objectId + StringTable.StringTable.GetString2(4393502);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(4393422) + objectId + StringTable.StringTable.GetString2(4394068);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();
                // This call prefix, built from the stored objectId, is shared by every wrapper
                // emitted below.
                string callPrefix = StringTable.StringTable.GetString2(4393422) + objectId + StringTable.StringTable.GetString2(4393134) + StringTable.StringTable.GetString2(4394160);
                // 30 pairs of string-table ids. Each pair holds the text placed before and after
                // the shared call prefix for one wrapper.
                int[][] functions =
                {
                    new[] { 4303866, 4332914 },
                    new[] { 4333236, 4333324 },
                    new[] { 4333614, 4394320 },
                    new[] { 4333966, 4334054 },
                    new[] { 4394602, 4394764 },
                    new[] { 4335656, 4335754 },
                    new[] { 4306130, 4336042 },
                    new[] { 4395536, 4395690 },
                    new[] { 4337506, 4337604 },
                    new[] { 4307360, 4337954 },
                    new[] { 4338264, 4338354 },
                    new[] { 4338648, 4338730 },
                    new[] { 4339010, 4339100 },
                    new[] { 4339398, 4339488 },
                    new[] { 4339980, 4340066 },
                    new[] { 4340352, 4340450 },
                    new[] { 4340784, 4340872 },
                    new[] { 4341170, 4341256 },
                    new[] { 4341546, 4341634 },
                    new[] { 4341928, 4342036 },
                    new[] { 4308726, 4342382 },
                    new[] { 4396426, 4396522 },
                    new[] { 4396836, 4396936 },
                    new[] { 4397258, 4397370 },
                    new[] { 4397712, 4397804 },
                    new[] { 4398110, 4398202 },
                    new[] { 4398508, 4398616 },
                    new[] { 4398954, 4399050 },
                    new[] { 4399336, 4399438 },
                    new[] { 4399760, 4399870 }
                };
                // Each output line is parent.ID, then the first fragment, callPrefix and the
                // second fragment. The wrappers are named per control ID, not per object id.
                foreach (int[] function in functions)
                {
                    script.AppendLine(parent.ID + StringTable.StringTable.GetString2(function[0]) + callPrefix + StringTable.StringTable.GetString2(function[1]));
                }
                // One closing line follows the 30 wrappers, so the result has 31 lines in total.
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
                return script.ToString();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            public string GetQZEndTime(string strLic)
            {
                // Any exception from the certificate library is caught and turned into an empty
                // string, so callers cannot tell a failure from having no certificate.
                try
                {
                    CertificateX certificateX = null;
                    CertificateCollectionX certificateCollectionX = new CertificateCollectionXClass();
                    if ((certificateX == null))
                    {
                        certificateCollectionX.CF_KeyUsage = 32;
                        certificateCollectionX.Quiet = 0;
                        certificateCollectionX.DEBUG = 0;
                        // Load returns a count. Zero gives an empty string, exactly one is taken
                        // directly with GetAt(0), and more than one goes to a selection dialog.
                        int certCount = certificateCollectionX.Load();
                        if ((certCount == 0))
                        {
                            return "";
                        }
                        if ((certCount == 1))
                        {
                            certificateX = certificateCollectionX.GetAt(0);
                        }
                        else
                        {
                            certificateX = certificateCollectionX.SelectCertificateDialog();
                        }
                    }

                    // If the dialog yields null, this dereference throws and the catch returns an
                    // empty string. Otherwise the certificate's NotAfterSystemTime string is
                    // returned as is.
                    return certificateX.NotAfterSystemTime;
                }
                catch (Exception)
                {
                    return "";
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            public PDF204()
            {
                // Starts in H5 mode with an empty object id until InitScript captures one.
                IsH5 = true;
                objectId = "";
            }
        }

        public partial class PDF209 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IDocRenderer, EpDocShowCtl.IPdf
        {
            public bool IsH5;
            private string objId;


            /// <summary>
            /// Identical to PDF204.CreateObjScript except for the path fragment placed before the
            /// second ObjId, so the element loads from a different source path.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                string applicationPath = (HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912));
                string html = (((StringTable.StringTable.GetString2(4392478) + parent.ObjId) + StringTable.StringTable.GetString2(4392506)) + Width.ToString());
                html = (html + StringTable.StringTable.GetString2(4299872) + Height.ToString() + StringTable.StringTable.GetString2(4299892));
                html = (html + StringTable.StringTable.GetString2(4299918) + applicationPath + StringTable.StringTable.GetString2(4441080) + parent.ObjId + StringTable.StringTable.GetString2(4392732));
                html += StringTable.StringTable.GetString2(4300268);
                return html + StringTable.StringTable.GetString2(4301878);
            }
        }
    }

}
