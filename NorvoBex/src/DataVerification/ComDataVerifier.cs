/*
 * Verifies signed data on the server through a COM component, and emits fixed client-side script
 * and object markup for the base certificate provider. DataVerifyOnServer creates the COM object
 * from a class id on first use and keeps it in a field. It then drives that object and a second
 * object it returns through late-bound reflection calls. It maps every outcome, failures included,
 * to one of two table strings. The client markup methods only concatenate table strings, with one
 * of them also using the current request's application path.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using log4net;
using System.Security.Cryptography.X509Certificates;
using System.Web;


namespace DataVerification
{
    class ComDataVerifier : CertificateBridge46.NetcaCertificateProvider
    {
        /// <summary>
        /// Stays null until the first DataVerifyOnServer call, then is reused by later calls on the
        /// same instance; if creation throws, it stays null and the next call tries again.
        /// </summary>
        object _DrawSignPictureClass;

        /// <summary>
        /// Each override here carries NoInlining, so the JIT always keeps it as a separate call;
        /// this one returns the constant 278.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override public int CAType() { return 278; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override public string DataVerifyOnServer(string src, string signValue, string cert)
        {
            try
            {
                if (_DrawSignPictureClass == null)
                {
                    // GetTypeFromCLSID resolves the registered COM class, and CreateInstance is
                    // where an unregistered or failing class throws, landing in the catch below.
                    Type objType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(590946)));
                    _DrawSignPictureClass = Activator.CreateInstance(objType);
                }

                // Both inputs are converted by the COM object before use: the source text with
                // argument 65001 and the certificate with argument 0.
                object srcByteArray = _DrawSignPictureClass.GetType().InvokeMember(StringTable.StringTable.GetString2(591300), System.Reflection.BindingFlags.InvokeMethod, null, _DrawSignPictureClass, new object[] { src, 65001 });
                object cert2ByteArray = _DrawSignPictureClass.GetType().InvokeMember(StringTable.StringTable.GetString2(591592), System.Reflection.BindingFlags.InvokeMethod, null, _DrawSignPictureClass, new object[] { cert, 0 });
                // Returns a second COM object; the call at 33 is made on it before the certificate
                // is inspected at 34 and before either verification path.
                object contentEncoding = _DrawSignPictureClass.GetType().InvokeMember(StringTable.StringTable.GetString2(591356), System.Reflection.BindingFlags.InvokeMethod, null, _DrawSignPictureClass, new object[] { });
                contentEncoding.GetType().InvokeMember(StringTable.StringTable.GetString2(591620), System.Reflection.BindingFlags.InvokeMethod, null, contentEncoding, new object[] { false });
                // ToString on the returned value throws if the COM call returns null, and that
                // also ends in the catch.
                string s = contentEncoding.GetType().InvokeMember(StringTable.StringTable.GetString2(591658), System.Reflection.BindingFlags.InvokeMethod, null, contentEncoding, new object[] { cert2ByteArray }).ToString();

                object reuslt = false;
                // Picks the verification path from the string the second object reports for the
                // certificate bytes. A match passes source and certificate bytes to the second
                // object; otherwise a value derived from the certificate is passed with the source
                // bytes to the first object.
                if (s == StringTable.StringTable.GetString2(591690))
                {
                    reuslt = contentEncoding.GetType().InvokeMember(StringTable.StringTable.GetString2(591702), System.Reflection.BindingFlags.InvokeMethod, null, contentEncoding, new object[] { srcByteArray, cert2ByteArray, false });
                }
                else
                {
                    object signValueByte = contentEncoding.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), System.Reflection.BindingFlags.InvokeMethod, null, contentEncoding, new object[] { cert2ByteArray, false });
                    reuslt = _DrawSignPictureClass.GetType().InvokeMember(StringTable.StringTable.GetString2(591734), System.Reflection.BindingFlags.InvokeMethod, null, _DrawSignPictureClass, new object[] { srcByteArray, signValueByte });
                }
                // Compares against the same table entry tested at 37, so both paths must return a
                // value whose text equals it to count as success.
                if (reuslt.ToString().Equals(StringTable.StringTable.GetString2(591690)))
                {
                    reuslt = StringTable.StringTable.GetString2(69826);
                }
                else
                {
                    reuslt = StringTable.StringTable.GetString2(11324);
                }
                return reuslt.ToString();
            }
            catch (System.Exception ex)
            {
                base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2628344) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2628376) + ex.StackTrace);
                // Returns the same table string as the non-matching branch at 52, so callers
                // cannot tell an exception from a failed check except through the log.
                return StringTable.StringTable.GetString2(11324);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override public StringBuilder EpClientJS()
        {
            // Appends seventeen table strings, one per line, in a fixed order; reordering the
            // calls changes the emitted script.
            StringBuilder client_js = new StringBuilder();

            client_js.AppendLine(StringTable.StringTable.GetString2(2628404));
            client_js.AppendLine(StringTable.StringTable.GetString2(2628696));
            client_js.AppendLine(StringTable.StringTable.GetString2(593280));
            client_js.AppendLine(StringTable.StringTable.GetString2(593594));
            client_js.AppendLine(StringTable.StringTable.GetString2(594080));
            client_js.AppendLine(StringTable.StringTable.GetString2(594546));
            client_js.AppendLine(StringTable.StringTable.GetString2(595022));
            client_js.AppendLine(StringTable.StringTable.GetString2(595482));
            client_js.AppendLine(StringTable.StringTable.GetString2(596300));
            client_js.AppendLine(StringTable.StringTable.GetString2(2629178));
            client_js.AppendLine(StringTable.StringTable.GetString2(597310));
            client_js.AppendLine(StringTable.StringTable.GetString2(598130));
            client_js.AppendLine(StringTable.StringTable.GetString2(599600));
            client_js.AppendLine(StringTable.StringTable.GetString2(600800));
            client_js.AppendLine(StringTable.StringTable.GetString2(2629518));
            client_js.AppendLine(StringTable.StringTable.GetString2(602800));
            client_js.AppendLine(StringTable.StringTable.GetString2(603188));
            return client_js;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override public StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            // HttpContext.Current is only set during a request, so calling this outside one
            // throws, and nothing here catches it.
            string sspath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            // Emits a single line with the path placed between two table strings.
            js.AppendLine(StringTable.StringTable.GetString2(188918) + sspath + StringTable.StringTable.GetString2(603810));
            return js;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override public StringBuilder EpClientObj()
        {
            StringBuilder client_obj = new StringBuilder();
            // Four table strings, one per line, form the object markup.
            client_obj.AppendLine(StringTable.StringTable.GetString2(603892));
            client_obj.AppendLine(StringTable.StringTable.GetString2(604116));
            client_obj.AppendLine(StringTable.StringTable.GetString2(104472));
            client_obj.AppendLine(StringTable.StringTable.GetString2(2630836));
            
            return client_obj;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override public string EpClientAxdName()
        {
            // Always returns an empty string.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        override public string ZhengShuType()
        {
            // Returns a single fixed table string.
            return StringTable.StringTable.GetString2(69820);
        }
    }
}
