/*
 * Base type whose three virtual methods each return an empty string; area subclasses override
 * them.
 */
namespace Alvorio.XSDHelper.Common
{
    public class AreaXSDInfo
    {
        public virtual string ReadQD(string JsonObject) { return ""; }
        public virtual string GetQDVersion(string JsonObject) { return ""; }
        public virtual string GetXSDCode(string JsonObject) { return ""; }

    }
}
