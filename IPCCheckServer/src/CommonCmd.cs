namespace IPCCheckServer
{
    /// <summary>
    /// The repair tools that OfficePatchsCheck and WordSaveAsPdfCheck start through
    /// SysUtils.InstallProcess (from tools\ or the program folder, with the argument
    /// "install.bat"), missing from the parts; named after their members.
    /// </summary>
    public static class CommonCmd
    {
        public const string cmdPdfTools = "PdfTools.exe";
        public const string cmdSignCodes = "SignCodes.exe";
    }
}
