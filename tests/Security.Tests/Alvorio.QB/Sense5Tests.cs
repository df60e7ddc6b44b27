using System.Linq;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using Alvorio.QB.ZLGLEntity;
using Alvorio.QB.ZLGLSenDog5;
using Xunit;

namespace Security.Tests.AlvorioQB
{
    public class Sense5Tests
    {
        /// <summary>
        /// The licence set of a Jiangsu city, as the tool's home window picks it (by the first two
        /// digits of the city code) from the area settings the library ships.
        /// </summary>
        internal static ZLGL_Set_LicenseID UseJiangsuLicences()
        {
            GlobalQingBiao.gPro = new QingBiao_Pro { CityCode = "320100" };
            GlobalQingBiao.gSet = new QingBiao_Set { Instance = new Instance() };
            GlobalQingBiao.gSet.listLicenseID = DQCheckItemHelper.GetLicenseID();
            GlobalQingBiao.gSet.LicenseID = GlobalQingBiao.gSet.listLicenseID.Where(s => s.CityCode.StartsWith("32")).First();
            return GlobalQingBiao.gSet.LicenseID;
        }

        [Fact]
        public void Without_a_dongle_the_licence_check_refuses_with_its_own_message()
        {
            ZLGL_Set_LicenseID licence = UseJiangsuLicences();

            KeyValidateEntity read = Sense5.ReadValidate(uint.Parse(licence.AnBiaoServiceCode));

            Assert.False(read.IfReadSuccess);
            Assert.Equal("未检测到加密锁或加密锁中未设置该功能！", read.ErrMsg);
            Assert.False(Sense5.DugeValidate(uint.Parse(licence.AnBiaoJCServiceCode), null, false));
        }
    }
}
