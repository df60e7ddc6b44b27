/*
 * Wraps a COM signing component, created from a CLSID in CAInit, behind the CommonCA overrides.
 * Most certificate calls fetch a sub-object from the shared signObject by late-bound reflection,
 * call one member on it, and return that result's ToString. CAInit must run before those calls,
 * because each one dereferences signObject; CAClose drops the reference. Failures are written
 * through WriteLog with message and stack trace and turned into 0, an empty string or a fixed
 * status string. Several members return constants without touching the component.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Windows.Forms;
using LogLevel = NorvoBex.CABase.LogLevel;


///<summary>CA类，DotNet实现</summary>
[Obsolete("作废，具体咨询CA组")]
class CertificateAdapter8 : NorvoBex.CommonCA
{

    ///<summary>CA类型</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CAType()
    {
        // Fixed type code for this adapter; it does not depend on whether the component was
        // created.
        return 26;
    }

    ///<summary>获得插件名称</summary>
    private object signObject;
    
    /// <summary>
    /// Filled once by the constructor with two StringTable entries and handed out by GetProgID.
    /// </summary>
    private string[] progIds;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string[] GetProgID()
    {
        // Returns the field's own array, not a copy, so a caller that changes an element changes
        // what every later GetProgID call returns.
        return this.progIds;
    }

    ///<summary>组件初始化</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CAInit(int SignType)
    {
        try
        {
            // Resolves the registered COM class from a GUID string; a string that is not in GUID
            // form makes new Guid throw, which the catch below turns into a return of 0.
            Type obSign=Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(209656)));
            // The instance is kept in signObject and shared by every later call; if creation
            // throws, the field keeps whatever it held before.
            signObject=Activator.CreateInstance(obSign);
            // Sets one property on the new instance before any other call uses it; both the
            // property name and its value come from StringTable.
            obSign.InvokeMember(StringTable.StringTable.GetString2(209732),BindingFlags.SetProperty,null,signObject,new object[]{StringTable.StringTable.GetString2(742938)});
            // 1 reports success and 0 reports failure, matching the return of the catch block.
            return 1;
        }
        catch(Exception exp)
        {
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743102)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
            return 0;
        }
    }

    ///<summary>关闭组件</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void CAClose()
    {
        // After this, every reflective call dereferences null inside its try block, so it is
        // logged and returns that method's failure value until CAInit runs again.
        signObject=null;
        return;
    }
    
    ///<summary>证书初始化</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CertInit(int nUserCertType,string pszUserCertSN,string pszUserCertUnit )
    {
        try
        {
            // The arguments are ignored and success is always reported; the certificate is fetched
            // from the component anew inside each getter instead.
            return 1;
        }
        catch(Exception exp)
        {
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743158)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
            return 0;
        }
    }

    ///<summary>获取证书序列号</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertSN()
    {
        try
        {
            // Each certificate getter starts with this same parameterless call, which obtains a
            // certificate object from signObject; the second call then reads one value from that
            // object.
            object certObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210024),BindingFlags.InvokeMethod,null,signObject,new object[]{});
            // If the component returns null, ToString throws, and the catch turns that into an
            // empty string.
            return certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210154),BindingFlags.InvokeMethod,null,certObject,new object[]{}).ToString();
        }
        catch(Exception exp)
        {
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743188)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
            return "";
        }
    }

    ///<summary>获取证书用户单位名称</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertUnitName()
    {
        try
        {
            object certObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210024),BindingFlags.InvokeMethod,null,signObject,new object[]{});
            // Unlike the serial-number call, this member receives one string argument, read from
            // StringTable.
            return certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210228),BindingFlags.InvokeMethod,null,certObject,new object[]{StringTable.StringTable.GetString2(743222)}).ToString();
        }
        catch(Exception exp)
        {
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743230)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
            return "";
        }
    }

    ///<summary>获取证书有效期</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertValidDate()
    {
        try
        {
            object certObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210024),BindingFlags.InvokeMethod,null,signObject,new object[]{});
            // Reads a property (GetProperty) instead of invoking a method, so the member named
            // here must be a property on the certificate object.
            return certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210328),BindingFlags.GetProperty,null,certObject,new object[]{}).ToString();
        }
        catch(Exception exp)
        {
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743266)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
            return "";
        }
    }

    ///<summary>获取证书主题DN项</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertDN(string bstrType)
    {
        try
        {
            // Returns a fixed StringTable value whatever bstrType holds, so this try block has
            // nothing that can throw.
            return StringTable.StringTable.GetString2(743304);
        }
        catch(Exception exp)
        {
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743492)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
            return "";
        }
    }


    ///<summary>获取证书摘要</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertConext()
    {
        try
        {
            object certObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210024),BindingFlags.InvokeMethod,null,signObject,new object[]{});
            // The same member is read from the encryption certificate in GetCertEncrypt and
            // GetDecryptSK, so these methods differ only in which certificate object is fetched
            // first.
            return certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210446),BindingFlags.InvokeMethod,null,certObject,new object[]{}).ToString();
        }
        catch(Exception exp)
        {
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743530)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
            return "";
        }
    }

    ///<summary>签名原文摘要</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string SignData(string pszData,short iHashAlg)
    {
        try
        {
            object certObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210024),BindingFlags.InvokeMethod,null,signObject,new object[]{});
            // iHashAlg is not forwarded; the component receives pszData and the constant 1.
            return certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210510),BindingFlags.InvokeMethod,null,certObject,new object[]{pszData,1}).ToString();
        }
        catch(Exception exp)
        {
            // pszData is appended to the log entry after a separator string, so the full input is
            // written to the log.
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743570)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace+StringTable.StringTable.GetString2(94638)+pszData);
            return "";
        }
    }


    ///<summary>验证签名</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string DataVerify(string pszCert,string pszHash,string pszSigned,short iHashAlg,string pszData,short bEncoding,short iNeedDateTime)
    {
        try
        {
            object certObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210024),BindingFlags.InvokeMethod,null,signObject,new object[]{});
            // The result of the verify call is discarded; success is signalled only by the call
            // returning without an exception.
            certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210554),BindingFlags.InvokeMethod,null,certObject,new object[]{pszCert,pszSigned,1});

            // Fixed status string returned whenever the verify call did not throw.
            return StringTable.StringTable.GetString2(11324);
        }
        catch(Exception exp)
        {
            // The log entry carries the certificate, the hash and the signed value, each preceded
            // by its own StringTable label.
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743594)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace+StringTable.StringTable.GetString2(94760)+pszCert+StringTable.StringTable.GetString2(94774)+pszHash+StringTable.StringTable.GetString2(94796)+pszSigned);
            // Any exception, including a null signObject, gives this fixed failure string instead
            // of an empty string.
            return StringTable.StringTable.GetString2(69826);
        }
    }

    ///<summary>获取加密证书</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertEncrypt()
    {
        try
        {
            // Uses a different member from the signing getters to fetch the encryption certificate
            // object.
            object certObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210832),BindingFlags.InvokeMethod,null,signObject,new object[]{});
            return certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210446),BindingFlags.InvokeMethod,null,certObject,new object[]{}).ToString();
        }
        catch(Exception exp)
        {
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743618)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
            return "";
        }
    }

    ///<summary>获取加密私钥</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetEncryptSK(string pszCert,string pszKeyFile)
    {
        string result="";
         // Both branches encrypt pszCert in the same way and differ only in the text loaded into
         // the crypt object: the key file's contents, or the encryption certificate's content.
         if(File.Exists(pszKeyFile))
         {
             // Tells the user which branch was taken.
             this.ShowLog(StringTable.StringTable.GetString2(743658));
            try
            {
                string keyText = "";

                // Encoding.Default is the system ANSI code page on .NET Framework; the file is
                // decoded with it, not as UTF-8.
                StreamReader sr = new StreamReader(pszKeyFile,Encoding.Default);  
                string line;
                while ((line=sr.ReadLine())!=null)
                {
                    // Line breaks are dropped while joining, so a file with lines "AB" and "CD"
                    // becomes "ABCD".
                    keyText += line;
                }

                // A fresh crypt object is obtained from signObject on every call, so no key state
                // carries over between calls.
                object cryptObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210720),BindingFlags.InvokeMethod,null,signObject,new object[]{});
                // Loads the key text into the crypt object; this must happen before the encrypt
                // call below uses it.
                cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(71706),BindingFlags.InvokeMethod,null,cryptObject,new object[]{keyText});

                // Passes pszCert together with the constant 2 to the encrypt member.
                object encrypted=cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210746),BindingFlags.InvokeMethod,null,cryptObject,new object[]{pszCert,2});
                // A final call on the crypt object, made only after the encrypted value is already
                // held in a local.
                cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(743688),BindingFlags.InvokeMethod,null,cryptObject,new object[]{});

                result=encrypted.ToString();
            }
            catch(Exception exp)
            {
                WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743736)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
                // Returns at once on failure, so result is returned only after a successful
                // encrypt.
                return "";
            }
         }
         else
         {
            this.ShowLog(StringTable.StringTable.GetString2(743768));
            try
            {
                object certObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210832),BindingFlags.InvokeMethod,null,signObject,new object[]{});
                object certContent=certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210446),BindingFlags.InvokeMethod,null,certObject,new object[]{});

                object cryptObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210720),BindingFlags.InvokeMethod,null,signObject,new object[]{});
                // Passes the certificate content object itself rather than its ToString, as
                // GetDecryptSK does.
                cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(71706),BindingFlags.InvokeMethod,null,cryptObject,new object[]{certContent});

                object encrypted=cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210746),BindingFlags.InvokeMethod,null,cryptObject,new object[]{pszCert,2});
                cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(743688),BindingFlags.InvokeMethod,null,cryptObject,new object[]{});

                result=encrypted.ToString();
            }
            catch(Exception exp)
            {
                WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743798)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
                return "";
            }
         }
         // Holds the encrypted text from whichever branch ran, since both failure paths have
         // already returned.
         return result;
    }

    ///<summary>解密加密私钥</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetDecryptSK(string pszSealPri)
    {
        try
        {
            object certObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210832),BindingFlags.InvokeMethod,null,signObject,new object[]{});
            object certContent=certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210446),BindingFlags.InvokeMethod,null,certObject,new object[]{});


            object cryptObject=signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210720),BindingFlags.InvokeMethod,null,signObject,new object[]{});
            // Loads the encryption certificate's content as the key, the same source the no-file
            // branch of GetEncryptSK uses.
            cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(71706),BindingFlags.InvokeMethod,null,cryptObject,new object[]{certContent.ToString()});

            // Decrypts pszSealPri with a fresh crypt object, following the same load, run and
            // final-call order as GetEncryptSK.
            object decrypted=cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(210902),BindingFlags.InvokeMethod,null,cryptObject,new object[]{pszSealPri});
            cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(743688),BindingFlags.InvokeMethod,null,cryptObject,new object[]{});

            return decrypted.ToString();
        }
        catch(Exception exp)
        {
            WriteLog(LogLevel.Error,StringTable.StringTable.GetString2(743830)+exp.Message+Environment.NewLine+StringTable.StringTable.GetString2(743132)+exp.StackTrace);
            return "";
        }
    }

    ///<summary>获取前端插件JS语句</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS()
    {
        // No front-end script is produced; callers receive an empty builder.
        return new StringBuilder();
    }
    
    ///<summary>获取前端插件JS语句</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS4JS()
    {
        return new StringBuilder();
    }
    
    ///<summary>获取前端插件JS语句</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientObj()
    {
        return new StringBuilder();
    }
    
    ///<summary>用证书口令PIN码比较证书中的PinHashValue来确定用户身份</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CheckUserPin(string pszPin)
    {
        // Returns 2 without reading pszPin.
        return 2;
    }

    ///<summary>获取国密证书类型</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int GetCerType()
    {
        // Constant 1, independent of the loaded certificate.
        return 1;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CertificateAdapter8()
    {
        // Runs before any other member, so GetProgID always has the two StringTable entries ready.
        progIds = new string[] { StringTable.StringTable.GetString2(209538), StringTable.StringTable.GetString2(223174) };
    }
}
