namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// 会员开通城市实体
    /// </summary>
    public class HuiYuanCity
    {
        /// <summary>
        /// 城市编码
        /// </summary>
        public string CityCode;
        /// <summary>
        /// 城市名称
        /// </summary>
        public string CityName;
        /// <summary>
        /// 城市全称
        /// </summary>
        public string FullName;
    }
}
