/*
 * Plain data holder for a user's login ID, password, display name, GUID and avatar URL.
 */
namespace Alvorio.QB.QingBiaoModel
{
    public class QingBiao_User
    {
        public string LoginID { get; set; }

        public string Password { get; set; }

        public string UserName { get; set; }

        public string UserGuid { get; set; }

        public string HeadPicUrl { get; set; }
    }
}
