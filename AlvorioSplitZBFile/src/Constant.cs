namespace AlvorioSplitZBFile
{
    /// <summary>The maker's constants of the splitter (missing from the parts), as 007's KzjOperate reads them.</summary>
    public class Constant
    {
        /// <summary>
        /// The area codes whose control-price files the callers tell apart; the value is the code itself,
        /// as KzjOperate.SeparateBDFile's default ("DQGuangXi") and 004's region names give it.
        /// </summary>
        public class AreaCode
        {
            public const string DQFujian = "DQFujian";
            public const string DQGuangXi = "DQGuangXi";
        }
    }
}
