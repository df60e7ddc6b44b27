/*
 * Carries an application's install settings as four unchecked string properties; Update.SaveFile
 * writes only SiteUrl and Appname, so FileTxt and Isopenurl are not saved by that path.
 */
namespace ZaldaLio.Common.Update
{
   public class Install
    {
        /// <summary>
       /// 应用程序名称
       /// </summary>
       public string Appname
       {
           get { return _appname; }
           set { _appname = value; }
       }

       private string _appname;

       //文件路径
       public string FileTxt
       {
           get { return _fileTxt; }
           set { _fileTxt = value; }
       }
       private string _fileTxt;

       /// <summary>
       /// 网站路径
       /// </summary>
       public string SiteUrl
       {
           get { return _siteUrl; }
           set { _siteUrl = value; }
       }

       private string _siteUrl;

       public string Isopenurl
       {
           get { return _isopenurl; }
           set { _isopenurl = value; }
       }
       /// <summary>
       /// Kept as a string rather than a bool.
       /// </summary>
       private string _isopenurl;
    }
}
