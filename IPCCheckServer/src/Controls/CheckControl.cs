/*
 * Reports whether named COM components are registered, reads their versions, and searches the
 * current user's root certificate store. Instance is created on first access. If a type
 * "IPCCheckServer.Controls.<SignatureName>" exists in this assembly it is used, otherwise the base
 * class. The virtual methods read a ProgID from DetectionContext.Instance.Controls and resolve it
 * to a CLSID. An all-zero CLSID counts as not registered.
 */
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace IPCCheckServer.Controls
{
    public class CheckControl
    {
        static CheckControl m_Instance;
        public static CheckControl Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    Assembly ass = Assembly.GetExecutingAssembly();
                    var signatureName = MessageObject.DetectionContext.Instance.SignatureName;
                    string tname = "IPCCheckServer.Controls." + signatureName;
                    Type t = ass.GetType(tname);

                    if (t != null)
                    {
                        // If the named type does not derive from CheckControl, "as" yields null.
                        // Instance then returns null, and the next access tries again.
                        m_Instance = Activator.CreateInstance(t) as CheckControl;
                    }
                    else
                    {
                        m_Instance = new CheckControl();
                    }
                }
                return m_Instance;
            }

        }
        /// <summary>
        /// Passes the ProgID to CLSIDFromProgID. It is treated as registered when the CLSID written
        /// back differs from the zero GUID that clsid starts as.
        /// </summary>
        private bool Check(string ProgID)
        {
            Guid clsid = new Guid();
            MessageObject.Bizlogic.RegHelper.CLSIDFromProgID(ProgID, ref clsid);

            if (clsid.ToString() != "00000000-0000-0000-0000-000000000000")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same ProgID-to-CLSID resolution as Check. It then asks RegHelper for the
        /// version under that CLSID string, or returns "" when the ProgID does not resolve.
        /// </summary>
        private string GetVersion(string ProgID)
        {
            Guid clsid = new Guid();
            MessageObject.Bizlogic.RegHelper.CLSIDFromProgID(ProgID, ref clsid);

            if (clsid.ToString() != "00000000-0000-0000-0000-000000000000")
            {
                return MessageObject.Bizlogic.RegHelper.GetVersion(clsid.ToString());
            }
            return "";
        }
        public virtual bool CheckSignature()
        {
            return Check(MessageObject.DetectionContext.Instance.Controls["SignatureControl"]);

        }

        public virtual string GetSignatureVersion()
        {
            return GetVersion(MessageObject.DetectionContext.Instance.Controls["SignatureControl"]);

        }

        public virtual bool CheckDecryptObj()
        {
            return Check(MessageObject.DetectionContext.Instance.Controls["DecryptControl"]);

        }


        public virtual string GetDecryptObjVersion()
        {
            return GetVersion(MessageObject.DetectionContext.Instance.Controls["DecryptControl"]);

        }
        public virtual bool CheckKeyObj()
        {

            return Check(MessageObject.DetectionContext.Instance.Controls["IReadControl"]);

        }


        public virtual string GetKeyObjVersion()
        {
            return GetVersion(MessageObject.DetectionContext.Instance.Controls["IReadControl"]);
        }

        /// <summary>
        ///  判断是否是ca检测
        /// </summary>
        /// <returns></returns>
        public virtual bool IsShowRoot()
        {
            return true;
        }


        /// <summary>
        /// 根证书检测
        /// </summary>
        /// <param name="RootName"></param>
        /// <returns></returns>
        public virtual bool CheckRoot(string RootName)
        {
            X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // The match must start after position 0. For "CN=Foo, O=Bar", the name "Foo" is
                // found at index 3 and matches. An empty name returns 0 and never matches.
                if (enumerator.Current.Subject.IndexOf(RootName) > 0)
                {
                    store.Close();
                    return true;
                }

            }
            store.Close();
            return false;
        }
    }
}
