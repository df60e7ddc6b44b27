// The button titles of the maker's message boxes (EpShield.UIService.MessageUtil.Buttons),
// missing from the parts: each member's name is its title.
namespace EpShield.UIService
{
    public static class MessageUtil
    {
        public static class Buttons
        {
            public static string 确定 => "确定";

            public static string 取消 => "取消";
        }
    }
}
