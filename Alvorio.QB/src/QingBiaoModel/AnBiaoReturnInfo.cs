namespace Alvorio.QB.QingBiaoModel
{
    /// <summary>
    /// The maker's outcome of finding a bid's technical documents for the 按标 check (missing from the first
    /// commit): whether it succeeded, the message to show, and the folder of the documents.
    /// </summary>
    public class AnBiaoReturnInfo
    {
        public bool isSuccess { get; set; }

        public string msg { get; set; }

        public string anBiaoFilePath { get; set; }
    }
}
