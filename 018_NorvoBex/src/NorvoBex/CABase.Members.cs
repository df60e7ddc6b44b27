using System.IO;
using System.Text;
using NorvoBex.TBFile;

namespace NorvoBex
{
    /// <summary>
    /// Members of CABase that CommonCA and the drivers call or override but that CAbase.cs does not
    /// declare. The virtual ones give a driver that does not override them the plain behaviour below.
    /// </summary>
    public abstract partial class CABase
    {
        /// <summary>Writes the text, UTF-8 without a byte-order mark, at the stream's position.</summary>
        public static void WriteFileStr(FileStream stream, string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes one element of a bid file, "&lt;name&gt;value&lt;/name&gt;", with the characters XML does
        /// not allow taken out of the value, as FileHelper.WriteXMLNode writes its plain elements.
        /// </summary>
        public static void WriteXMLNode(FileStream stream, string nodeName, string value)
        {
            WriteFileStr(stream, "<" + nodeName + ">" + ComFunction.ReplaceXmlSpc(value ?? "") + "</" + nodeName + ">\r\n");
        }

        /// <summary>Writes one element whose value the caller has already 3DES-encrypted (Base64).</summary>
        public static void WriteXMLNode_3DES(FileStream stream, string nodeName, string value)
        {
            WriteFileStr(stream, "<" + nodeName + ">" + value + "</" + nodeName + ">\r\n");
        }

        /// <summary>
        /// The older form of SignFile, with the digest as a number (the EpCreateTBFileHashMode value);
        /// older pieces still call and override it.
        /// </summary>
        public virtual string SignFile(string strFileName, short nDigest)
        {
            return SignFile(strFileName, (AlvorioCAType.EpCreateTBFileHashMode)nDigest);
        }

        /// <summary>
        /// The older three-argument DecryptFile, which a bid-file piece still calls to check the
        /// file it has just made: the four-argument form with nothing to verify.
        /// </summary>
        public bool DecryptFile(string strEncName, string strSourceFile, string strSK)
        {
            return DecryptFile(strEncName, strSourceFile, strSK, "");
        }

        /// <summary>
        /// Whether bid-file creation decrypts each encrypted session key again to check it. Only
        /// drivers whose key can decrypt on the spot (CommonCA) say so.
        /// </summary>
        public virtual bool IsNeedTestDecrypt()
        {
            return false;
        }

        /// <summary>Session-key encryption for drivers with an extended form; plain GetEncryptSK otherwise.</summary>
        public virtual string GetEncryptSKExt(string strData, string strCertPath)
        {
            return GetEncryptSK(strData, strCertPath);
        }

        /// <summary>Session-key decryption for drivers with an extended form; plain GetDecryptSK otherwise.</summary>
        public virtual string GetDecryptSKExt(string strData)
        {
            return GetDecryptSK(strData);
        }

        /// <summary>Machine key over every adapter; the plain machine key where a driver has no other.</summary>
        public virtual string GetCurrentMachineKeyAll()
        {
            return GetCurrentMachineKey();
        }

        /// <summary>Machine key in the form one region's platform asks for (ZJ).</summary>
        public virtual string GetCurrentMachineKeyZJ()
        {
            return GetCurrentMachineKey();
        }

        /// <summary>Machine key in the form one region's platform asks for (GD).</summary>
        public virtual string GetCurrentMachineKeyGD()
        {
            return GetCurrentMachineKey();
        }

        /// <summary>Certificate details as one JSON text, for drivers that offer it; "" otherwise.</summary>
        public virtual string GetCAInit(string strData)
        {
            return "";
        }

        /// <summary>Encrypts a bid key bound to this machine, for drivers that offer it; "" otherwise.</summary>
        public virtual string GetEncryptTBKeyByAES(string OrgData, string pwd = "")
        {
            return "";
        }

        /// <summary>A driver's extra function called with a JSON request; "" where a driver has none.</summary>
        public virtual string EpCAFunction(string strJson)
        {
            return "";
        }

        /// <summary>
        /// A random key from the key device, an SM3 digest and SM4 file encryption on the key, for
        /// drivers whose key offers them; the others answer "" and 0, as CommonCA's renamed copy
        /// (App.DeviceCertificates.CaSignerBase) does.
        /// </summary>
        public virtual string GenRandom_Key(int len = 0)
        {
            return "";
        }

        public virtual string SM3Data(string plaintext)
        {
            return "";
        }

        public virtual int SM4EncryptFile(string plaintext, string outKeyIDandCtnBase64, string fname)
        {
            return 0;
        }

        /// <summary>
        /// The key's own file store (AlvoRioCA.IsUKIn, IsFileExists, DeleteFile, WriteFile): "1" for
        /// yes or done, "0" otherwise. A driver whose key has one overrides these; the others have
        /// none to find or write.
        /// </summary>
        public virtual string IsUKIn()
        {
            return "0";
        }

        public virtual string IsFileExists(string fileName)
        {
            return "0";
        }

        public virtual string DeleteFile(string fileName)
        {
            return "0";
        }

        public virtual string WriteFile(string fileName, string content)
        {
            return "0";
        }
    }
}
