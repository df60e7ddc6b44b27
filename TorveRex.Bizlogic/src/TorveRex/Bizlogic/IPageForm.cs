namespace TorveRex.Bizlogic
{
    /// <summary>
    /// The page (module form) a context shows (written for the build: TBContext.CurrentBaseForm,
    /// which 027's ZDYZiLiaoInfo sets to itself and GetHuiYuanInfo refreshes after fetching the
    /// credit data; the main program's TorveRex.BaseForm implements it).
    /// </summary>
    public interface IPageForm
    {
        void RefreshPage();
    }
}
