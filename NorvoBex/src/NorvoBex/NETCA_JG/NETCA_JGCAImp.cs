/*
 * Adapts a COM crypto component, reached by late binding through its class ID, to the CommonCA
 * contract, and also writes the browser-side object tags and JavaScript that drive the same
 * component in the client. On the server, CAInit creates the instance held in CryptoAgent_JG.
 * CertInit then reads the signing and encryption certificates into signbase64 and encrybase64, and
 * the certificate-info, signing and envelope methods pass those cached strings back into the
 * component. Order matters: most methods use the instance without a null check, so they need
 * CAInit first and, to work on a real certificate, CertInit. Several overrides return fixed or
 * empty values.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
namespace NorvoBex.NETCA_JG
{
    /// <summary>
    /// Every component call goes through Type.InvokeMember on the runtime type of CryptoAgent_JG,
    /// so member names and argument types are checked only when the call runs. A misspelled member
    /// or a wrong argument type surfaces as an exception at that moment.
    /// </summary>
    class NETCA_JGCAImp : CommonCA
    {
        public override string[] GetProgID()
        {
            // Returns the field's array itself, not a copy, so a caller that writes into it
            // changes what later calls return.
            return ProgIDS;
        }

        string[] ProgIDS = { "", "" };
        /// <summary>
        /// Late-bound component instance shared by every method; null until CAInit succeeds and
        /// null again after CAClose.
        /// </summary>
        object CryptoAgent_JG = null;
        /// <summary>
        /// Filled by CertInit from user certificate 0 and reused as the certificate argument of the
        /// info and signing calls.
        /// </summary>
        string signbase64 = "";
        /// <summary>
        /// Filled from user certificate 1 by CertInit and overwritten by the fallback branch of
        /// GetEncryptSK, so GetCertEncrypt reflects whichever of the two ran last.
        /// </summary>
        string encrybase64 = "";


        //CA初始化
        public override int CAInit(int CAType)
        {
            try
            {
                Type objClsType;
                // Resolves the registered class by its CLSID and instantiates it. If the class
                // cannot be created, the exception lands in the catch and the method reports 0
                // instead of 1.
                objClsType = Type.GetTypeFromCLSID(new Guid("4F5C67DF-A70C-452C-B898-2EC74AB22B89"));
                CryptoAgent_JG = Activator.CreateInstance(objClsType);

                return 1;
            }
            catch
            {
                return 0;
            }
        }

        //CA卸载
        public override void CAClose()
        {
            // Only drops the reference. Afterwards CertInit returns 0 and the other
            // component-backed members throw a NullReferenceException, except DataVerifyOnServer,
            // which recreates the instance.
            CryptoAgent_JG = null;
        }

        //证书初始化
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // ESSInitCert runs before the two reads so the component has loaded the user's
                // certificates. Index 0 is cached as the signing certificate and index 1 as the
                // encryption certificate, the same pairing InitClientCert uses in the generated
                // script. Any failure, including a null instance when CAInit has not run, becomes
                // 0.
                CryptoAgent_JG.GetType().InvokeMember("ESSInitCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, null);
                signbase64 = CryptoAgent_JG.GetType().InvokeMember("ESSGetUserCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { (int)0 }).ToString();
                encrybase64 = CryptoAgent_JG.GetType().InvokeMember("ESSGetUserCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { (int)1 }).ToString();
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取证书唯一名
        /// </summary>
        public override string GetCertSN()
        {
            // Asks for item 5 of the cached signing certificate, the same index the client
            // script's ClientSignCertSN reads, so server and browser values line up. There is no
            // try block, so component errors reach the caller.
            object ret = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 5 });
            return ret.ToString();
        }

        public override string GetCertUnitName()
        {
            // Item 2 of the signing certificate, the index the client script's ClientSignCertCN
            // also reads.
            return CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 2 }).ToString();
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            // Item 4 of the signing certificate, matching CertYouXiaoQi in the generated script.
            object ret = CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 4 });
            return ret.ToString();
        }

        /// <summary>
        /// 获取证书所有者姓名
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            // Always reads item 1 of the signing certificate, the same item Bfjg reads in the
            // browser.
            return CryptoAgent_JG.GetType().InvokeMember("ESSGetCertItemInfo", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { signbase64, 1 }).ToString();
        }

        public override string GetCertConext()
        {
            // Returns the base64 signing certificate cached by CertInit, not a fresh read from the
            // component.
            return signbase64;
        }

        #region 客户端签名, 验证，加密，解密
        /// <summary>
        /// 含原文签名
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            // Signs with the cached signing certificate and the fixed arguments 0 and 1. This is
            // the same call shape as the browser SignData, so server-made and client-made
            // signatures go through an identical component call.
            return CryptoAgent_JG.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, signbase64, 0, ((int)1) }).ToString();
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the original data and the signature are handed to the component, together
                // with the fixed third argument 0.
                string ret = CryptoAgent_JG.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strOrgData, StrDs, 0 }).ToString(); //此时不验证证书

                // A component result of "0" is mapped to "1", and any other result or an exception
                // to "0". The browser VerifyData likewise treats 0 as a match.
                if (!String.IsNullOrEmpty(ret) && ret == "0")
                    return "1";
                else
                    return "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 验签
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the component on demand, so this method works without a prior CAInit or
                // after CAClose.
                if (CryptoAgent_JG == null)
                {
                    Type objClsType;
                    objClsType = Type.GetTypeFromCLSID(new Guid("4F5C67DF-A70C-452C-B898-2EC74AB22B89"));
                    CryptoAgent_JG = Activator.CreateInstance(objClsType);
                }
                string ret = CryptoAgent_JG.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { OrgDate, Ds, 0 }).ToString(); //此时不验证证书

                // Unlike DataVerify, a component result of "0" is returned as "0" and anything
                // else as "1". Callers of the two methods must read their results with opposite
                // meanings.
                if (!String.IsNullOrEmpty(ret) && ret == "0")
                    return "0";
                else
                    return "1";
            }
            catch (Exception)
            {
                //NETCA JG CA  COM组件 该服务器上没有装 暂时返回1
                return "1";
            }

        }
        #endregion

        #region 加密/解密
        public override string GetCertEncrypt()
        {
            // Returns the encryption certificate cached by CertInit or by the fallback branch of
            // GetEncryptSK.
            return encrybase64;
        }

        /// <param name="strCertPath">加密证书路径</param>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // If the file exists, the data is encrypted to the certificate in that file. Otherwise
            // it is enveloped for the current user's own encryption certificate.
            if (File.Exists(strCertPath))
            {
                // Removes the PEM header and footer, then the line breaks, leaving a single base64
                // line. For example, a header line, two base64 lines and a footer line become the
                // two base64 lines joined together. Other whitespace, such as spaces, is kept.
                string certBase64 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certBase64 = certBase64.Replace("\r", "");
                certBase64 = certBase64.Replace("\n", "");

                return CryptoAgent_JG.GetType().InvokeMember("ESSEncryptData_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { certBase64, 0, strData }).ToString();
            }
            else
            {
                // Re-runs certificate loading and overwrites encrybase64 before enveloping. This
                // branch therefore does not depend on CertInit, but it still needs CAInit.
                CryptoAgent_JG.GetType().InvokeMember("ESSInitCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, null);
                encrybase64 = CryptoAgent_JG.GetType().InvokeMember("ESSGetUserCert", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { (int)1 }).ToString();
                return CryptoAgent_JG.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, encrybase64, 0 }).ToString();
            }
        }

        public override string GetDecryptSK(string strData)
        {
            // The fixed second argument 0 matches the browser Decrypt call.
            return CryptoAgent_JG.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, CryptoAgent_JG, new object[] { strData, 0 }).ToString();
        }
        #endregion

        public override StringBuilder EpClientJS()
        {
            StringBuilder outString = new StringBuilder();
            // UseCustomLayOut comes from the base class. Both branches define the same prototype
            // functions, but the other branch also copies each result into a page field whose id
            // starts with the [PID] token. A change to one script must be mirrored in the other to
            // keep them aligned.
            if (UseCustomLayOut)
            {
                outString.AppendLine("var signbase64 =''; var encrybase64 ='';  ");
                // InitClientCert fills the script globals signbase64 and encrybase64, which the
                // later certificate, signing and encryption functions read, so pages must call it
                // first.
                outString.AppendLine("EpCaObj.prototype.InitClientCert = function(){  $$('KG').ESSInitCert(); signbase64= $$('KG').ESSGetUserCert(0); encrybase64 = $$('KG').ESSGetUserCert(1);  return true; }");
                outString.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ return $$('KG').ESSGetCertItemInfo(signbase64, 5); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ return $$('KG').ESSGetCertItemInfo(signbase64,2);}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.SignCert = function() { try{ return signbase64;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.EncCert = function() { try{ return encrybase64;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('pExt').WebGetKeySn(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ return ''; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ return ReadSealInfo(-1); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ return $$('KG').ESSGetCertItemInfo(signbase64,4);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ return $$('KG').ESSSignData( OrgData, signbase64, 0,1); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ return $$('KG').ESSVerifyData(OrgData, SinInfo, 0)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                // SignFile and VerifyFile hash the file with the iWebOA object and then sign or
                // verify that hash value rather than the file content.
                outString.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSSignData( hashvalue, signbase64, 0,1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSVerifyData(hashvalue, SignInfo, 0)==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                outString.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('KG').ESSEnvelopEncData(OrgData,encrybase64,0);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('KG').ESSEnvelopDecData(JiaMiData,0); } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // ReadSealInfo walks the seals of the pObj control only when LoadSignature returns
                // a falsy value. An xh of -1 takes every seal; any other value takes only that
                // index. Each seal adds number-name@@@data|||, and the trailing ||| is cut only
                // when the total exceeds 10 characters. For one seal named A with data D,
                // "1-A@@@D|||" is exactly 10 long, so '' is returned.
                outString.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                outString.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('KG').ESSGetCertItemInfo(signbase64, 1);}");
            }
            else
            {
                outString.AppendLine("var signbase64 =''; var encrybase64 ='';  ");
                outString.AppendLine("EpCaObj.prototype.InitClientCert = function(){  $$('KG').ESSInitCert(); signbase64= $$('KG').ESSGetUserCert(0); encrybase64 = $$('KG').ESSGetUserCert(1);  return true; }");
                // The [PID] token is written literally into these field ids; this method does not
                // replace it.
                outString.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64, 5); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,2);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.SignCert = function() { try{ var rtn = signbase64;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.EncCert = function() { try{ var rtn = encrybase64;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('KG').ESSGetCertItemInfo(signbase64,4);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){ try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('KG').ESSSignData( OrgData, signbase64, 0,1); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){ try{ return $$('KG').ESSVerifyData(OrgData, SinInfo, 0)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                outString.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSSignData( hashvalue, signbase64, 0,1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) { try{ var hashvalue='';hashvalue=$$('iWebOA').HashFile(FilePath); return $$('KG').ESSVerifyData(hashvalue, SignInfo, 0)==0; }catch(ex){ThrowEx('文件验签出现异常!');}}");
                outString.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ return $$('KG').ESSEnvelopEncData(OrgData,encrybase64,0);} catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                outString.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('KG').ESSEnvelopDecData(JiaMiData,0); } catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                outString.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                outString.AppendLine("EpCaObj.prototype.Bfjg = function () { return $$('KG').ESSGetCertItemInfo(signbase64, 1);}");
            }
            return outString;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder outString = new StringBuilder();

            // Writes zero-sized object tags with the ids KG, pObj and pExt, the names the
            // generated script looks up through $$. The KG tag uses the same CLSID that CAInit
            // instantiates on the server.
            outString.AppendLine("<object classid='clsid:4F5C67DF-A70C-452C-B898-2EC74AB22B89' width='0' height='0' id='KG'></object>");
            outString.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            outString.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return outString;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder outString = new StringBuilder();

            // Returns an empty builder, so this hook adds no script.
            return outString;
        }
        /// <summary>
        /// 是否使用AxdName
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 获取用户证书类型
        /// 1 CA证书
        /// 2 国密CA证书 不带双证书
        /// 4 国密CA证书 带双证书
        /// 8 国密电子证书
        /// </summary>
        public override string ZhengShuType()
        {
            // Returns the fixed value "2", regardless of which certificates CertInit loaded.
            return "2";
        }

        public override string GetServerCer()
        {
            return "";
        }

        public override string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            // Returns an empty string without calling the component, unlike DataVerifyOnServer.
            return "";
        }

        public override string SignDataOnServer(string strData, short nDigest)
        {
            // Returns an empty string without signing anything or touching the component.
            return "";
        }

        public override string GetRandomData(int length)
        {
            // Returns an empty string without calling the component, for any requested length.
            return "";
        }
    }
}
