using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
namespace CertificateBridge{
    /// <summary>
    /// Bridges the NorvoBex.CommonCA contract to a COM component reached by late binding, where
    /// each InvokeMember call dispatches to a COM method by its name string. Most instance members
    /// go through the single object created by CAInit, while GetDeviceNum and CheckUserPin create a
    /// private instance for each call. Failures are logged through ShowLog and turned into empty
    /// strings or status codes instead of being thrown, except where noted.
    /// </summary>
    internal class CertificateComProvider:NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound instance set by CAInit and cleared by CAClose. Every method that reads it
        /// depends on CAInit having returned 1 first. While it is null, the GetType call on it
        /// throws NullReferenceException, which each caller catches, so the caller returns its
        /// failure value.
        /// </summary>
        private object comObject;
        /// <summary>
        /// Holds two identifiers from the string table, filled once in the constructor. GetProgID
        /// hands out this same array, so a caller that writes into it changes what later calls see.
        /// </summary>
        private string[] progIds;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateComProvider()
        {
            progIds = new string[] { ResourceStrings.StringTable.uxNGTSVKIAB(348466), ResourceStrings.StringTable.uxNGTSVKIAB(1774910) };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 202;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string [] GetProgID()
        {
            return progIds;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try 
            {
                // Resolves the COM class from a GUID string. new Guid throws FormatException on a
                // malformed string, and any failure here, including an instance that cannot be
                // created, lands in the catch and yields 0.
                Type comType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(1093434)));
                this.comObject = Activator.CreateInstance(comType);
                // 1 signals success. On the 0 path comObject is left as it was, which is null
                // unless an earlier call succeeded.
                return 1;
            }catch(Exception ex)
            {
                // The log joins a table label, the exception message, a new line, a second label
                // and the stack trace; the same layout recurs in the other catch blocks.
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764538) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace);
                return 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Drops the reference only. Later calls on this provider fail into their catch blocks
            // until CAInit succeeds again.
            this.comObject=null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int nOutReserved, string sCAServers, string sReserved)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764602) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace);
                return 0;
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadDeviceId()
        {
            try
            {
                // Asks the COM object for its device list with no arguments and takes the string
                // form of the result.
                string deviceList=this.comObject.GetType().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(1764636),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{ }).ToString ();
                // Keeps only the text before the first occurrence of the separator, so the first
                // listed device wins; if the separator first appears at index 5, characters 0 to 4
                // are returned. If the separator is absent, IndexOf gives -1, Substring throws
                // ArgumentOutOfRangeException, and the catch returns an empty string.
                string deviceId=deviceList.Substring (0,deviceList.IndexOf(ResourceStrings.StringTable.uxNGTSVKIAB(1721692)));
                return deviceId;
            }
            catch(Exception)
            {
                // Any failure, including a null comObject, is logged without the exception text
                // and reported as an empty id. Callers pass that empty id on to the COM object
                // unchanged.
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764668));
                return "";
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                
                // Two-step lookup shared with the other certificate getters. The first call turns
                // the device id from ReadDeviceId into a certificate object, and the second reads
                // one field of it, chosen here by the integer 2.
                object cert=this.comObject.GetType().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(141558),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{ this.ReadDeviceId()});
                object certInfo=this.comObject .GetType ().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(141940),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{cert , 2});
                // Both calls sit inside the try, so a null result from the second call makes
                // ToString throw, and the catch returns an empty string.
                return certInfo.ToString (); 
            }catch(Exception ex)
            {
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764712) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace);
                return "";
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                
                object cert=this.comObject.GetType().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(141558),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{ this.ReadDeviceId()});
                // Same two-step lookup, reading the field chosen by 17.
                string result=this.comObject .GetType ().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(141940),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{cert , 17}).ToString ();
                 // Strips the last six characters of the returned text, so a 10-character result
                 // keeps its first 4. A result shorter than six characters makes Substring throw,
                 // which the catch turns into an empty string.
                 result= result.Substring(0, result.Length - 6);
                return result;
            }catch(Exception ex)
            {
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764750) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace);
                return "";
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                
                object cert=this.comObject.GetType().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(141558),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{ this.ReadDeviceId()});
                // Same two-step lookup, reading the field chosen by 12.
                object certInfo=this.comObject .GetType ().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(141940),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{cert , 12});
                // Needs at least eight characters. The value is cut at positions 0–3, 4–5 and 6–7
                // and rejoined with the same table string between the pieces, so "abcdefgh"
                // becomes "abcd", separator, "ef", separator, "gh"; anything after the eighth
                // character is dropped. A shorter input throws and yields an empty string.
                object result= certInfo.ToString().Substring(0,4)+ResourceStrings.StringTable.uxNGTSVKIAB(122) + certInfo.ToString ().Substring(4,2)+ResourceStrings.StringTable.uxNGTSVKIAB(122)+certInfo.ToString ().Substring (6,2);
                return result.ToString (); 
            }catch(Exception ex)
            {
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764790) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace);
                return "";
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string EncodeType)
        {
            try
            {
                // Certificate object for the first device; the later calls read fields from it by
                // integer selector.
                object cert=this.comObject.GetType().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(141558),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{ this.ReadDeviceId()});
                
                
                object validDate=this.comObject .GetType ().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(141940),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{cert , 12});
                
                // The value returned is the field read with selector 34, passed back as its string
                // form.
                object result=this.comObject .GetType ().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(141940),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{cert , 34});
                return result.ToString (); 
            }catch(Exception ex)
            {
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764832) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace);
                
                return "";
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                object cert=this.comObject.GetType().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(141558),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{ this.ReadDeviceId()});
                // Returns the string form of the certificate object itself, without the field
                // lookup the other getters make.
                return cert.ToString (); 
            }catch(Exception ex)
            {
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764874) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace);
                
                return "";
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short length)
        {
            try
            {
                string deviceId= this.ReadDeviceId ();
                // Signs by passing the first device id and the data text to the COM method, whose
                // result comes back as text.
                object comResult=this.comObject .GetType ().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(142170),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{deviceId ,data});
                return comResult.ToString (); 
            }catch(Exception ex)
            {
                // The logged message ends with the data that failed to sign, after a table label.
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764918) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace+ResourceStrings.StringTable.uxNGTSVKIAB(32656)+data);
                return "";
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string cert, string data, string signature, short reserved1, string reserved2, short reserved3, short reserved4)
        {
            try
            {
                // The COM method receives data first and certificate second, which is the reverse
                // of this method's parameter order, followed by the signature.
                object verifyResult=this.comObject .GetType ().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(142224),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{data, cert ,signature});
                // Convert.ToBoolean accepts a boxed bool, a number or "True"/"False" text, and
                // treats null as false. Any other text throws, and the catch then returns the same
                // value as a failed verification.
                if (Convert.ToBoolean(verifyResult))
                {
                    // Only a true result returns this entry; every other outcome, exceptions
                    // included, returns the entry used below.
                    return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
                }
                else
                {
                    return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
                }

            }
            catch (Exception ex)
            {
                // On failure the log records the certificate, data and signature text, each after
                // its own label.
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764946) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace+ResourceStrings.StringTable.uxNGTSVKIAB(32818)+cert + ResourceStrings.StringTable.uxNGTSVKIAB(32832)+ data + ResourceStrings.StringTable.uxNGTSVKIAB(32854)+signature);
                return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string cert, string signature)
        {
                // Makes no call and returns the same string that DataVerify uses for a failed
                // check.
                return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Fetches a value for the first device through the same COM method that
                // GetEncryptSK uses when no file is found.
                object result=this.comObject .GetType ().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(141662),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{this.ReadDeviceId()}).ToString ();
                return result.ToString (); 
            }catch(Exception ex)
            {
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1764974) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ ex.StackTrace);
                return "";
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string key, string certPath)
        {
            
            // Chooses where the certificate text passed to the COM method comes from: the file at
            // certPath when it exists, otherwise the device. File.Exists returns false for a null,
            // empty or inaccessible path, so those cases fall to the device branch.
            if (System.IO.File.Exists(certPath))
            {
                // Logged before the file is read, so the log shows which branch was taken even if
                // a later step fails.
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1765018));
                // Each Replace removes every occurrence of its table string, in the order written.
                // The file is read outside the try, so an IOException or access error here reaches
                // the caller instead of being logged.
                string certText = System.IO.File.ReadAllText(certPath).Replace(ResourceStrings.StringTable.uxNGTSVKIAB(752), "").Replace(ResourceStrings.StringTable.uxNGTSVKIAB(810), "");
                certText = certText.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(864), "");
                certText = certText.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(870), "");
                try
                {
                    // Passes the cleaned file text and the key; a failure here is logged and gives
                    // an empty string.
                    object comResult =this.comObject .GetType ().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(142400),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{certText ,key});
                    return comResult.ToString ();
                }
                catch(Exception ex)
                {
                    this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1765052) + ex.Message+Environment.NewLine+ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ex.StackTrace);
                    return "";
                }
            }else
            {
                // Logged before the device lookup starts, marking the fallback branch.
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1765088));
                try
                {
                    
                    string deviceId=ReadDeviceId();
                    // Without a file, the certificate comes from the COM method that
                    // GetCertEncrypt also calls, keyed by the first device id.
                    object encryptCert=this.comObject .GetType ().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(141662),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{deviceId});
                    
                    // That result is passed, as returned, into the same method the file branch
                    // uses, with the key second.
                    object comResult=this.comObject .GetType ().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(142400),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{encryptCert ,key});
                    return comResult.ToString ();
                }
                catch(Exception ex)
                {
                    this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1765122) + ex.Message+Environment.NewLine+ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ex.StackTrace);
                    return "";
                }
            }
            
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string  GetDecryptSK(string encryptedKey)
        {
            try
            {
                string deviceId=this.ReadDeviceId();
                // Sends the first device id and the given text to a COM method and returns its
                // result as text; any failure gives an empty string.
                object comResult=this.comObject .GetType ().InvokeMember (ResourceStrings.StringTable.uxNGTSVKIAB(142534),BindingFlags.InvokeMethod,null,this.comObject ,new object[]{deviceId, encryptedKey});
                return comResult.ToString ();
            }catch(Exception ex)
            {
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1765158) + ex.Message+Environment.NewLine+ResourceStrings.StringTable.uxNGTSVKIAB(1764572)+ex.StackTrace);
                return "";
            }
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Collects seventeen table entries, each followed by Environment.NewLine, in the fixed
            // order below. Callers receive the builder itself and can append to it.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1765190));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(62018));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1765510));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1766008));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1766580));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1766966));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1767366));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(134540));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1767696));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1768028));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1768744));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1769228));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1769598));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1770110));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1770508));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1770906));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(217480));
            return sb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Two table entries, one per line, in this order.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(220838));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1771278));
            return sb;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptDataOnServer(string data)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Uses its own COM instance instead of comObject, so it works before CAInit or after
            // CAClose. The lookup repeats the steps of ReadDeviceId, keeping the text before the
            // first separator.
            object device = null;
            try
            {
                Type comType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(1093434)));
                device = Activator.CreateInstance(comType);
                string deviceList = device.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1764636), BindingFlags.InvokeMethod, null, device, new object[] { }).ToString();
                string deviceId = deviceList.Substring(0, deviceList.IndexOf(ResourceStrings.StringTable.uxNGTSVKIAB(1721692)));
                return deviceId;
            }
            catch (Exception ex)
            {
                // Unlike ReadDeviceId, the log here includes the exception message and the stack
                // trace.
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1771488) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572) + ex.StackTrace);
                return "";
            }
            finally
            {
                // Clears the local reference whether the lookup succeeded or failed; this runs
                // after the return value has already been computed.
                device = null;
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Works on a fresh COM instance, independent of comObject and CAInit.
            object device = null;
            try
            {

                Type comType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(1093434)));
                device = Activator.CreateInstance(comType);
                string deviceList = device.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1764636), BindingFlags.InvokeMethod, null, device, new object[] { }).ToString();
                string deviceId = deviceList.Substring(0, deviceList.IndexOf(ResourceStrings.StringTable.uxNGTSVKIAB(1721692)));
                
                // Sends the first device id and the pin, then compares the result as text against
                // one table entry.
                string verifyResult = device.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(141820), BindingFlags.InvokeMethod, null, device, new object[] { deviceId, pin }).ToString();
                // Returns 1 only on an exact, case-sensitive string match, and 0 for any other
                // answer. 2 is kept for errors such as no instance, no separator in the device
                // list or a failed call, so callers can tell a non-matching answer apart from a
                // failure.
                if (verifyResult == ResourceStrings.StringTable.uxNGTSVKIAB(807242))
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
                this.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1771530) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1764572) + ex.StackTrace);
                return 2;
            }
            finally
            {
                device = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string,string> T_SignInfo()
        {
            // Holds three fixed pairs from the string table. Add throws ArgumentException if two
            // of the keys resolve to the same text, so the keys must stay distinct.
            Dictionary<string,string> signInfo=new Dictionary<string, string>();
            signInfo.Add(ResourceStrings.StringTable.uxNGTSVKIAB(29190),ResourceStrings.StringTable.uxNGTSVKIAB(29202));
            signInfo.Add(ResourceStrings.StringTable.uxNGTSVKIAB(29214),ResourceStrings.StringTable.uxNGTSVKIAB(1771566));
            signInfo.Add(ResourceStrings.StringTable.uxNGTSVKIAB(31974),ResourceStrings.StringTable.uxNGTSVKIAB(1774714));
            return signInfo;
        }
        
    }
}
