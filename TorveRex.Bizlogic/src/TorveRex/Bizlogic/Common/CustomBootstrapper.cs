/*
 * Extends Nancy's default bootstrapper so that the PDF, both temp and Area folders from TBContext
 * are served as static content, and exposes TBContext's ROOT_PATH.
 */
using Nancy;
using Nancy.Conventions;
using Nancy.Session;
using Nancy.TinyIoc;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// Nancy启动类
    /// </summary>
    public class CustomBootstrapper : DefaultNancyBootstrapper
    {
        /// <summary>
        /// 配置静态文件访问
        /// </summary>
        /// <param name="nancyConventions"></param>
        protected override void ConfigureConventions(Nancy.Conventions.NancyConventions nancyConventions)
        {
            // The base call keeps Nancy's default static-content conventions before the extra
            // folders are added.
            base.ConfigureConventions(nancyConventions);

            // AddDirectory with one argument uses the folder name as both the request path and the
            // content folder.
            nancyConventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory(TBContext.Instance.PDF_SPACE));
            nancyConventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory(TBContext.Instance.TEMP_SPACE));
            nancyConventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory(TBContext.Instance.TEMP_SPACE_2));
            nancyConventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory(TBContext.Instance.Area));
        }

        public string GetRootPath()
        {
            return TBContext.Instance.ROOT_PATH;
        }
    }
}
