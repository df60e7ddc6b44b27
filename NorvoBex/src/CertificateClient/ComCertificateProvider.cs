/*
 * Wraps a COM certificate component behind the CommonCA overrides. The component is created from a
 * CLSID and reached only through late-bound InvokeMember calls. CAInit must run first because it
 * fills certComponent, and CertInit then initializes that shared instance. Most getters re-run
 * CertInit whenever reinitRequired is set, which DataVerify does after a successful verify, and
 * then read one value from the component. Failures are logged through ShowLog and turned into ""
 * or 0 rather than thrown. DataVerifyOnServer, CheckUserPin and GetDeviceNum each build their own
 * short-lived instance and never touch the shared one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Net.Security;
using System.Windows.Forms;
using System.Security.Cryptography.Xml;
using System.Security.Policy;
using System.Reflection;
namespace CertificateClient
{
internal class ComCertificateProvider:NorvoBex.CommonCA
{
       /// <summary>
       /// Set to true by DataVerify after a successful verify and cleared by CertInit only when
       /// both of its init calls succeed. While it is true, the guarded getters call CertInit
       /// before reading. It starts false, so the first reads depend on an explicit CertInit call
       /// having already run.
       /// </summary>
       private  bool reinitRequired=false;
       /// <summary>
       /// Shared COM instance used by nearly every method. It is null until CAInit succeeds and
       /// null again after CAClose. In those states, calling GetType on it throws
       /// NullReferenceException, which the callers' catch blocks log before returning "" or 0.
       /// </summary>
       private  object certComponent; 
       /// <summary>
       /// The four static parameter strings are passed as arguments to the component's methods and
       /// are also written into the EpClientJS output, so the script side and the COM calls see the
       /// same values.
       /// </summary>
       private  static string initParameter=Localization.StringTable.Get(4461070);
       private  static string verifyParameter= Localization.StringTable.Get(341640);
       private  static string signParameter = Localization.StringTable.Get(4472860);
       private  static string encryptParameter = Localization.StringTable.Get(104076);
       
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override int CAType()
       {
           // Fixed numeric CA id. The guarded getters pass it to CertInit as the first argument,
           // and EpClientJS embeds it in the first script line.
           return 424;    
       }
       
       /// <summary>
       /// Two ProgID strings. GetProgID returns this array instance itself, not a copy, so every
       /// caller sees the same array object.
       /// </summary>
       private string[] progIds=new string []{Localization.StringTable.Get(292879),Localization.StringTable.Get(292908)};
       
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string[] GetProgID()
       {
           return progIds;
       }
       
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override int CAInit(int d)
       {
            try
            {
                  // Parsing the CLSID text into a Guid throws FormatException if the text is
                  // malformed. Activator.CreateInstance throws COMException if the class is not
                  // registered. Both land in the catch below.
                  Type componentType = Type.GetTypeFromCLSID(new Guid(Localization.StringTable.Get(4459934)));
                  certComponent= Activator.CreateInstance(componentType);
                  // Integer status convention shared with CertInit and CheckUserPin: 1 means
                  // success, 0 means failure.
                  return 1;
            }
            catch (Exception e)
            {
                  // On failure the message and stack trace are logged, and certComponent keeps its
                  // previous value (null on a first call).
                  ShowLog(Localization.StringTable.Get(4472878) + e.Message+ Environment.NewLine + Localization.StringTable.Get(2984182) + e.StackTrace);
                  return 0;
            }
            
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override int CertInit(int d, string e, string f)
       {
            try
            {
                 // Both init methods are invoked with identical arguments before either result is
                 // tested, so the second call runs even when the first returns false. Each result
                 // is unboxed to bool, so a non-bool return raises InvalidCastException inside the
                 // try.
                 object firstResult =certComponent.GetType().InvokeMember(Localization.StringTable.Get(530896), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(4472916), "", "", initParameter });
                 object secondResult = certComponent.GetType().InvokeMember(Localization.StringTable.Get(530928), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(4472916), "", "", initParameter });
                 if ((bool)firstResult && (bool)secondResult)
                 {
                     string subject= (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(266082), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(266266)});
                     // Only when both init calls return true is reinitRequired cleared and 1
                     // returned.
                     reinitRequired = false;
                     return 1;
                 }
                 else
                 {
                     // At least one init returned false. The method returns 0 without logging and
                     // leaves reinitRequired unchanged, so a pending re-init is attempted again by
                     // the next guarded getter.
                     return 0;
                 }
            }
            catch (Exception ex)
            {
                  ShowLog(Localization.StringTable.Get(4472932) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(2984182) + ex.StackTrace);
                  return 0;
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override void CAClose()
       {
             // Dropping the reference makes every later use of certComponent fail in its catch
             // block until CAInit runs again.
             certComponent = null;
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetCertSN()
       {
            try
            {
               // Shared lazy re-init guard, repeated in the other getters. If a verify has
               // happened since the last successful CertInit, CertInit is re-run, and any result
               // other than 1 returns "" without reading from the component.
               if (reinitRequired)
               {
                   if (CertInit(CAType(), "", "") != 1)
                   {
                       return "";
                   }
               }
               // Reads one field through the component's read method, with the selector choosing
               // the field. GetCertUnitName, GetCertValidDate, GetCertDN, GetCertConext and
               // GetDeviceNum call the same method with other selectors.
               return (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(266082), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(87488) });
            }
            catch (Exception e)
            {
                  ShowLog(Localization.StringTable.Get(4472970) + e.Message+ Environment.NewLine + Localization.StringTable.Get(2984182) + e.StackTrace);
                  return "";
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetCertUnitName()
       {
            try
            {
                 if (reinitRequired)
                 {
                     if (CertInit(CAType(), "", "") != 1)
                     {
                         return "";
                     }
                 }
                 // Splits the returned text on '@' and keeps element 1. For example, "name@Unit@x"
                 // yields "Unit". A value with no '@' throws IndexOutOfRangeException, and a null
                 // value throws NullReferenceException; both are caught and return "".
                 return ((string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(266082), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(266148) })).Split('@')[1]; 
            }
            catch (Exception e)
            {
                  ShowLog(Localization.StringTable.Get(4473012) + e.Message+ Environment.NewLine + Localization.StringTable.Get(2984182) + e.StackTrace);
                  return "";
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetCertSKID()
       {
            try
            {
                 if (reinitRequired)
                 {
                     if (CertInit(CAType(), "", "") != 1)
                     {
                         return "";
                     }
                 }
                 // Uses a different component method than the plain field reads, with its own
                 // selector. GetCertEncrypt calls this same method with the selector that
                 // GetCertConext passes to the field-read method.
                 return (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(4460306), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(4460346) });
            }
            catch (Exception ex)
            {
                  ShowLog(Localization.StringTable.Get(2984136) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(2984182) + ex.StackTrace);
                  return "";
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetCertValidDate()
       {
            try
            {
                 if (reinitRequired)
                 {
                     if (CertInit(CAType(), "", "") != 1)
                     {
                         return "";
                     }
                 }
                 // Returns the date exactly as the component formats it; no parsing or conversion
                 // happens here.
                 return (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(266082), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(266204) });
            }
            catch (Exception ex)
            {
                  ShowLog(Localization.StringTable.Get(4473056) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace);
                  return "";
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetCertDN(string d)
       {
            try
            {
                 if (reinitRequired)
                 {
                     if (CertInit(CAType(), "", "") != 1)
                     {
                         return "";
                     }
                 }
                 // Reads with the same selector CertInit uses right after a successful
                 // initialization.
                 return (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(266082), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(266266)});
            }
            catch (Exception ex)
            {
                  ShowLog(Localization.StringTable.Get(4473136) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace);
                  return "";
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetCertConext()
       {
            try
            {
                 if (reinitRequired)
                 {
                     if (CertInit(CAType(), "", "") != 1)
                     {
                         return "";
                     }
                 }
                 return (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(266082), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(266322) });
            }
            catch (Exception ex)
            {
                  ShowLog(Localization.StringTable.Get(4473182) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace);
                  return "";
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string SignData(string d,short e)
       {
            try
            {
                 if (reinitRequired)
                 {
                     if (CertInit(CAType(), "", "") != 1)
                     {
                         return "";
                     }
                 }
                 // The data d and signParameter are the only arguments sent. The component's
                 // return value is cast to string and returned unchanged.
                 return (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(531142), BindingFlags.InvokeMethod, null, certComponent, new Object[] { d, signParameter });
            }
            catch (Exception ex)
            {
                  // The input data d is appended to the log text, so whatever was being signed
                  // ends up in the log.
                  ShowLog(Localization.StringTable.Get(4473230) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace + Localization.StringTable.Get(266450) + d);
                  return "";
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string DataVerify(string d, string e, string f, short i,string o,short p,short r)
       {
            try
            {
                  // Argument order is f, verifyParameter, d, signParameter, e. There is no
                  // reinitRequired guard here; the shared instance is used in whatever state it is
                  // in.
                  if ((bool)certComponent.GetType().InvokeMember(Localization.StringTable.Get(531192), BindingFlags.InvokeMethod, null, certComponent, new Object[] { f, verifyParameter, d, signParameter, e }))
                  {
                      // A true result sets the flag, so the next guarded getter re-runs CertInit
                      // before reading.
                      reinitRequired = true;
                      return Localization.StringTable.Get(11968);
                  }
                  else
                  {
                      // Both a false result and an exception yield this same string, so callers
                      // cannot tell them apart.
                      return Localization.StringTable.Get(70514);
                  }
            }
            catch (Exception ex)
            {
                  ShowLog(Localization.StringTable.Get(4473262) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace + Localization.StringTable.Get(266572) + d + Localization.StringTable.Get(266586) + e + Localization.StringTable.Get(266608) + f);
                  return Localization.StringTable.Get(70514);
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string DataVerifyOnServer(string d, string e, string f)
       {
           object verifier = null;
           try
           {
               verifier = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(Localization.StringTable.Get(4459934))));
               // A fresh instance is created for each call, and no init method is invoked before
               // verifying. The argument order is the same as in DataVerify.
               if ((bool)verifier.GetType().InvokeMember(Localization.StringTable.Get(531192), BindingFlags.InvokeMethod, null, verifier, new Object[] { f, verifyParameter, d, signParameter, e }))
               {
                   // The result mapping is the reverse of DataVerify's. A true verify returns the
                   // string DataVerify uses for failure, and a false result or an exception
                   // returns the one DataVerify uses for success.
                   return Localization.StringTable.Get(70514);
               }
               else
               {
                   return Localization.StringTable.Get(11968);
               }
           }
           catch (Exception ex)
           {
               ShowLog(Localization.StringTable.Get(4473294) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace + Localization.StringTable.Get(266572) + d + Localization.StringTable.Get(266586) + e + Localization.StringTable.Get(266608) + f);
               return Localization.StringTable.Get(11968);
           }
           finally
           {
                // Only the local reference is dropped; the instance is not explicitly released
                // here.
                verifier = null;
           }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetCertEncrypt()
       {
            try
            {
                 if (reinitRequired)
                 {
                     if (CertInit(CAType(), "", "") != 1)
                     {
                         return "";
                     }
                 }
                 // There is no file input here, unlike GetEncryptSK; it simply returns what the
                 // component reports for this selector.
                 return (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(4460306), BindingFlags.InvokeMethod, null, certComponent, new Object[] { Localization.StringTable.Get(266322) });
            }
            catch (Exception ex)
            {
                  ShowLog(Localization.StringTable.Get(4473334) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace);
                  return "";
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetEncryptSK(string d,string e)
       {
           string certText=null;
           string result;
           // If e names an existing file, that text is loaded into the component before encrypting
           // d. Otherwise d is encrypted against whatever the component currently holds.
           // File.Exists returns false for null or empty paths. This method has no reinitRequired
           // guard.
           if (File.Exists(e))
           {
                ShowLog(Localization.StringTable.Get(4473382));
                // File.ReadAllText sits outside the try, so an I/O error on a file that exists
                // propagates to the caller instead of returning "". Each Replace removes every
                // occurrence of its marker string, not only the first.
                certText= File.ReadAllText(e).Replace(Localization.StringTable.Get(88944),"").Replace(Localization.StringTable.Get(89002),"");
                certText= certText.Replace(Localization.StringTable.Get(85696),"");
                certText= certText.Replace(Localization.StringTable.Get(85702),"");
                try
                {
                    // The load call's return value is not checked. If loading fails without
                    // throwing, the encrypt call still runs.
                    certComponent.GetType().InvokeMember(Localization.StringTable.Get(103998), BindingFlags.InvokeMethod, null, certComponent, new Object[] { certText });
                    result = (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(104030), BindingFlags.InvokeMethod, null, certComponent, new Object[] { d, encryptParameter });
                }
                catch (Exception ex)
                {
                    ShowLog(Localization.StringTable.Get(4473420) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace);
                    result = "";
                }
           }
           else
           {
                ShowLog(Localization.StringTable.Get(4473460));
                try
                {
                    result = (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(104030), BindingFlags.InvokeMethod, null, certComponent, new Object[] { d, encryptParameter });
                }
                catch (Exception ex)
                {
                    ShowLog(Localization.StringTable.Get(4473498) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace);
                    result = "";
                }
           }
           return result;
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetDecryptSK(string d)
       {
            try
            {
                 if (reinitRequired)
                 {
                     if (CertInit(CAType(), "", "") != 1)
                     {
                         return "";
                     }
                 }
                 // The second argument is initParameter, not encryptParameter as in GetEncryptSK.
                 return (string)certComponent.GetType().InvokeMember(Localization.StringTable.Get(581564), BindingFlags.InvokeMethod, null, certComponent, new Object[] { d, initParameter });
            }
            catch (Exception ex)
            {
                  ShowLog(Localization.StringTable.Get(4473538) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace);
                  return "";
            }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override StringBuilder EpClientJS()
       {
            StringBuilder sb = new StringBuilder();
            // The first five lines wrap CAType and the four static parameters between fixed prefix
            // and suffix strings, so the script uses the same values the COM calls do. The lines
            // after that are fixed text, and their order is the order of the emitted script.
            sb.AppendLine(Localization.StringTable.Get(4461272) + CAType().ToString() + Localization.StringTable.Get(85874));
            sb.AppendLine(Localization.StringTable.Get(4461330) + initParameter + Localization.StringTable.Get(2976498));
            sb.AppendLine(Localization.StringTable.Get(4461416) + verifyParameter + Localization.StringTable.Get(2976498));
            sb.AppendLine(Localization.StringTable.Get(4461490) + signParameter + Localization.StringTable.Get(2976498));
            sb.AppendLine(Localization.StringTable.Get(4461552) + encryptParameter + Localization.StringTable.Get(2976498));
            sb.AppendLine(Localization.StringTable.Get(4464294));
            sb.AppendLine(Localization.StringTable.Get(4473574));
            sb.AppendLine(Localization.StringTable.Get(4474340));
            sb.AppendLine(Localization.StringTable.Get(4474654));
            sb.AppendLine(Localization.StringTable.Get(4475148));
            sb.AppendLine(Localization.StringTable.Get(4475704));
            sb.AppendLine(Localization.StringTable.Get(4476184));
            sb.AppendLine(Localization.StringTable.Get(4476672));
            sb.AppendLine(Localization.StringTable.Get(4477146));
            sb.AppendLine(Localization.StringTable.Get(2857202));
            sb.AppendLine(Localization.StringTable.Get(4477644));
            sb.AppendLine(Localization.StringTable.Get(4478120));
            sb.AppendLine(Localization.StringTable.Get(4478666));
            sb.AppendLine(Localization.StringTable.Get(4479230));
            sb.AppendLine(Localization.StringTable.Get(4479650));
            sb.AppendLine(Localization.StringTable.Get(4480128));
            sb.AppendLine(Localization.StringTable.Get(4480534));
            sb.AppendLine(Localization.StringTable.Get(1047360));
            sb.AppendLine(Localization.StringTable.Get(1047508));
            sb.AppendLine(Localization.StringTable.Get(1047698));
            sb.AppendLine(Localization.StringTable.Get(4472220));
            sb.AppendLine(Localization.StringTable.Get(4472390));
            sb.AppendLine(Localization.StringTable.Get(1048082));
            return sb;
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override StringBuilder EpClientObj()
       {
            StringBuilder sb = new StringBuilder();
            // A single fixed line, built fresh on each call.
            sb.AppendLine(Localization.StringTable.Get(4472548));
            return sb;
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string EpClientAxdName()
       {
           // An empty string here means no name is supplied.
           return "";
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string ZhengShuType()
       {
            // Fixed value from the string table.
            return Localization.StringTable.Get(70508);
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override StringBuilder EpClientJS4JS()
       {
            // Returns an empty builder rather than null, so callers can append to it or call
            // ToString directly.
            return new StringBuilder();
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override int CheckUserPin(string d)
       {
           object pinChecker = null;
           try
           {
               // Creates a fresh instance and runs one init call with three empty strings and
               // initParameter. That call's result is ignored, and only the PIN check result
               // decides between 1 and 0.
               pinChecker = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(Localization.StringTable.Get(4459934))));
               pinChecker.GetType().InvokeMember(Localization.StringTable.Get(530896), BindingFlags.InvokeMethod, null, pinChecker, new Object[] { "", "", "", initParameter });
               if ((bool)pinChecker.GetType().InvokeMember(Localization.StringTable.Get(3315868), BindingFlags.InvokeMethod, null, pinChecker, new Object[] { d }))
               {
                   return 1;
               }
               else
               {
                   return 0;
               }
           }
           catch (Exception ex)
           {
               ShowLog(Localization.StringTable.Get(4481096) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace);
               // Creation, init or check failures all log and return 0, the same as a rejected
               // PIN.
               return 0;
           }
           finally
           {
                pinChecker = null;
           }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override int GetCerType()
       {
           // Fixed value.
           return 1;
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override string GetDeviceNum()
       {
           object device = null;
           try
           {
               // Uses the same fresh-instance and init pattern as CheckUserPin, then reads one
               // field through the shared read method. Neither certComponent nor reinitRequired is
               // touched.
               device = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(Localization.StringTable.Get(4459934))));
               device.GetType().InvokeMember(Localization.StringTable.Get(530896), BindingFlags.InvokeMethod, null, device, new Object[] { "", "", "", initParameter });
               return (string)device.GetType().InvokeMember(Localization.StringTable.Get(266082), BindingFlags.InvokeMethod, null, device, new Object[] { Localization.StringTable.Get(4472806)});
           }
           catch (Exception ex)
           {
               ShowLog(Localization.StringTable.Get(4481136) + ex.Message+ Environment.NewLine + Localization.StringTable.Get(4473102) + ex.StackTrace);
               return "";
           }
           finally
           {
                device = null;
           }
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override bool NeedRootCheck()
       {
           // Always false.
           return false;
       }
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       public override Dictionary<string, string> T_SignInfo() {
            // A new dictionary with three fixed pairs is built on each call, so callers can modify
            // it without affecting later calls. The collection initializer uses Add, so two equal
            // keys would throw ArgumentException here.
            return new Dictionary<string, string> { { Localization.StringTable.Get(294708), Localization.StringTable.Get(294720) }, { Localization.StringTable.Get(294732), Localization.StringTable.Get(1529622) }, { Localization.StringTable.Get(297556), Localization.StringTable.Get(1533306) } };
       }
}
}
