/*
 * Writes files embedded in the executing assembly to a folder under the application's startup
 * directory, skipping any that already exist. InstallResources lists five file names and passes
 * them to ExtractMissing. ExtractMissing builds both the target path and the manifest resource
 * name from each file name. Instance() hands out one shared object.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;

namespace ResourceInstaller
{
    class ResourceExtractor
    {
        private static ResourceExtractor instance;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ResourceExtractor Instance()
        {
            // Created on the first call and reused afterwards; the null check is not locked.
            if (instance == null) { instance = new ResourceExtractor(); }
            return instance;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InstallResources()
        {
            List<string> fileNames = new List<string>();
            fileNames.Add(ResourceStrings.StringLookup.GetString(31696));
            fileNames.Add(ResourceStrings.StringLookup.GetString(31732));
            fileNames.Add(ResourceStrings.StringLookup.GetString(31752));
            fileNames.Add(ResourceStrings.StringLookup.GetString(31780));
            fileNames.Add(ResourceStrings.StringLookup.GetString(31824));
            ExtractMissing(fileNames);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ExtractMissing(List<string> fileNames)
        {
            foreach (string fileName in fileNames)
            {
                string targetPath = System.Windows.Forms.Application.StartupPath + ResourceStrings.StringLookup.GetString(4874) + fileName;
                // Existing files are left untouched, so a changed embedded resource does not
                // replace an older copy already on disk.
                if (!File.Exists(targetPath))
                {
                    // GetManifestResourceStream returns null when no resource has that name, and
                    // the next line then throws NullReferenceException.
                    System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceStrings.StringLookup.GetString(31860) + fileName);
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.Close();
                    // File.WriteAllBytes does not create folders, so the data folder must already
                    // exist.
                    File.WriteAllBytes(targetPath, buffer);
                }
            }
        }
    }
}
