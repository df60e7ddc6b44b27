/*
 * Wraps a certificate COM library and an ActiveX client behind the provider base class, so callers
 * can select certificates from a local store, sign and verify data, seal and open data, and
 * produce browser-side HTML and script. CAInit creates the shared certificate collection.
 * LoadSignCertificate and LoadEncryptCertificate then reconfigure that collection and fill the
 * signing and encryption certificate fields. Most getters and the signing, sealing and opening
 * methods load a certificate on first use, and they turn exceptions into logged empty or failure
 * results. The verification methods create a collection themselves when none exists, so they work
 * without CAInit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AxIWEBOALib;
using CertificateLib;
using log4net;
using HSICCERTXLib;
using CaCertificates2;

namespace CertificateAuthorityProvider {
class CaCertificateProvider3 : CaCertificates2.CertificateProvider13
{

   /// <summary>
   /// Filled lazily by LoadSignCertificate and read by every signing-side getter; it stays null
   /// when the store holds no matching certificate.
   /// </summary>
   CertificateXClass signCertificate;
   CertificateXClass encryptCertificate;
   /// <summary>
   /// Shared by both loaders and by the verification and sealing paths; CAInit creates it and
   /// CAClose releases it.
   /// </summary>
   CertificateCollectionXClass certificateCollection;
   /// <summary>
   /// Empty from the constructor until GetIssuer runs; it is used both as the issuer filter for
   /// loading and as the fallback host in EpClientJS.
   /// </summary>
   string issuer;
   string[] progIds;

                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override int CAType()
   {
      return 277;
   }


                                             /// <summary>
                                             /// Reads the issuer name from configuration and falls
                                             /// back to a fixed name when the setting is missing or
                                             /// empty; the result is also kept in the field, which
                                             /// changes the filter used by later certificate loads.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetIssuer()
   {
      issuer = System.Configuration.ConfigurationManager.AppSettings["ca_ho"];
      if (string.IsNullOrEmpty(issuer))
      {
         issuer = "HEBNUAA";
      }
      return issuer;
   }


                                             /// <summary>
                                             /// Returns 1 after creating a fresh certificate
                                             /// collection and 0 when construction throws; the
                                             /// argument is not read.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override int CAInit(int d)
   {
      // 初始化CA服务器
      try
      {
         certificateCollection = new CertificateCollectionXClass();
         return 1;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "初始化CA服务器失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return 0;
      }
   }


                                             /// <summary>
                                             /// Returns the field array itself, not a copy, so a
                                             /// caller that changes an element changes what later
                                             /// calls see.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string[] GetProgID()
   {
      return progIds;
   }


                                             /// <summary>
                                             /// After this, the loaders need CAInit again because
                                             /// they use the collection without creating it;
                                             /// DataVerify and DataVerifyOnServer create their own
                                             /// collection if none exists.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override void CAClose()
   {
      // 关闭CA
      certificateCollection = null;
      signCertificate = null;
      encryptCertificate = null;
   }



                                             /// <summary>
                                             /// Selects the signing certificate: key usage filter
                                             /// 32 plus the issuer substring filter. With zero
                                             /// matches it returns false and leaves the field
                                             /// unchanged, with one match it takes it, and with
                                             /// several it shows a selection dialog. Requires
                                             /// CAInit to have set certificateCollection.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   //获取签章证书
   public bool LoadSignCertificate()
   {

      // Every filter property is set again on each call because LoadEncryptCertificate uses the
      // same collection with a different key usage.
      certificateCollection.ProviderModuleName = "HkmpSock";

      certificateCollection.CryptoInterface = 3;
      certificateCollection.Quiet = 1;
      certificateCollection.CF_KeyUsage = 32;
      certificateCollection.CF_Issuer_Contains = issuer;
      
      
      int count = certificateCollection.Load();
      if (count == 0)
      {
         return false;
      }
      else if (count == 1)
      {
         signCertificate = (CertificateXClass)certificateCollection.GetAt(0);
      }
      else
      {
         signCertificate = (CertificateXClass)certificateCollection.SelectCertificateDialog();
      }
      return true;
   }

                                             /// <summary>
                                             /// Same selection flow as LoadSignCertificate but with
                                             /// key usage filter 16; the result goes into
                                             /// encryptCertificate, so the two loaders can run in
                                             /// either order.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   //获取加密证书
   public bool LoadEncryptCertificate()
   {
      certificateCollection.ProviderModuleName = "HkmpSock";
      certificateCollection.CryptoInterface = 3;
      certificateCollection.Quiet = 1;
      int certType = 16;

      certificateCollection.CF_KeyUsage = certType;
      certificateCollection.CF_Issuer_Contains = issuer;
      int count = certificateCollection.Load();
      if (count == 0)
      {
         return false;
      }
      else if (count == 1)
      {
         
         encryptCertificate = (CertificateXClass)certificateCollection.GetAt(0);
      }
      else
      {
         encryptCertificate = (CertificateXClass)certificateCollection.SelectCertificateDialog();
      }
      return true;
   }



                                             /// <summary>
                                             /// Returns 0 when either certificate can't be loaded
                                             /// or anything throws. Otherwise it returns 2 when the
                                             /// signing certificate's issuer contains "RSA" in any
                                             /// case, and 1 for every other issuer. For example, an
                                             /// issuer of "CN=Test Rsa CA" is uppercased to contain
                                             /// "RSA" and gives 2. The arguments are not read.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override int CertInit(int d, string e, string i)
   {
      // 实例化数字证书引擎
      try
      {
         // 获取证书
         if (LoadSignCertificate()&&LoadEncryptCertificate())
         {
            // 成功获取到证书
            if (signCertificate.Issuer.ToUpper().Contains("RSA"))
            {
               return 2;
            }
            else
            {
               return 1;
            }
         }
         else
         {
            return 0;
         }
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "实例化数字证书引擎失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return 0;
      }
   }

                                             /// <summary>
                                             /// The lazy load below is shared by the signing-side
                                             /// getters. If the store has no match, the field stays
                                             /// null, the property access throws, and the catch
                                             /// turns that into a logged "".
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetCertSN()
   {
      // 获取当前证书序列号
      try
      {
         if (signCertificate == null)
         {
            LoadSignCertificate();
         }
         return signCertificate.SerialNumber;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "获取当前证书序列号失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return "";
      }
   }

                                             /// <summary>
                                             /// Returns the signing certificate's friendly name.
                                             /// For ECC issuers, six trailing digits are cut off.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetCertUnitName()
   {
      // 获取证书拥有单位名称
      try
      {
         if (signCertificate == null)
         {
            LoadSignCertificate();
         }
         string certUnitName = signCertificate.FriendlyName;
         if (signCertificate.Issuer.ToUpper().Contains("ECC"))
         {
            // The pattern needs exactly six digits at the end, so the name is at least six
            // characters long and the Substring below can't go negative. For example, "Unit123456"
            // becomes "Unit", while "Unit12345" matches nothing and is returned unchanged.
            var reg = new Regex("[0-9]{6}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            MatchCollection mc = reg.Matches(certUnitName);
             if (mc.Count> 0 ) {
                // 下证用户 需要 截取 后六位
                certUnitName = certUnitName.Substring(0,certUnitName.Length - 6);
              }
         }

         return certUnitName;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "获取证书拥有单位名称失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return "";
      }
   }


                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetCertValidDate()
   {
      // 获取证书有效截止日期
      try
      {
         if (signCertificate == null)
         {
            LoadSignCertificate();
         }
         return signCertificate.NotAfterSystemTime;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "获取证书有效截止日期失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return "";
      }
   }

                                             /// <summary>
                                             /// Returns the signing certificate's Issuer string,
                                             /// not its subject; the argument is not read.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetCertDN(string d)
   {
      // 获取签章人DN属性信息
      try
      {
         if (signCertificate == null)
         {
            LoadSignCertificate();
         }
         return signCertificate.Issuer;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "获取签章人DN属性信息失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return "";
      }
   }

                                             /// <summary>
                                             /// Unlike the other getters this has no try block, so
                                             /// it handles a failed load with the explicit null
                                             /// check and returns "" instead of throwing.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetCertSubject()
   {
      // 获取签章人主题项目信息
      if (signCertificate == null)
      {
         LoadSignCertificate();
      }
      return signCertificate == null ? "" : signCertificate.OrganizationCode;
   }

                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetCertConext()
   {
      // 获取当前证书内容(base64格式)
      try
      {
         if (signCertificate == null)
         {
            LoadSignCertificate();
         }
         return signCertificate.Content;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "获取当前证书内容失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return "";
      }
   }

                                             /// <summary>
                                             /// Produces a PKCS#1 signature of d with the signing
                                             /// certificate and returns "" on any exception. The
                                             /// input data is written to the log in that case.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string SignData(string d, short e)
   {
      // 签名数据。签名成功返回签名结果（base64格式），否则为空串
      try
      {
         if (signCertificate == null)
         {
            LoadSignCertificate();
         }
         return signCertificate.PKCS1String(d);
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "签名数据失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace + "待签名数据：" + d);
         return "";
      }
   }

                                             /// <summary>
                                             /// Builds a certificate from the base64 text in e and
                                             /// checks signature i against original data d. It
                                             /// returns one of two fixed strings: the pass text
                                             /// when the library result prints as "0", and the fail
                                             /// text otherwise or on any exception.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
   {
      // 验证签名
      try
      {
         string verifyResult = "验证失败";
         // Creating the collection here lets verification run without a prior CAInit, or after
         // CAClose.
         if (certificateCollection == null)
         {
            certificateCollection = new CertificateCollectionXClass();
         }
         CertificateXClass verifyCertificate = (CertificateXClass)certificateCollection.CreateCertificateBase64(e);
         if (verifyCertificate.PKCS1Verify(i, d).ToString() == "0")
         {
            verifyResult = "验证通过";
         }

         return verifyResult;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "验证签名失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace + "原文数据：" + d + "证书内容：" + e + "签名值：" + i);
         return "验证失败";
      }
   }

                                             /// <summary>
                                             /// Same verification steps as DataVerify with fewer
                                             /// parameters, and a log entry that leaves out the
                                             /// inputs.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string DataVerifyOnServer(string d, string e, string i)
   {
      // 在服务器端验证签名
      try
      {
         string verifyResult = "验证失败";
         if (certificateCollection == null)
         {
            certificateCollection = new CertificateCollectionXClass();
         }
         CertificateXClass verifyCertificate = (CertificateXClass)certificateCollection.CreateCertificateBase64(e);
         if (verifyCertificate.PKCS1Verify(i, d).ToString() == "0")
         {
            verifyResult = "验证通过";
         }

         return verifyResult;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "在服务器端验证签名失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return "验证失败";
      }
   }

                                             /// <summary>
                                             /// Unlike GetDecryptSK, this loads the encryption
                                             /// certificate only while the field is still null, so
                                             /// a certificate chosen earlier is reused.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetCertEncrypt()
   {
      // 获取当前加密证书内容(base64格式)
      try
      {
         if (encryptCertificate == null)
         {
            LoadEncryptCertificate();
         }

         return encryptCertificate.Content;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "获取当前加密证书内容失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return "";
      }
   }

                                             /// <summary>
                                             /// Seals d for a recipient certificate. When e names
                                             /// an existing file, the certificate is taken from
                                             /// that file. Otherwise the encryption certificate is
                                             /// reloaded from the store on every call, which can
                                             /// show the selection dialog each time. Both branches
                                             /// return "" on a library exception.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetEncryptSK(string d, string e)
   {
      // 使用加密证书对文件或者数据进行加密，返回密文（base64格式）。
      string sealedKey = "";
      if (File.Exists(e)) //选定的文件存在。磁盘加密证书（cer）
      {
         ShowLog("文件存在。磁盘加密证书。");
         // Strips the PEM header, the footer and one more table string, then removes CR and LF, so
         // only the base64 body reaches CreateCertificateBase64.
         string certBase64 = File.ReadAllText(e).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
         .Replace(StringTable.StringTable.GetString2(77326), "");
         certBase64 = certBase64.Replace("\r", "");
         certBase64= certBase64.Replace("\n", "");
         try
         {
            // This branch uses certificateCollection without creating it, so it depends on CAInit
            // having run.
            CertificateXClass fileCertificate = (CertificateXClass)certificateCollection.CreateCertificateBase64(certBase64);
            sealedKey = fileCertificate.EnvSeal(d);
         }
         catch (Exception ex)
         {
            WriteLog(LogLevel.Error, "使用磁盘中加密证书对文件或者数据进行加密失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
            return "";
         }
      }
      else
      {
         ShowLog("文件不存在。证书管理器中加密证书");
         try
         {
            LoadEncryptCertificate();
            sealedKey = encryptCertificate.EnvSeal(d);
         }
         catch (Exception ex2)
         {
            WriteLog(LogLevel.Error, "使用证书管理器中加密证书对文件或者数据进行加密失败:" + ex2.Message + System.Environment.NewLine + "错误栈：" + ex2.StackTrace);
            return "";
         }
      }
      return sealedKey;
   }

                                             /// <summary>
                                             /// Always reloads the encryption certificate before
                                             /// opening the envelope. EnvOpen's result is treated
                                             /// as base64 and decoded as UTF-8. For example, a
                                             /// result of "aGk=" gives the bytes 0x68 0x69, which
                                             /// become "hi".
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetDecryptSK(string d)
   {
      try
      {
         // 解密返回的数据
         LoadEncryptCertificate();
         byte[] plainBytes = Convert.FromBase64String(encryptCertificate.EnvOpen(d));
         return Encoding.UTF8.GetString(plainBytes);
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "解密返回的数据失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return "";
      }
   }

                                             /// <summary>
                                             /// Returns HTML that embeds the client ActiveX object
                                             /// and script to initialise it. The host value comes
                                             /// from configuration and falls back to the issuer
                                             /// field, which is only non-empty after GetIssuer. The
                                             /// component name also comes from configuration, with
                                             /// a fixed default. Both are inserted into the markup
                                             /// as plain text.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override StringBuilder EpClientJS()
   {
      StringBuilder ss = new StringBuilder();
      string comhost = System.Configuration.ConfigurationManager.AppSettings["ca_eplient_host"];
      if (string.IsNullOrEmpty(comhost))
      {
         comhost = issuer;
      }
      string comname = System.Configuration.ConfigurationManager.AppSettings["iep_comName"];
      if (string.IsNullOrEmpty(comname))
      {
         comname = "bjca_download";
      }
      ss.AppendLine("<object id=\"IEPFactory\" classid=\"clsid:F4BF5E79-8DAB-47da-B02E-D96F2BA89A0E\" event=\"OnCompleted(intReturn)\">");
      ss.AppendLine("  <param name=\"productid\" value =\"HAlvorioCA3\"/>");
      ss.AppendLine("  <param name=\"productcode\" value =\"" + comhost + "\"/>");
      ss.AppendLine("  <param name=\"licence\" value =\"YOUR_LICENCE_KEY\"/>");
      ss.AppendLine("  <param name=\"BackColor\" value = \"#FFFFFF\" />");
      ss.AppendLine("  <param name=\"BorderColor\" value=\"#D0D0D0\"/>");
      ss.AppendLine("  <param name=\"downloadurl\" value=\"http://127.0.0.1:8080/" + comhost + "/<%=request.getContextPath()%>/\"/>");
      ss.AppendLine("  <param name=\"downloadurl_exe\" value=\"servlet/AlvorioDownloadServlet\"/>");
      ss.AppendLine("  <param name=\"downloadurl_cab\" value=\"servlet/AlvorioCabDownloadServlet\"/>");
      ss.AppendLine("  <param name=\"downloadurl_msi\" value=\"servlet/IAlvorioMsiDownloadServlet\"/>");
      ss.AppendLine("</object>");
      ss.AppendLine("<script type=\"text/javascript\">");
      // IepObj is set only in initObj, and EpClientObj's script reads it, so that script must come
      // after this one on the page.
      ss.AppendLine("    var IepObj,obj; //全局变量");
      ss.AppendLine("\t//读卡器处理函数");
      ss.AppendLine("\tfunction OnReaderChange(objReader) {");
      ss.AppendLine("//      OnReaderChangeFun(objReader);");
      ss.AppendLine("    }");
      ss.AppendLine("\t//安装完成时的回调函数");
      ss.AppendLine("\tfunction OnCompleted(intReturn)");
      ss.AppendLine("\t{");
      ss.AppendLine("      var intReturn1 = intReturn;");
      ss.AppendLine("      switch (intReturn)");
      ss.AppendLine("      {");
      // Install results 0 and 2 both go on to initialise the component, while 1 does nothing.
      // Events are wired only when InitEpSAppCom returns 0.
      ss.AppendLine("          case 0:");
      ss.AppendLine("\t\t  case 2:");
      ss.AppendLine("            try {");
      ss.AppendLine("                initObj();");
      ss.AppendLine("                intReturn = IepObj.InitEpSAppCom('" + comname + "');");
      ss.AppendLine("                if (intReturn == 0) {");
      ss.AppendLine("                  obj = IepObj.ExternalObj;");
      ss.AppendLine("                  obj.OnReaderChange = OnReaderChange;  //初始化读卡器处理函数");
      ss.AppendLine("                  obj.OnEvent = OnAppComEvent; //初始化app系统事件处理函数 ");
      ss.AppendLine("                    obj.OnInited = OnAppComInited ;  //初始化app系统回调函数");
      ss.AppendLine("                     obj.Init(); //初始化app系统");
      ss.AppendLine("                }else{");
      ss.AppendLine("                    alert(IepObj.ErrorMessage);");
      ss.AppendLine("                }");
      ss.AppendLine("            }catch(E){");
      ss.AppendLine("                alert(IepObj.ErrorMessage);");
      ss.AppendLine("            }");
      ss.AppendLine("            break;");
      ss.AppendLine("         case 1:");
      ss.AppendLine("            break;");
      ss.AppendLine("      }");
      ss.AppendLine("    }");
      ss.AppendLine("    function initObj(){");
      ss.AppendLine("        IepObj = document.all[\"IEPFactory\"];");
      ss.AppendLine("        IepObj.Init(); //初始化上下文环境 ");
      ss.AppendLine("    }");
      ss.AppendLine("    function OnAppComInited(r)");
      ss.AppendLine("    {");
      // Any result other than 1 is treated as a failed initialisation and alerts the error
      // message.
      ss.AppendLine("      if (r != 1)");
      ss.AppendLine("       {");
      ss.AppendLine("        alert(obj.ErrorMessage);");
      ss.AppendLine("       }");
      ss.AppendLine("    }");
      ss.AppendLine("    ");
      ss.AppendLine("    function OnAppComEvent(code)");
      ss.AppendLine("    {");
      ss.AppendLine("    }");
      ss.AppendLine("</script>");
      return ss;
   }

                                             /// <summary>
                                             /// Aliases the global IEPFactory name to IepObj. It
                                             /// relies on EpClientJS's script having declared that
                                             /// variable first.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override StringBuilder EpClientObj()
   {
      StringBuilder ss = new StringBuilder();
      ss.AppendLine("<script type=\"text/javascript\">");
      ss.AppendLine("    var IEPFactory = IepObj;");
      ss.AppendLine("</script>");
      return ss;
   }

                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override StringBuilder EpClientJS4JS()
   {
      StringBuilder ss = new StringBuilder();
      return ss;
   }

                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string EpClientAxdName()
   {
      return "";
   }

                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string ZhengShuType()
   {
      return "HeBei";
   }

                                             /// <summary>
                                             /// Unlike the other methods, this logs and then
                                             /// rethrows, so callers see the exception.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string GetDeviceNum()
   {
      try
      {
         CertXClass cert = new CertXClass();
         string DevSN = cert.Alvorio_GetDevSN(0).ToString();
         return DevSN;
      }
      catch (Exception ex)
      {
         WriteLog(LogLevel.Error, "获取设备号失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         throw ex;
      }
      finally
      {

      }
   }

   
                                             /// <summary>
                                             /// Hosts the ActiveX control on a throwaway form only
                                             /// to call its PIN check. It returns 1 when the
                                             /// control reports 1, 0 for any other result, and 2
                                             /// when anything throws. The finally block closes the
                                             /// form and disposes the control on every path.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override int CheckUserPin(string d)
   {
      AxDocEdit axDocEdit = null;
      Form form = null;
      try
      {
         axDocEdit = new AxDocEdit();
         form = new Form();
         // The control is added to a container between BeginInit and EndInit, so it is sited
         // before its initialisation completes and before CheckUserPin is called.
         axDocEdit.BeginInit();
         form.Controls.Add(axDocEdit);
         axDocEdit.EndInit();
         if (axDocEdit.CheckUserPin(28, d, "") == 1)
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
         WriteLog(LogLevel.Error, "验证用户pin码失败:" + ex.Message + System.Environment.NewLine + "错误栈：" + ex.StackTrace);
         return 2;
      }
      finally
      {
         if (form != null)
         {
            form.Close();
         }
         if (axDocEdit != null)
         {
            axDocEdit.Dispose();
         }
      }
   }

                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override int GetCerType()
   {
      return 1;
   }


                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override string CheckCert()
   {
      try
      {
         return "验证通过";
      }
      catch (Exception)
      {
         return "验证失败";
      }
   }

                                             /// <summary>
                                             /// Builds a new dictionary on each call with three
                                             /// display settings: the dialog title text, a flag to
                                             /// show the title, and a flag that leaves automatic
                                             /// login off.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public override Dictionary<string, string> T_SignInfo()
   {
      Dictionary<string, string> info = new Dictionary<string, string>
      {
         {
            "titlename",
            "请选择数字证书"
         },
         {
            "showtitle",
            "1"
         },
         {
            "autologin",
            "0"
         }
      };
      return info;
   }

                                             /// <summary>
                                             /// Starts with an empty issuer, so the loaders' issuer
                                             /// filter is empty until GetIssuer replaces it with
                                             /// the configured or default name.
                                             /// </summary>
                                             [MethodImpl(MethodImplOptions.NoInlining)] 
   public CaCertificateProvider3()
   {
      issuer = "";
      progIds = new string[2] { "WELRITECCaProxy.Bdct", "WELRITECCaProxy.Pdct" };
   }
}

}
