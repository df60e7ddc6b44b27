// Stand-in for the HncaCtrlLibN interop assembly of the vendor's ActiveX control (a type library
// imported with tlbimp; vendor, can't be had here). Only the dispatch interface that 018's
// generated wrapper (AxHncaCtrlLibN.AxHncaCtrl) casts the control to, with the members that wrapper calls, and the event
// interface its sink implements. The control is not installed here: AxHost never gets a control
// object, the wrapper's interface field stays null and each call throws
// InvalidActiveXStateException, so the drivers run their own error paths.
namespace HncaCtrlLibN
{
    public interface _DHncaCtrl
    {
        void AboutBox();
        string AttachSign(string strDN, string strSrcData);
        string AttachSignEx(string strDN, string strFileName, string strFileNameOut);
        int CheckCA();
        int CheckFile(string strFilePath);
        int CheckPfxCertInIE(string strCertCN);
        int CheckUkey(string strPIN, string strDN);
        string CreateSignedEnvelop(string strDN, string strCertBase64, string strSrcData);
        string CreateSignedEnvelopEx(string strDN, string strCertBase64, string strFileName, string strFileNameOut);
        string DecryptEnvelop(string strEnvelop);
        int DecryptEnvelopEx(string strFileNameIn, string strFileNameOut);
        string DESCbcDecrypt(string randomBase64, string strEncryptDataBase64);
        string DESCbcEncrypt(string randomBase64, string strSrcDataBase64);
        string DetachSign(string strDN, string strSrcData);
        string DetachSignEx(string strDN, string strFileName, string strFileNameOut);
        string EncryptEnvelop(string strSrcData, string strCertBase64);
        string EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut);
        string GenRandom(int size);
        string GenRandomEx(int size);
        string GetAttachedSignSource();
        string GetBmpFromSealData(string strEncSeal, uint nType);
        string GetCertInfo(int nInfoType, string strOID);
        int GetErrorCode();
        string GetErrorMessage();
        string GetGMSealPicBase64FromDev(string strCertSN);
        string GetGMSealPicFromDev(string strCertSN, string strFileaddr, string fileName);
        string GetHash(string strDN, string strSrcData);
        string GetMD5Base64(string strFileDataBase64);
        string GetSeal(string strSealData, int lVerifyRet);
        string GetSealForSM2(string strSealData, int lVerifyRet);
        string GetUselist();
        string GMSM2CreateSignedEnvelop(string strDN, string strCertBase64, string strSrcData);
        string GMSM2CreateSignedEnvelopEx(string strDN, string strCertBase64, string strFileName, string strFileNameOut);
        string GMSM2DecryptEnvelop(string strEnvelop);
        int GMSM2DecryptEnvelopEx(string strFileNameIn, string strFileNameOut);
        string GMSM2EncryptEnvelop(string strSrcData, string strCertBase64);
        string GMSM2EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut);
        string GMSM2Sign(string strDN, string strSrcData);
        string GMSM2SignEx(string strDN, string strFileName, string strFileNameOut);
        int GMSM2VerifySign(string strSignData, string strSrcData, string strCertBase64);
        string GMSM2VerifySignedEnvelop(string strEnvelop);
        int GMSM2VerifySignedEnvelopEx(string strFileNameIn, string strFileNameOut);
        int GMSM2VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64);
        string LoadSealFromKey(string strSN, string pPwd);
        int MakeSeal(string strCorName, string strPath, int flag);
        int PfxCertDownLoad(string strCertSN, string strAuthCode);
        string PubCertToPubKey(string strCertBase64);
        string RSADecrypt(string strEncryptDataBase64);
        string RSAEncrypt(string randomBase64, string strPubKeyBase64);
        int SetAlgorithm(string strSignType, string strEncType);
        int SetCert(string strCertType, string strDN, string strSN, string strEmail, string strDNIssuer, string strCertBase64);
        int SetCertChooseType(int nType);
        int SetCertEx(string strCertType, string strDN, string strSN, string strEmail, string strDNIssuer, string strCertBase64, string strAlg);
        string Sign(string strSN, string strSrcData);
        string SignEx(string strSN, string strFileName, string strFileNameOut);
        string SignSeal(string strSN, string strSrcData);
        string SignSealForSM2(string strSN, string strSrcData);
        string SM2AttachSign(string strDN, string strSrcData);
        string SM2AttachSignEx(string strDN, string strFileName, string strFileNameOut);
        string SM2Decrypt(string strEncryptDataBase64);
        string SM2DecryptEnvelop(string strEnvelop);
        int SM2DecryptEnvelopEx(string strFileNameIn, string strFileNameOut);
        string SM2DecryptEnvelopEx2(string strEnvelop);
        int SM2DecryptEnvelopEx3(string strFileNameIn, string strFileNameOut);
        int SM2DecryptFinal();
        int SM2DecryptInit();
        string SM2DetachSign(string strDN, string strSrcData);
        string SM2DetachSignEx(string strDN, string strFileName, string strFileNameOut);
        string SM2Encrypt(string randomBase64, string strCertBase64);
        string SM2EncryptEnvelop(string strSrcData, string strCertBase64);
        string SM2EncryptEnvelopEx(string strFileName, string strCertBase64, string strFileNameOut);
        string SM2EncryptEnvelopEx2(string strSrcData, string strCertBase64);
        string SM2EncryptEnvelopEx3(string strFileName, string strCertBase64, string strFileNameOut);
        int SM2EncryptFinal();
        int SM2EncryptInit();
        string SM2Sign(string strDN, string strSrcData);
        string SM2SignEx(string strDN, string strFileName, string strFileNameOut);
        string SM2SignEx2(string strSrcData);
        string SM2SignEx3(string strFileName, string strFileNameOut);
        string SM2SignExForPIN(string strPIN, string strDN, string strFileName, string strFileNameOut);
        int SM2SignFinal();
        string SM2SignForLoginIn(string strDN, string strSrcData);
        string SM2SignForPIN(string strPIN, string strDN, string strSrcData);
        int SM2SignInit(string strDN);
        int SM2Verify(string strSignData, string strSrcData, string strCertBase64);
        int SM2VerifyAttachedSignEx(string strFileNameAttached);
        int SM2VerifyAttachSign(string strSignedData);
        int SM2VerifyDetachedSignEx(string strSignedData, string strFileNameDetached, string strFileName);
        int SM2VerifyDetachSign(string strSignedData, string strSrcData);
        int SM2VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64);
        int VerifyAttachedSign(string strSignedData);
        int VerifyAttachedSignEx(string strFileNameAttached);
        int VerifyDetachedSign(string strSignedData, string strSrcData);
        int VerifyDetachedSignEx(string strSignedData, string strFileNameDetached, string strFileName);
        int VerifySeal(string strSignedData, string strSrcData);
        int VerifySealForSM2(string strSignedData, string strSrcData);
        int VerifySign(string strSignedData, string strSrcData, string strCertBase64);
        string VerifySignedEnvelop(string strEnvelop);
        int VerifySignedEnvelopEx(string strFileNameIn, string strFileNameOut);
        int VerifySignEx(string strSignedData, string strFileNameSigned, string strFileName, string strCertBase64);
    }

    public interface _DHncaCtrlEvents
    {
    }
}
