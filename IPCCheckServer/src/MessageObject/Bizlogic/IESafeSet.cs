using Microsoft.Win32;

namespace MessageObject.Bizlogic
{
    /// <summary>
    /// The maker's IE security-setting helper that WebSafeSet calls (as
    /// IPCCheckServer.MessageObject.Bizlogic.IESafeSet), missing from the parts: it approves
    /// ActiveX controls, by CLSID, for the current user's Internet Explorer.
    /// </summary>
    public static class IESafeSet
    {
        private const string PreApprovedPath = @"Software\Microsoft\Windows\CurrentVersion\Ext\PreApproved";

        /// <summary>Opens (creating it when missing) the current user's list of approved controls, writable.</summary>
        public static RegistryKey InitActiveX()
        {
            return Registry.CurrentUser.CreateSubKey(PreApprovedPath);
        }

        /// <summary>Approves the control with this CLSID: its key under the list.</summary>
        public static void SetActiveX(RegistryKey rootKey, string clsid)
        {
            rootKey.CreateSubKey(clsid).Close();
        }
    }
}
