namespace ZaldaLio.Common
{
    // The completion delegates of the ZTBTools_ErrorInfo SOAP client (wsdl.exe writes them beside
    // the client; they were not in the first commit).
    public delegate void InsertErrorBasicInfoCompletedEventHandler(object sender, InsertErrorBasicInfoCompletedEventArgs e);

    public delegate void SaveLogFileCompletedEventHandler(object sender, SaveLogFileCompletedEventArgs e);

    public delegate void UploadStepPrjFileBytesCompletedEventHandler(object sender, UploadStepPrjFileBytesCompletedEventArgs e);

    public delegate void InsertPrjFile2StorageCompletedEventHandler(object sender, InsertPrjFile2StorageCompletedEventArgs e);
}

namespace ZaldaLio.Common
{
    /// <summary>Result of InsertPrjFile2StorageAsync (the service returns bool).</summary>
    public class InsertPrjFile2StorageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal InsertPrjFile2StorageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public bool Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
