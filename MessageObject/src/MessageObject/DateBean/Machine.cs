namespace MessageObject.DateBean
{
    /// <summary>
    /// The computer a usage report comes from (CommitDataEnity.Machine), filled from DeviceInfo.
    /// Built by CommunicationUnits (028) together with CommitDataEnity.
    /// </summary>
    public class Machine
    {
        public string EpGuid { get; set; }

        public string IP { get; set; }

        public string CpuID { get; set; }

        public string DiskID { get; set; }

        public string MAC { get; set; }

        public string OS { get; set; }

        public string CpuBit { get; set; }
    }
}
