namespace ZaldaLio.Common.Interfaces
{
    /// <summary>
    /// 由主窗体按菜单打开的模块窗体实现：打开时调用 RunModule，DisplayInfo 不为空时作为页签标题。
    /// </summary>
    public interface IModule
    {
        string DisplayInfo { get; }

        void RunModule(object[] args);
    }
}
