namespace AlvorioCtlDSkin.Entities
{
    /// <summary>A recently viewed file listed on the home desk.</summary>
    public class HistroyViewFileInfo
    {
        public string FilePath { get; set; }

        public string FileName { get; set; }

        /// <summary>Shown as text, e.g. "2026-01-02 08:30:00".</summary>
        public string FileLastOpenTime { get; set; }

        /// <summary>Shown as text, e.g. "2KB".</summary>
        public string FileSize { get; set; }
    }
}
