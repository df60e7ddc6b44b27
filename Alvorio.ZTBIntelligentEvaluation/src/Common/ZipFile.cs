using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Alvorio.ZTBIntelligentEvaluation.Common
{
    /// <summary>
    /// The maker's zip helper of this library (missing from the first commit), with the members that 004, 007
    /// and 008 call: a static UnZipFile like ElnoLia.ZipFile's instance one, a password-protected extraction
    /// (XceedUnZipFile) and UnZip into a folder named after each archive. Built on SharpZipLib.
    /// </summary>
    public class ZipFile
    {
        /// <summary>Where UnZip puts what it extracts.</summary>
        public enum UnzipType
        {
            /// <summary>Into a new folder beside the archive, named after it without its extension.</summary>
            ToNewDirctory,
        }

        /// <summary>Extracts every entry of zipFile into unzipPath (created if missing).</summary>
        public static void UnZipFile(string zipFile, string unzipPath, string password)
        {
            Extract(zipFile, unzipPath, password, true);
        }

        /// <summary>
        /// Extracts a password-protected archive into targetFolder; overwrite "true" replaces files that
        /// are there already, anything else keeps them.
        /// </summary>
        public static void XceedUnZipFile(string zipFile, string targetFolder, string password, string overwrite)
        {
            Extract(zipFile, targetFolder, password, string.Equals(overwrite, "true", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Extracts each archive as the type says.</summary>
        public void UnZip(UnzipType type, string[] zipFiles)
        {
            foreach (string zip in zipFiles)
            {
                string target = Path.Combine(Path.GetDirectoryName(zip), Path.GetFileNameWithoutExtension(zip).TrimEnd());
                Extract(zip, target, "", true);
            }
        }

        private static void Extract(string zipFile, string unzipPath, string password, bool overwrite)
        {
            string root = Path.GetFullPath(unzipPath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root);
            using (FileStream fs = File.OpenRead(zipFile))
            using (ZipInputStream zip = new ZipInputStream(fs))
            {
                if (!string.IsNullOrEmpty(password))
                    zip.Password = password;
                ZipEntry entry;
                byte[] buffer = new byte[81920];
                while ((entry = zip.GetNextEntry()) != null)
                {
                    string name = entry.Name.Replace('\\', '/');
                    string path = Path.GetFullPath(Path.Combine(root, name));
                    // An entry naming a place outside the target folder is skipped.
                    if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (File.Exists(path) && !overwrite)
                        continue;
                    using (FileStream output = File.Create(path))
                    {
                        int n;
                        while ((n = zip.Read(buffer, 0, buffer.Length)) > 0)
                            output.Write(buffer, 0, n);
                    }
                }
            }
        }
    }
}
