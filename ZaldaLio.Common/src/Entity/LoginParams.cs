namespace ZaldaLio.Common.Entity
{
    /// <summary>
    /// 打开模块前检查用户时传递的参数。
    /// </summary>
    public class LoginParams
    {
        public string ApplicationGuid { get; set; }
        public string BiaoDuanBM { get; set; }
        public string BiaoDuanName { get; set; }
        public string EffectiveType { get; set; }
        public bool IsOpenForm { get; set; }
    }
}
