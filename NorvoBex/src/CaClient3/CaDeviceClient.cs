/*
 * Provides a device-backed certificate authority client that reports type code 0x89, builds script
 * and object markup from the shared string table, checks a user PIN, reads a device serial number
 * and supplies signing metadata. The PIN and serial methods each create an ActiveX control and a
 * Form, and add the control to the form between BeginInit and EndInit before calling it. The form
 * is never shown. The script builder reads one app setting and splices it into three of its lines,
 * while the object builder and the metadata dictionary have fixed content. No method keeps state
 * between calls.
 */
namespace CaClient3
{
    using AxIWEBOALib;
    using AxOCXTOCHENLib;
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows.Forms;

    internal class CaDeviceClient : App.ScriptBase2.CertificateAuthorityClient6
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code 0x89, decimal 137, which sets this client apart from the 0x90 client
            // elsewhere in the document.
            return 0x89;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            // The setting's key comes from the string table. When the setting is missing or empty,
            // str falls back to a default table entry, so the three composite lines below always
            // have a value to splice in.
            string str = ConfigurationManager.AppSettings[ResourceStrings.StringTable.uxNGTSVKIAB(0xb232)];
            if (string.IsNullOrEmpty(str))
            {
                str = ResourceStrings.StringTable.uxNGTSVKIAB(0xb252);
            }
            // Lines are appended in a fixed order, each followed by a newline. The caller receives
            // the builder itself, not a finished string.
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xf242));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xf326));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xf4e2));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xf6a2));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xf858));
            // Each composite line places str twice between fixed fragments. For a setting value v
            // with fragments a, b and c, the line reads a + v + b + v + c.
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xd3478) + str + ResourceStrings.StringTable.uxNGTSVKIAB(0x10010a) + str + ResourceStrings.StringTable.uxNGTSVKIAB(0x1001a8));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xfb76));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x43d24) + str + ResourceStrings.StringTable.uxNGTSVKIAB(0x43b84) + str + ResourceStrings.StringTable.uxNGTSVKIAB(0x43db2));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xfe8e));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xd3940) + str + ResourceStrings.StringTable.uxNGTSVKIAB(0x10010a) + str + ResourceStrings.StringTable.uxNGTSVKIAB(0x1003b0));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x10122));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x102dc));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x10472));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x1058e));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x106ce));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x125e12));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // Five fixed lines with no configuration input, so every call yields the same content.
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x10a1a));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x70dc));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x10afe));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x6ffe));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x10bdc));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)
        {
            // Returns 1 when the control reports 1 for the PIN check and 0 for any other result.
            // It returns 2 if creating the control or running the check throws, and the message
            // and stack trace are logged first. The 0x13 argument and the table string are passed
            // to the control unchanged.
            AxDocEdit edit = null;
            Form hostForm = null;
            try
            {
                edit = new AxDocEdit();
                hostForm = new Form();
                ((ISupportInitialize)edit).BeginInit();
                // The control is added to the form between BeginInit and EndInit, so it sits in a
                // container when initialization completes.
                hostForm.Controls.Add(edit);
                ((ISupportInitialize)edit).EndInit();
                if (edit.CheckUserPin(0x13, userPin, ResourceStrings.StringTable.uxNGTSVKIAB(0x10d3e)) == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.uxNGTSVKIAB(0x1260b0) + exception.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(0x1260ce) + exception.StackTrace);
                return 2;
            }
            finally
            {
                // This block runs on every path, including the 1, 0 and 2 returns. The form is
                // therefore closed and the control disposed even when the check throws. The null
                // checks cover a failure in either constructor.
                if (hostForm != null)
                {
                    hostForm.Close();
                }
                if (edit != null)
                {
                    edit.Dispose();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string lic)
        {
            // Hands lic to the control and then reads the serial with argument 4. A null result
            // becomes "", and a logged exception also yields "", so the return value alone cannot
            // tell a failure apart from an empty serial.
            AxOcxToChen chen = null;
            Form hostForm = null;
            try
            {
                chen = new AxOcxToChen();
                ((ISupportInitialize)chen).BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(chen);
                ((ISupportInitialize)chen).EndInit();
                // Called on the same control instance before ReadSerial, so the read runs after
                // the license has been passed in.
                chen.XSAddAboutLicense(lic);
                string str = chen.ReadSerial(4);
                chen.Dispose();
                // Normalizing null to "" means callers only ever receive a non-null string.
                if (str == null)
                {
                    str = "";
                }
                return str;
            }
            catch (Exception exception)
            {
                WriteLog(NorvoBex.CABase.LogLevel.ERROR, ResourceStrings.StringTable.uxNGTSVKIAB(0x1260ea) + exception.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(0x1260ce) + exception.StackTrace);
                return "";
            }
            finally
            {
                hostForm = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // A new three-entry dictionary of fixed table pairs is built on each call, so callers
            // can change it without affecting later calls.
            System.Collections.Generic.Dictionary<string, string> signInfo = new System.Collections.Generic.Dictionary<string, string>();
            signInfo.Add(ResourceStrings.StringTable.uxNGTSVKIAB(0x7206), ResourceStrings.StringTable.uxNGTSVKIAB(0x7212));
            signInfo.Add(ResourceStrings.StringTable.uxNGTSVKIAB(0x721e), ResourceStrings.StringTable.uxNGTSVKIAB(0x10db8));
            signInfo.Add(ResourceStrings.StringTable.uxNGTSVKIAB(0x7ce6), ResourceStrings.StringTable.uxNGTSVKIAB(0x117c4));
            return signInfo;
        }
    }
}
