/*
 * Supplies shared behaviour for certificate providers that answer a file request by filling its
 * certificate object from the subclass's own certificate methods. ProcessTBFileRequest initializes
 * the CA and the certificate and copies the device number, serial, signing and encryption
 * certificates into the context. It then signs and decrypts each listed item in place. The other
 * overrides return empty values or throw.
 */
using NorvoBex;
namespace TbFileCa
{
    using NorvoBex.TBFile;
    using System.Runtime.CompilerServices;
    internal abstract partial class CaProviderBase : CABase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override RtnMsg ProcessTBFileRequest(TBFileCAContext context)
        {
            // The certificate object is created on demand for the assignments below. The signature
            // and decryption lists are read without a null check and must exist.
            if (context.body.qrinfo.certobject == null)
            {
                context.body.qrinfo.certobject = new CertObject();
            }
            // Both init calls run before any getter or SignData call below.
            CAInit(-1);
            CertInit(0, "", "");
            context.body.qrinfo.certobject.devicenum = GetDeviceNum();
            // dognum receives the certificate serial number.
            context.body.qrinfo.certobject.dognum = GetCertSN();
            context.body.qrinfo.certobject.signcert = GetCertConext();
            context.body.qrinfo.certobject.decryptcert = GetCertEncrypt();
            for (int i = 0; i < context.body.qrinfo.signatureobjects.Count; i++)
            {
                SignBean signBean = context.body.qrinfo.signatureobjects[i];
                // Each item's org is signed with second argument 0, and the result is written back
                // into the same bean.
                signBean.signed = SignData(signBean.org, 0);
            }
            for (int j = 0; j < context.body.qrinfo.decryptobjects.Count; j++)
            {
                DecryBean decryBean = context.body.qrinfo.decryptobjects[j];
                // Decrypted text is stored in org. A failure propagates out, since this method has
                // no try block.
                decryBean.org = GetDecryptSK(decryBean.encryed);
            }
            return RtnMsg.Good;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string RenewalKey(int type, string path)
        {
            // Key renewal is unsupported, and every call throws with code 0.
            throw new NorvoBex.AlvorioCAException(0, "", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedTestDecrypt()
        {
            // Subclasses get test decryption unless they override this.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSKExt(string ext, string path)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSKExt(string path)
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected CaProviderBase()
        {
            yksLO5hC1i = StringResources.StringTable.dxdjKx0orZx(85656);
            k3LLAcf2Kb = ComFunction.aKDySZUJS5;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static CaProviderBase()
        {
            // Static values set once for the type, so every subclass sees the same numbers.
            KeyLengthBits = 12u;
            BlockSize = 8u;
            HashLength = 32u;
            FlagMask = 4026531840u;
            SignatureLength = 18u;
            KeyUsageFlags = 32772u;
            ProviderPort = 26115u;
        }
    }
}
