using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace MessageObject.Bizlogic
{
    /// <summary>
    /// Helpers of the environment checks: the web-document (WebOffice) cache below the start
    /// folder, and the certificates in the current user's personal store, which Internet
    /// Explorer shows.
    /// </summary>
    public class CheckCommon
    {
        private const string WebOfficeTemp = "\\WebOffice\\Temp\\";

        /// <summary>
        /// The total size in bytes of the files below the folder, given relative to the start
        /// folder ("\WebOffice\Temp\"); 0 when the folder is not there.
        /// </summary>
        public static long GetDirectoryLength(string relativeFolder)
        {
            DirectoryInfo folder = new DirectoryInfo(StartFolder(relativeFolder));
            if (!folder.Exists)
            {
                return 0;
            }
            long size = 0;
            foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
            {
                size += file.Length;
            }
            return size;
        }

        /// <summary>
        /// Empties the web-document cache: the folder given as state, relative to the start
        /// folder, or "\WebOffice\Temp\" when state is null (as a thread-pool callback). The
        /// folder itself stays; a file in use is left.
        /// </summary>
        public static void CleariWebOAFile(object state)
        {
            string relativeFolder = state as string ?? WebOfficeTemp;
            DirectoryInfo folder = new DirectoryInfo(StartFolder(relativeFolder));
            if (!folder.Exists)
            {
                return;
            }
            foreach (FileInfo file in folder.GetFiles())
            {
                try { file.Delete(); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
            foreach (DirectoryInfo sub in folder.GetDirectories())
            {
                try { sub.Delete(true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
        }

        /// <summary>The number of certificates in the current user's personal store.</summary>
        public static int GetIECertCount()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                return store.Certificates.Count;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Whether the personal store is free of certificate residue (certificates that have
        /// expired). certKept: the key's certificate is one whose old certificates stay (the check
        /// passes then).
        /// </summary>
        public static bool HasCertRest(bool certKept)
        {
            if (certKept)
            {
                return true;
            }
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    if (cert.NotAfter < DateTime.Now)
                    {
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>Removes the expired certificates from the personal store (the residue check's repair).</summary>
        public static void ClearCert()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    if (cert.NotAfter < DateTime.Now)
                    {
                        store.Remove(cert);
                    }
                }
            }
            finally
            {
                store.Close();
            }
        }

        private static string StartFolder(string relativeFolder)
        {
            string relative = relativeFolder.Replace('\\', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
            return Path.Combine(Application.StartupPath, relative);
        }
    }
}
