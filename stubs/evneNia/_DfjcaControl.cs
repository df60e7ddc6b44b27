// Stand-in for the evneNia interop assembly of the vendor's ActiveX control (a type library
// imported with tlbimp; vendor, can't be had here). Only the dispatch interface that 018's
// generated wrapper (AxevneNia.AxfjcaControl) casts the control to, with the members that wrapper calls, and the event
// interface its sink implements. The control is not installed here: AxHost never gets a control
// object, the wrapper's interface field stays null and each call throws
// InvalidActiveXStateException, so the drivers run their own error paths.
namespace evneNia
{
    public interface _DfjcaControl
    {
        bool CloseUSBKey();
        void VALLEMEX_CloseKey();
        string VALLEMEX_ExportUserCert(int certType);
        bool VALLEMEX_OpenKey(string password);
        string VALLEMEX_SignData(string originData);
        string GetCertData();
        string GetCertExtensionInfoById(string cert, string id);
        string GetCertName();
        string GetCertSerial();
        string GetCertSignatureAlgorithmFromCert(string cert);
        string GetEncryptCertData();
        string GetLastSavedPassword();
        string GetSignData();
        bool OpenFJCAUSBKey();
        bool OpenUSBKey();
        bool OpenUSBKeyWithPassword(string password);
        bool ReadCertFromKey();
        bool ReadCertNameFromKey();
        bool ReadEncryptCertFromUsbKey();
        bool SignDataWithKey(string originData);
        bool SOF_ChangePassWd(string certID, string oldPassWd, string newPassWd);
        int SOF_CheckSupport();
        string SOF_DecryptData(string symmKey, string inData);
        bool SOF_DecryptFile(string symmKey, string inFile, string outFile);
        string SOF_EncryptData(string symmKey, string inData);
        bool SOF_EncryptFile(string symmKey, string inFile, string outFile);
        string SOF_ExportExChangeUserCert(string certID);
        string SOF_ExportUserCert(string certID);
        string SOF_GenRandom(int randomLen);
        string SOF_GetCertInfo(string cert, int infoType);
        string SOF_GetCertInfoByOid(string cert);
        string SOF_GetDeviceInfoOnUsbKey();
        string SOF_GetEncryptMethod();
        string SOF_GetP7SignDataInfo(string p7Data, int infoType);
        string SOF_GetSignMethod();
        string SOF_GetUserInfo(string certID, int infoType);
        string SOF_GetUserList();
        int SOF_GetVersion(ref uint puiVersion);
        string SOF_GetXMLSignatureInfo(string xMLSignedData, int infoType);
        bool SOF_Login(string certID, string passWd, ref int nRetryCount);
        string SOF_PriKeyDecrypt(string certID, string inData);
        string SOF_PriKeyDecryptLongData(string certID, string inData);
        string SOF_PubKeyEncrypt(string cert, string inData);
        string SOF_PubKeyEncryptLongData(string cert, string inData);
        void SOF_SetEncryptMethod(int encryptMethod);
        void SOF_SetSignMethod(int signMethod);
        string SOF_SignData(string certID, string inData, int inDataLen);
        string SOF_SignDataByP7(string certID, string inData);
        string SOF_SignDataXML(string certID, string inData);
        string SOF_SignFile(string certID, string inFile);
        bool SOF_ValidateCert(string cert);
        bool SOF_VerifySignedData(string cert, string inData, int inDataLen, string signValue);
        bool SOF_VerifySignedDataByP7(string p7Data);
        bool SOF_VerifySignedDataXML(string inData);
        bool SOF_VerifySignedFile(string cert, string inFile, string signValue);
    }

    public interface _DfjcaControlEvents
    {
    }
}
