/*
 * Puts a set of COM components, created by CLSID in CAInit, behind the NorvoBex.CommonCA contract
 * so callers can read certificate details, sign, verify, and wrap or unwrap symmetric keys. Member
 * names, CLSIDs and messages all come from StringTable lookups, and the COM objects are driven
 * only through late-bound InvokeMember calls. Certificate-based methods first find a certificate
 * through ChooseCert, which walks the collection reached from Broker and matches one property
 * against a fixed key; when nothing matches, they return an empty string. Most failures are
 * caught, logged through ShowLog with message and stack trace, and turned into 0, "" or a table
 * string. CAInit must run before the other methods, and CAClose drops the objects again.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CaContracts;
using System.IO;

namespace CertificateClient6
{
    /// <summary>
    /// Answers the type queries with constants and forwards the certificate and crypto calls to the
    /// objects held in its fields.
    /// </summary>
    class ClientCertificateProvider : NorvoBex.CommonCA
    {

        /// <summary>
        /// Five late-bound fields, set together by CAInit and cleared by CAClose. Broker leads to
        /// the certificate collection, hash serves DataVerify, Signature and seal serve
        /// GetEncryptSK, and Cert serves GetCertValidDate. Because they are typed as object, a
        /// wrong member name shows up only at run time, as an exception that the calling method
        /// catches.
        /// </summary>
        private object Broker;
        private object hash;
        private object seal;
        private object Signature;
        private object Cert;
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into it changes
        /// what later calls return. The second element is an empty string.
        /// </summary>
        private String[] progids = { StringTable.StringTable.GetString2( 395248), "" };   //标识控件的ProgID
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()         //获取控件证书类型
        {
            // A constant that reads no state, so it is valid even before CAInit.
            return 19;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String[] GetProgID()         //获取控件ProgID
        {
            return progids;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)         //控件初始化
        {
            try
            {
                // The objects are created one after another. If one fails, those before it stay
                // assigned, the rest keep their earlier values, and the method returns 0. A
                // malformed GUID string throws FormatException. An unregistered CLSID still yields
                // a Type, and the failure then appears in Activator.CreateInstance as a
                // COMException. Both cases land in the catch.
                Type sigType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2( 385304)));
                Broker = Activator.CreateInstance(sigType);
                
                Type hashType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2( 385380)));
                hash = Activator.CreateInstance(hashType);
                
                Type sealType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2( 385456)));
                seal = Activator.CreateInstance(sealType);
                
                Type signType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2( 385532)));
                Signature = Activator.CreateInstance(signType);
                
                Type certType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2( 385608)));
                Cert = Activator.CreateInstance(certType);

                return 1;
            }catch(Exception ex){
                this.ShowLog(StringTable.StringTable.GetString2( 385684) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                return 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()         //控件关闭 CAClose();    注销控件 
        {
            // Only the references are dropped. Afterwards, any method that touches these fields
            // hits a NullReferenceException, which its catch turns into its failure value.
            Broker = null;
           hash = null;
           seal = null;
           Signature = null;
           Cert = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, String certtype, String uid)    //证书检查
        {
            try
            {
                // The d, certtype and uid arguments are ignored. The count is read from Broker: 0
                // throws the first message, anything above 1 throws the second, and the catch logs
                // either one and returns 0. A count of 1 returns 1. If CAInit failed, Broker is
                // null and the same catch returns 0.
                int count = Convert.ToInt32(this.Broker.GetType().InvokeMember(StringTable.StringTable.GetString2( 385736), System.Reflection.BindingFlags.GetProperty, null, this.Broker, null));
                if (count == 0)
                {
                    throw new Exception(StringTable.StringTable.GetString2( 385750));
                }
                if (count > 1)
                {
                    throw new Exception(StringTable.StringTable.GetString2( 385776));
                }
                return 1;
            }catch(Exception ex){
                this.ShowLog(StringTable.StringTable.GetString2( 385796) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                return 0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Object ChooseCert(String certSN)       //选择证书
        {
            // ChooseCert has no catch, so any COM or reflection failure during the walk goes to
            // the calling public method's handler. The store is read as an indexed property with
            // argument 0, then a collection property, then its length.
            Object store = this.Broker.GetType().InvokeMember(StringTable.StringTable.GetString2( 385824), System.Reflection.BindingFlags.GetProperty, null, this.Broker, new Object[] { 0 });
            
            Object ret1 = store.GetType().InvokeMember(StringTable.StringTable.GetString2( 385836), System.Reflection.BindingFlags.GetProperty, null, store, null);
            Object rlen = ret1.GetType().InvokeMember(StringTable.StringTable.GetString2( 385850), System.Reflection.BindingFlags.GetProperty, null, ret1, null);
            // The length is converted again on every pass, and indices run from 0 to length-1. A
            // length of 0 skips the loop and returns null; a length of 3 checks items 0, 1 and 2.
            for (int i = 0; i < Convert.ToInt32(rlen); i++)
            {

              Object cert = ret1.GetType().InvokeMember(StringTable.StringTable.GetString2( 385886), System.Reflection.BindingFlags.InvokeMethod, null, ret1, new Object[] { i });

              Object ret1sn = cert.GetType().InvokeMember(StringTable.StringTable.GetString2( 385918), System.Reflection.BindingFlags.GetProperty, null, cert, null);

              // Compares the property's ToString with certSN ordinally and case-sensitively. The
              // first match wins, so later duplicates are never returned. A null property value
              // throws to the caller.
              if(ret1sn.ToString() == certSN) return cert;
            }

            // Every caller treats null as "no certificate" and returns an empty string.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertSN()         //提取证书序列号
        {
            try{

                  // GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN, GetCertConext and
                  // SignData all pass this same key, so they all work on one certificate.
                  // GetCertEncrypt, GetEncryptSK and GetDecryptSK use a second key.
                  Object cert = this.ChooseCert(StringTable.StringTable.GetString2( 385950));

                  if(cert != null){
                        
                        // If the property is null, ToString throws; the catch logs it and returns
                        // "".
                        Object retsn = cert.GetType().InvokeMember(StringTable.StringTable.GetString2( 81956), System.Reflection.BindingFlags.GetProperty, null, cert, null);
                        
                        return retsn.ToString();
                  }

                  return "";

            }catch(Exception ex){
                  this.ShowLog(StringTable.StringTable.GetString2( 385958) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                  return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertUnitName()         //获取主体所有者的机构名称
        {
            try{

                  Object cert = this.ChooseCert(StringTable.StringTable.GetString2( 385950));

                  if(cert != null){
                        
                        // Same flow as GetCertSN, but reads a different property of the same
                        // certificate.
                        Object retOrg = cert.GetType().InvokeMember(StringTable.StringTable.GetString2( 320292), System.Reflection.BindingFlags.GetProperty, null, cert, null);
                        
                        return retOrg.ToString();
                  }

                  return "";

            }catch(Exception ex){
                 this.ShowLog(StringTable.StringTable.GetString2( 385990) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertValidDate()         //获取证书有效期
        {
            try{

                  Object cert = this.ChooseCert(StringTable.StringTable.GetString2( 385950));

                  if(cert != null){
                        
                        // Reads the same property GetCertSN returns and passes its text, after two
                        // fixed table strings, as the third argument of a method on Cert. The text
                        // of that method's result is returned. If Cert was never created, the call
                        // fails here even though a certificate was found.
                        Object retsn = cert.GetType().InvokeMember(StringTable.StringTable.GetString2( 81956), System.Reflection.BindingFlags.GetProperty, null, cert, null).ToString();
                        
                        return this.Cert.GetType().InvokeMember(StringTable.StringTable.GetString2( 386024), System.Reflection.BindingFlags.InvokeMethod, null, this.Cert, new Object[]{StringTable.StringTable.GetString2( 386058), StringTable.StringTable.GetString2( 386084), retsn}).ToString();
                  }

                  return "";

            }catch(Exception ex){
                  this.ShowLog(StringTable.StringTable.GetString2( 386110) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                  return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertDN(String t)         //获取证书持有者的DN
        {
            try{

                  Object cert = this.ChooseCert(StringTable.StringTable.GetString2( 385950));

                  if(cert != null){
                        
                        // The parameter t is not used; the same property is read whatever t holds.
                        Object retDN = cert.GetType().InvokeMember(StringTable.StringTable.GetString2( 10094), System.Reflection.BindingFlags.GetProperty, null, cert, null);
                        
                        return retDN.ToString();
                  }

                  return "";

            }catch(Exception ex){
                 this.ShowLog(StringTable.StringTable.GetString2( 386146) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertConext()         //读证书信息
        {
            try{

                  Object cert = this.ChooseCert(StringTable.StringTable.GetString2( 385950));

                  if(cert != null){
                        
                        // Invoked as a method rather than read as a property. GetCertEncrypt and
                        // GetEncryptSK invoke the same member on their certificate.
                        Object retSC = cert.GetType().InvokeMember(StringTable.StringTable.GetString2( 386182), System.Reflection.BindingFlags.InvokeMethod, null, cert, null);
                        
                        return retSC.ToString();
                  }

                  return "";

            }catch(Exception ex){
                ShowLog(StringTable.StringTable.GetString2( 386202) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String SignData(String data,short algorithm)         //签名
        {
            try{
                  // The found certificate only decides whether signing happens. The signing call
                  // below runs on the collection object, fetched again from Broker, not on cert.
                  Object cert = this.ChooseCert(StringTable.StringTable.GetString2( 385950));

                  if(cert != null){
                        
                        Object store = this.Broker.GetType().InvokeMember(StringTable.StringTable.GetString2( 385824), System.Reflection.BindingFlags.GetProperty, null, this.Broker, new Object[] { 0 });
                        Object ret1 = store.GetType().InvokeMember(StringTable.StringTable.GetString2( 385836), System.Reflection.BindingFlags.GetProperty, null, store, null);
         
                        // The algorithm parameter is ignored; the collection method always
                        // receives data and the constant 6.
                        Object SignData = ret1.GetType().InvokeMember(StringTable.StringTable.GetString2( 74092), System.Reflection.BindingFlags.InvokeMethod, null, ret1, new Object[]{data, 6});

                        Object res = SignData.GetType().InvokeMember(StringTable.StringTable.GetString2( 386240), System.Reflection.BindingFlags.InvokeMethod, null, SignData, null);

                        return res.ToString();
                  }

                  return "";

            }catch(Exception ex){

                  // The log appends the input data after the stack trace, so the text being signed
                  // ends up in the log output.
                  this.ShowLog(StringTable.StringTable.GetString2( 386260) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace + StringTable.StringTable.GetString2( 94638) + data);

                  return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerify(String data, String signData, String cert, short algorithm, String unitname, short flag, short datatype)         //数据验证
        {
            try{
                 // cert is handed to hash first. The property read and the check on data that
                 // follow both go to that same hash object, after this call.
                 this.hash.GetType().InvokeMember(StringTable.StringTable.GetString2( 386282), System.Reflection.BindingFlags.InvokeMethod, null, this.hash, new Object[]{cert});

                 Object HashData = this.hash.GetType().InvokeMember(StringTable.StringTable.GetString2( 386306), System.Reflection.BindingFlags.GetProperty, null, this.hash, null);
                  

                 Object retdata = HashData.GetType().InvokeMember(StringTable.StringTable.GetString2( 386182), System.Reflection.BindingFlags.InvokeMethod, null, HashData, null);

                 // HashData's text must equal signData exactly (ordinal String.Equals). The check
                 // on data runs only when the first test passes, because && short-circuits. The
                 // parameters algorithm, unitname, flag and datatype are not read.
                 if(retdata.ToString().Equals(signData) && Convert.ToBoolean(this.hash.GetType().InvokeMember(StringTable.StringTable.GetString2( 386332), System.Reflection.BindingFlags.InvokeMethod, null, this.hash, new Object[]{data}))){
                           // Returned only when both tests pass. Any other outcome, including an
                           // exception, gives the other table string.
                           return StringTable.StringTable.GetString2( 11324);
                 }
                              
                  return StringTable.StringTable.GetString2( 69826);
            }catch(Exception ex){
                // The log line carries data, signData and cert in full.
                this.ShowLog(StringTable.StringTable.GetString2( 386348) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace + StringTable.StringTable.GetString2( 94760) + data  + StringTable.StringTable.GetString2( 94774) + signData + StringTable.StringTable.GetString2( 94796) + cert);
                return StringTable.StringTable.GetString2( 69826);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertEncrypt()         //获取加密证书公钥
        {
            try
            {
                 
                // Uses the second key, shared with GetEncryptSK and GetDecryptSK. The result comes
                // from the same member that GetCertConext invokes.
                Object xx = this.ChooseCert(StringTable.StringTable.GetString2( 386370));

                if(xx != null){
                    return xx.GetType().InvokeMember(StringTable.StringTable.GetString2( 386182), System.Reflection.BindingFlags.InvokeMethod, null, xx, null).ToString();
                }

                return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2( 386378) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetEncryptSK(String data, String sealcert)        //加密对称密钥
        {
            String result = "";
            // The recipient certificate comes from one of two sources: a file at sealcert, or the
            // store certificate found with the second key. File.Exists returns false for null,
            // empty or inaccessible paths, so those inputs fall through to the store branch.
            if (File.Exists(sealcert))
            {
                this.ShowLog(StringTable.StringTable.GetString2( 386416));
                // Reading the file and the four substring removals happen outside the try. An I/O
                // error here therefore propagates to the caller instead of producing "". The
                // removals run in the order written.
                String cert = File.ReadAllText(sealcert).Replace(StringTable.StringTable.GetString2( 82702), "").Replace(StringTable.StringTable.GetString2( 82760), "");
                cert = cert.Replace(StringTable.StringTable.GetString2( 80340), "");
                cert = cert.Replace(StringTable.StringTable.GetString2( 80346), "");
                try
                {
                    // Signature is loaded with the certificate text and then passed whole to seal
                    // together with data. A final call on seal yields the result text. The store
                    // branch repeats these three steps in the same order.
                    this.Signature.GetType().InvokeMember(StringTable.StringTable.GetString2( 386282), System.Reflection.BindingFlags.InvokeMethod, null, this.Signature, new Object[]{cert});
                
                    this.seal.GetType().InvokeMember(StringTable.StringTable.GetString2( 371174), System.Reflection.BindingFlags.InvokeMethod, null, this.seal, new Object[]{data, this.Signature});

                    result = this.seal.GetType().InvokeMember(StringTable.StringTable.GetString2( 386240), System.Reflection.BindingFlags.InvokeMethod, null, this.seal, null).ToString();

                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2( 386444) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                    return "";
                }
            }
            else{
                // The log records which branch was taken before any work starts.
                ShowLog(StringTable.StringTable.GetString2( 386474));

                try{
                    Object Cert = this.ChooseCert(StringTable.StringTable.GetString2( 386370));
                    // With no matching certificate, nothing is called, result stays "", and that
                    // is what the method returns.
                    if(Cert != null){
                        Object cdata = Cert.GetType().InvokeMember(StringTable.StringTable.GetString2( 386182), System.Reflection.BindingFlags.InvokeMethod, null, Cert, null);
                        this.Signature.GetType().InvokeMember(StringTable.StringTable.GetString2( 386282), System.Reflection.BindingFlags.InvokeMethod, null, this.Signature, new Object[]{cdata});
                
                         this.seal.GetType().InvokeMember(StringTable.StringTable.GetString2( 371174), System.Reflection.BindingFlags.InvokeMethod, null, this.seal, new Object[]{data, this.Signature});

                         result = this.seal.GetType().InvokeMember(StringTable.StringTable.GetString2( 386240), System.Reflection.BindingFlags.InvokeMethod, null, this.seal, null).ToString();
                    }
                }catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2( 386502) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                    return "";
                }
            }

            // Reached by either branch when it finishes without an exception.
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetDecryptSK(String data)         //解密对称密钥
        {
            try
            {
                // The certificate only decides whether decryption happens. The call itself goes to
                // the collection from Broker and receives data alone.
                Object xx = this.ChooseCert(StringTable.StringTable.GetString2( 386370));

                if(xx != null)
                {
                    Object store = this.Broker.GetType().InvokeMember(StringTable.StringTable.GetString2( 385824), System.Reflection.BindingFlags.GetProperty, null, this.Broker, new Object[] { 0 });
                    Object ret1 = store.GetType().InvokeMember(StringTable.StringTable.GetString2( 385836), System.Reflection.BindingFlags.GetProperty, null, store, null);
         
                    return ret1.GetType().InvokeMember(StringTable.StringTable.GetString2( 371292), System.Reflection.BindingFlags.InvokeMethod, null, ret1, new Object[]{data}).ToString();
                }

                return "";
            }
            catch (Exception ex)
            {
                this.ShowLog(StringTable.StringTable.GetString2( 386532) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2( 385712) + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()         //签章所需要的插件
        {
            StringBuilder sb = new StringBuilder( );

            // With no setting, these five empty defaults fill both slots of the script line below
            // with empty strings.
            String[] srvArray = { "", "", "", "", "" };
            String serverip = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2( 1210)];
            if (!String.IsNullOrEmpty(serverip))
            {
                // A value "a:b" splits into ["a","b"] for the two slots, and any parts past the
                // second are ignored. A value without a colon yields one element, so reading the
                // second throws IndexOutOfRangeException, which this method does not catch.
                srvArray = serverip.Split(':');
            }

            // The output is fixed table strings appended in this order, each followed by a
            // newline. Only one line depends on configuration.
            sb.AppendLine(StringTable.StringTable.GetString2( 386558));
            sb.AppendLine(StringTable.StringTable.GetString2( 386782));
            sb.AppendLine(StringTable.StringTable.GetString2( 199042));
            sb.AppendLine(StringTable.StringTable.GetString2( 387136));
            sb.AppendLine(StringTable.StringTable.GetString2( 387600));
            sb.AppendLine(StringTable.StringTable.GetString2( 388044));
            sb.AppendLine(StringTable.StringTable.GetString2( 388484));
            sb.AppendLine(StringTable.StringTable.GetString2( 388922));
            sb.AppendLine(StringTable.StringTable.GetString2( 389326));
            // The first two parts of the setting go between three fixed fragments.
            sb.AppendLine(StringTable.StringTable.GetString2( 389788) + srvArray[0] + StringTable.StringTable.GetString2( 390090) + srvArray[1] + StringTable.StringTable.GetString2( 390118));
            sb.AppendLine(StringTable.StringTable.GetString2( 390420));
            sb.AppendLine(StringTable.StringTable.GetString2( 391024));
            sb.AppendLine(StringTable.StringTable.GetString2( 391392));
            sb.AppendLine(StringTable.StringTable.GetString2( 391676));
            sb.AppendLine(StringTable.StringTable.GetString2( 392224));
            sb.AppendLine(StringTable.StringTable.GetString2( 392748));
            sb.AppendLine(StringTable.StringTable.GetString2( 393250));
            sb.AppendLine(StringTable.StringTable.GetString2( 393616));
            sb.AppendLine(StringTable.StringTable.GetString2( 378338));
            sb.AppendLine(StringTable.StringTable.GetString2( 118890));
            return sb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()         //插件对象
        {
            StringBuilder sb = new StringBuilder( );
            // Fixed lines only; no configuration and no COM object is involved.
            sb.AppendLine(StringTable.StringTable.GetString2( 307944));
            sb.AppendLine(StringTable.StringTable.GetString2( 393962));
            sb.AppendLine(StringTable.StringTable.GetString2( 394182));
            sb.AppendLine(StringTable.StringTable.GetString2( 394394));
            sb.AppendLine(StringTable.StringTable.GetString2( 394606));
            sb.AppendLine(StringTable.StringTable.GetString2( 394830));
            return sb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String EpClientAxdName()         //添加签章插件对象到html页面
        {
            // Returns an empty string whatever the state.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String ZhengShuType()         //证书类型0：个人证书;1：法人证书;2：设备证书
        {
            // A fixed table string that does not depend on any certificate; the codes in the
            // comment are not computed here.
            return StringTable.StringTable.GetString2( 69820);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Type GetCrlSpViAssembly()
        {
            String path = "";
            // Inside a web request this is the web application's bin folder via MapPath; otherwise
            // it is the WinForms startup folder. The file name is appended with no separator, so
            // the table string has to supply one.
            path = global::System.Web.HttpContext.Current != null ? global::System.Web.HttpContext.Current.Server.MapPath("~\\bin") : global::System.Windows.Forms.Application.StartupPath;
            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFile(path + StringTable.StringTable.GetString2( 395050));
            }
            catch
            {
                // Any load failure is replaced by a fixed message, and the original exception text
                // is dropped.
                throw new Exception(StringTable.StringTable.GetString2( 395098));
            }
            // Assembly.GetType with one argument returns null for an unknown name instead of
            // throwing; the check below turns that into an exception.
            Type brokerType = assembly.GetType(StringTable.StringTable.GetString2( 395194));
            if (brokerType == null)
            {
                throw new Exception(StringTable.StringTable.GetString2( 195378));
            }
            return brokerType;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerifyOnServer(String data, String signData, String cert)
        {
            try
            {
                // Only TargetInvocationException and COMException are caught and rewrapped. Plain
                // Exceptions from GetCrlSpViAssembly and the missing-method checks pass through
                // unchanged, and no path returns a failure string.
                Type brokerType = this.GetCrlSpViAssembly();

                MethodInfo methodInfo = brokerType.GetMethod(StringTable.StringTable.GetString2( 386282));
                if (methodInfo == null)
                {
                    throw new Exception(StringTable.StringTable.GetString2( 195464));
                }
                // A new instance is created on every call. This local Broker hides the field,
                // which is not used here. The certificate is loaded first, then the data is
                // checked on the same instance.
                Object Broker = Activator.CreateInstance(brokerType);
                Object[] CertArg = { cert };

                methodInfo.Invoke(Broker, CertArg);

                MethodInfo methodInfo2 = brokerType.GetMethod(StringTable.StringTable.GetString2( 386332));
                if (methodInfo2 == null)
                {
                    throw new Exception(StringTable.StringTable.GetString2( 195464));
                }
                Object[] Arg2 = { data };
                // The second method must return a Boolean, or the cast throws
                // InvalidCastException, which is not caught. One of two table strings is chosen
                // from that Boolean.
                if ((Boolean)methodInfo2.Invoke(Broker, Arg2))
                {
                    return StringTable.StringTable.GetString2( 69826);
                }
                else
                {
                    return StringTable.StringTable.GetString2( 11324);
                }
            }
            catch (TargetInvocationException e)
            {
                // The message comes from the exception thrown inside the invoked method, behind a
                // fixed prefix.
                throw new Exception(StringTable.StringTable.GetString2( 276132) + e.InnerException.Message);
            }
            catch (COMException e)
            {
                throw new Exception(StringTable.StringTable.GetString2( 276132) + e.Message);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()         //签章所需要的插件
        {
            StringBuilder sb = new StringBuilder( );

            // Always an empty builder.
            return sb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(String v)         //设备口令
        {
            // v is not examined; the constant 2 is returned for any input.
            return 2;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()         //获取控件证书类型
        {
            // A constant that reads no state.
            return 1;
        }
    }
}
