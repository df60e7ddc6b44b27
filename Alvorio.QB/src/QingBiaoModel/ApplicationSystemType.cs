namespace Alvorio.QB.QingBiaoModel
{
    /// <summary>
    /// The maker's description of the running 清标 tool (missing from the first commit), with the member
    /// NewQingBiaoDataHelper reads: AreaFileType is the tool's own area (the first area of the area list
    /// the tool loaded, gSet.Instance.AreasInfo), whose check statements stand in for an area that has
    /// none of its own; "" before the list is loaded.
    /// </summary>
    public class ApplicationSystemType
    {
        private static readonly ApplicationSystemType instance = new ApplicationSystemType();

        public static ApplicationSystemType GetInstance()
        {
            return instance;
        }

        public string AreaFileType
        {
            get
            {
                var areas = GlobalQingBiao.gSet == null || GlobalQingBiao.gSet.Instance == null ? null : GlobalQingBiao.gSet.Instance.AreasInfo;
                return areas == null || areas.Count == 0 ? "" : areas[0].AreaCode;
            }
        }
    }

    /// <summary>Where a check item's results come from (QingBiao_Set_DQCheckInfoMx.ItemFrom): t_QD, the new engine's bill tables.</summary>
    public enum EnumApplication
    {
        t_QD,
    }
}
