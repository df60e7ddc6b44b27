/*
 * Builds the client-side script and markup strings for several PDF viewer variants, each a nested
 * class of EpDocShowCtl, with every text fragment looked up by numeric key in StringTable. PDF78
 * writes a block of script lines prefixed with the control's ID and carrying its pdfUrl, and reads
 * seal data from an attached signing device through COM. PDF80 and PDF82 write an object element
 * sized from Width and Height, then an init script driven by the parent's CanOpenCloseFile,
 * CanSignFile and CanPrintFile flags. PDF80 also counts seals in a PDF through a COM object
 * created by CLSID. PDF79 and PDF81 add no members and behave as PDF9 and PDF69.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using System.Web.Services;
using System.Xml.Serialization;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// EpDocShowCtl类
    /// </summary>
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF78 : AbstractDoc, IDocRenderer, IPdf
        {
            /// <summary>
            /// Writes one line per entry: 30 entries join parent.ID, a fixed fragment, the shared
            /// Params text and a closing fragment, and a final entry has no Params, so the
            /// control's ID begins every line of the result.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // Params is built once and reused by every entry below; it holds pdfUrl between
                // two fragments, so whatever pdfUrl holds when this runs, including the empty
                // string the constructor sets, is repeated in all 30 entries.
                string Params = StringTable.StringTable.GetString2(4393422) + this.pdfUrl + StringTable.StringTable.GetString2(4393134) + StringTable.StringTable.GetString2(4394160);

                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4303866) + Params + StringTable.StringTable.GetString2(4332914));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4333236) + Params + StringTable.StringTable.GetString2(4333324));

                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4333614) + Params + StringTable.StringTable.GetString2(4394320));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4333966) + Params + StringTable.StringTable.GetString2(4334054));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4394602) + Params + StringTable.StringTable.GetString2(4394764));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4335656) + Params + StringTable.StringTable.GetString2(4335754));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4306130) + Params + StringTable.StringTable.GetString2(4336042));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4395536) + Params + StringTable.StringTable.GetString2(4395690));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4337506) + Params + StringTable.StringTable.GetString2(4337604));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4307360) + Params + StringTable.StringTable.GetString2(4337954));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4338264) + Params + StringTable.StringTable.GetString2(4338354));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4338648) + Params + StringTable.StringTable.GetString2(4338730));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4339010) + Params + StringTable.StringTable.GetString2(4339100));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4339398) + Params + StringTable.StringTable.GetString2(4339488));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4339980) + Params + StringTable.StringTable.GetString2(4340066));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4340352) + Params + StringTable.StringTable.GetString2(4340450));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4340784) + Params + StringTable.StringTable.GetString2(4340872));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4341170) + Params + StringTable.StringTable.GetString2(4341256));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4341546) + Params + StringTable.StringTable.GetString2(4341634));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4341928) + Params + StringTable.StringTable.GetString2(4342036));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4308726) + Params + StringTable.StringTable.GetString2(4342382));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4396426) + Params + StringTable.StringTable.GetString2(4396522));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4396836) + Params + StringTable.StringTable.GetString2(4396936));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4397258) + Params + StringTable.StringTable.GetString2(4397370));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4397712) + Params + StringTable.StringTable.GetString2(4397804));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4398110) + Params + StringTable.StringTable.GetString2(4398202));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4398508) + Params + StringTable.StringTable.GetString2(4398616));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4398954) + Params + StringTable.StringTable.GetString2(4399050));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4399336) + Params + StringTable.StringTable.GetString2(4399438));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4399760) + Params + StringTable.StringTable.GetString2(4399870));
                // Unlike the entries above, this closing line carries only the ID and one
                // fragment.
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));

                // AppendLine ends each entry with Environment.NewLine, so the text has one entry
                // per line.
                return sb.ToString();
            }

            /// <summary>
            /// Lists the seals stored on a signing device: it enumerates devices through
            /// NetcaPkiLib, binds a SignSeal object to one device and reads each seal's name and
            /// data; no device, a negative count or any exception all yield an empty string.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                NetcaPkiLib.DeviceSet deviceSet = null;

                try
                {
                    NetcaPkiLib.Utilities utilities = new NetcaPkiLib.UtilitiesClass();

                    // The device set is filled by GetAllDevice below; Count is only read after
                    // that call.
                    deviceSet = utilities.CreateDeviceSetObject();

                    deviceSet.GetAllDevice(-1, 0);

                    int deviceCount = deviceSet.Count;

                    // A count of -1 and a count of 0 give the same empty result, so callers cannot
                    // tell these cases apart from each other or from a thrown exception.
                    if (deviceCount == -1)
                    {
                        return "";
                    }
                    else if (deviceCount == 0)
                    {
                        return "";
                    }
                    else
                    {
                        NetcaPkiLib.Device device;
                        int deviceType = 0;
                        string sptSerialNumber = "";

                        // Only the entry at index 1 of the set is used; its Type and SerialNumber
                        // are the two values Bind needs to address that device.
                        device = deviceSet[1];
                        deviceType = device.Type;
                        sptSerialNumber = device.SerialNumber;

                        Netca_SignSeal_COMLib.SignSeal signSeal = null;

                        signSeal = new Netca_SignSeal_COMLib.SignSeal();

                        // The seal count and the seal reads in the loop are taken from the device
                        // bound here, so they follow this call.
                        signSeal.Bind(deviceType, sptSerialNumber);

                        int count = signSeal.count;
                        string imgData = "";

                        // With a count of 0 the loop does not run and imgData stays empty.
                        for (int i = 0; i < count; i++)
                        {
                            // An entry is the one-based number, a separator fragment, the seal
                            // name, a second fragment and the seal data; for i = 0 it starts with
                            // "1", then the separator and the name from GetSealName(0).
                            imgData = (i + 1).ToString() + StringTable.StringTable.GetString2(68788) + signSeal.GetSealName(i) + StringTable.StringTable.GetString2(1760604) + signSeal.ReadSealData(i);
                        }

                        return imgData;
                    }
                }
                catch (System.Exception)
                {
                    return "";
                }
            }

            /// <summary>
            /// Returns an empty string for every input.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }

            /// <summary>
            /// Marks this renderer as H5 and starts pdfUrl empty; FunctionScript embeds pdfUrl as
            /// it stands when called.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF78()
            {
                this.IsH5 = true;
                this.pdfUrl = "";
            }
        }

        /// <summary>
        /// Declares no members; every behaviour comes from PDF9.
        /// </summary>
        public class PDF79 : PDF9
        {
        }

        public class PDF80 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Joins fragments with parent.ObjId, the width, the height and parent.PDFTip;
            /// Unit.ToString keeps the unit, so Unit.Pixel(600) becomes "600px" and
            /// Unit.Percentage(100) becomes "100%".
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return StringTable.StringTable.GetString2(3500268) + parent.ObjId + StringTable.StringTable.GetString2(4189324) + Width.ToString() + StringTable.StringTable.GetString2(3500424) + Height.ToString() + StringTable.StringTable.GetString2(3515640) + parent.PDFTip + StringTable.StringTable.GetString2(3707910);
            }

            /// <summary>
            /// Writes three independent switches in fixed order, open/close, then sign, then print;
            /// each flag picks either its enabled fragment group or its disabled one, so exactly
            /// one group per flag appears.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                if (parent.CanOpenCloseFile)
                {
                    sb.Append(StringTable.StringTable.GetString2(4189634));
                    sb.Append(StringTable.StringTable.GetString2(4189730));
                    sb.Append(StringTable.StringTable.GetString2(4189826));
                }
                else
                {
                    sb.Append(StringTable.StringTable.GetString2(4189924));
                    sb.Append(StringTable.StringTable.GetString2(4190020));
                    sb.Append(StringTable.StringTable.GetString2(4190116));
                }

                if (parent.CanSignFile)
                {
                    sb.Append(StringTable.StringTable.GetString2(4190214));
                    sb.Append(StringTable.StringTable.GetString2(4190310));
                    sb.Append(StringTable.StringTable.GetString2(4190406));
                    sb.Append(StringTable.StringTable.GetString2(4190502));
                }
                else
                {
                    sb.Append(StringTable.StringTable.GetString2(4190598));
                    sb.Append(StringTable.StringTable.GetString2(4190694));
                    sb.Append(StringTable.StringTable.GetString2(4190790));
                    sb.Append(StringTable.StringTable.GetString2(4190886));
                }

                if (parent.CanPrintFile)
                {
                    sb.Append(StringTable.StringTable.GetString2(4190982));
                }
                else
                {
                    sb.Append(StringTable.StringTable.GetString2(4191078));
                }

                // The two replacements run over the whole joined text in sequence, so the second
                // one also sees any text the first one produced.
                return sb.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
            }

            /// <summary>
            /// Writes 18 lines, each parent.ID followed by one fixed fragment; unlike PDF78 no URL
            /// or other parameter is inserted.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4195308));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4195462));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4400208));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4400314));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4195882));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4400468));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4400630));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4400792));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4400898));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4401242));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4401386));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4401470));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197202));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197360));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197522));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4154642));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4401620));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197976));

                return sb.ToString();
            }

            /// <summary>
            /// Returns a fixed fragment; the result does not depend on any control state.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(4401764);
            }

            /// <summary>
            /// Returns a fixed fragment, the same on every call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(4207254);
            }

            /// <summary>
            /// Inserts parent.ObjId twice, between three fixed fragments.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return StringTable.StringTable.GetString2(3598024) + parent.ObjId + StringTable.StringTable.GetString2(4207290) + parent.ObjId + StringTable.StringTable.GetString2(4207448);
            }

            /// <summary>
            /// Returns a new empty builder on each call; nothing is added to it.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public System.Text.StringBuilder CreateJSObject()
            {
                return new System.Text.StringBuilder();
            }

            /// <summary>
            /// Counts the seals in the PDF at pdfPath: it creates a COM object from a CLSID, passes
            /// the path as Base64 of its UTF-8 bytes to a method invoked by name, and parses the
            /// result's text as an int.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                object webObj = null;
                try
                {
                    webObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(4207538))));

                    // The path goes over as Base64 of UTF-8, not as raw text; for example "a.pdf"
                    // is sent as "YS5wZGY=".
                    string pdfPathBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(pdfPath));

                    // The call is late-bound through InvokeMember, so the method name is only
                    // checked at run time; a null result throws on ToString and non-numeric text
                    // throws in Convert.ToInt32, and both cases reach the catch.
                    return Convert.ToInt32(webObj.GetType().InvokeMember(StringTable.StringTable.GetString2(4207614), BindingFlags.InvokeMethod, null, webObj, new object[] { pdfPathBase64 }).ToString());
                }
                catch (Exception)
                {
                    // Any failure, including a CLSID that cannot be instantiated, gives a count of
                    // 0, the same value as a PDF with no seals.
                    return 0;
                }
                finally
                {
                    // Clears the local reference whether the call succeeded or threw.
                    webObj = null;
                }
            }

            /// <summary>
            /// Returns false for every path.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            /// <summary>
            /// Returns one fixed fragment whatever idx and strLicenseKey hold.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return StringTable.StringTable.GetString2(81660);
            }

            /// <summary>
            /// Builds a new two-entry dictionary on each call: the first key maps to a fixed
            /// fragment and the second to an empty string.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                return new Dictionary<string, string> { { StringTable.StringTable.GetString2(3515466), StringTable.StringTable.GetString2(4158292) }, { StringTable.StringTable.GetString2(3515498), "" } };
            }

            /// <summary>
            /// Returns an empty string for every input.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        /// <summary>
        /// Declares no members; every behaviour comes from PDF69.
        /// </summary>
        public class PDF81 : PDF69
        {
        }

        public partial class PDF82 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Same shape as PDF80's object markup, but a different fragment follows parent.ObjId.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return StringTable.StringTable.GetString2(3500268) + parent.ObjId + StringTable.StringTable.GetString2(4401814) + Width.ToString() + StringTable.StringTable.GetString2(3500424) + Height.ToString() + StringTable.StringTable.GetString2(3515640) + parent.PDFTip + StringTable.StringTable.GetString2(3707910);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // Each flag is written as its bool text between fragments; bool.ToString gives
                // "True" or "False", so a false CanPrintFile puts "False" into the second line.
                sb.Append(StringTable.StringTable.GetString2(4160894) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(4160948));
                sb.Append(StringTable.StringTable.GetString2(4160962) + parent.CanPrintFile.ToString() + StringTable.StringTable.GetString2(4160948));
                sb.Append(StringTable.StringTable.GetString2(4161018) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(4160948));

                // These two fragments are added after the flag lines whatever the flags hold.
                sb.Append(StringTable.StringTable.GetString2(4401942));
                sb.Append(StringTable.StringTable.GetString2(4402018));

                // Applies the same two replacements, in the same order, as PDF80's InitScript.
                return sb.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
            }
        }
    }
}
