// Stand-in for the VALLEMEX_FUN_GTLib interop assembly of the vendor's ActiveX control (a type library
// imported with tlbimp; vendor, can't be had here). Only the dispatch interface that 018's
// generated wrapper (AxVALLEMEX_FUN_GTLib_LY.AxVALLEMEX_FUN_GT) casts the control to, with the members that wrapper calls, and the event
// interface its sink implements. The control is not installed here: AxHost never gets a control
// object, the wrapper's interface field stays null and each call throws
// InvalidActiveXStateException, so the drivers run their own error paths.
namespace VALLEMEX_FUN_GTLib
{
    public interface _DFJCA_FUN_GT
    {
        void VALLEMEX_CloseKey();
        string VALLEMEX_DecryptDataByPrivateKey(string encdata);
        string VALLEMEX_EncryptByPubkey(string cert, string orgData);
        string VALLEMEX_ExportUserCert(short certid);
        string VALLEMEX_GetCertKeyID();
        string VALLEMEX_GetCertNotAfter();
        string VALLEMEX_GetIssuerDN();
        string VALLEMEX_GetKeyCN();
        string VALLEMEX_GetKeyDevID();
        string VALLEMEX_GetKeySerial();
        bool VALLEMEX_OpenKey();
        bool VALLEMEX_OpenKeyWithPsw(string psw);
        void VALLEMEX_SetRememberPin(short time);
        string VALLEMEX_XSignData(string orgtxt);
        string VALLEMEX_XSignFile(string filePath);
        bool VALLEMEX_XVerifySign(string signdata, string signcert);
        bool initKey();
    }

    public interface _DFJCA_FUN_GTEvents
    {
    }
}
