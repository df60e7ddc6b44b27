namespace Alvorio.QB.QingBiaoModel
{
    /// <summary>
    /// The maker's outcome of a 清标 step (missing from the first commit): whether it succeeded and the
    /// message to show.
    /// </summary>
    public class ReturnInfo
    {
        public bool isSuccess { get; set; }

        public string msg { get; set; }
    }
}
