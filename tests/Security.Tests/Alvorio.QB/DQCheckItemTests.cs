using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using Xunit;

namespace Security.Tests.AlvorioQB
{
    [Collection("Alvorio engine")]
    public class DQCheckItemTests
    {
        [Fact]
        public void The_area_settings_and_check_statements_are_read_from_the_library()
        {
            QingBiao_Set_DQCheckInfo area = Assert.Single(DQCheckItemHelper.GetDQCheckInfo());
            Assert.Equal("450100", area.XiaQu);
            Assert.Equal(new[] { "1", "2" }, area.QingBiao_Set_DQCheckInfoMxLst.ConvertAll(i => i.Xh).ToArray());
            Assert.Equal("257", Assert.Single(DQCheckItemHelper.GetXsdCode()).xsdCode);
            Assert.Equal(1, Assert.Single(DQCheckItemHelper.GetDQDecompressInfo()).Jmfs);

            QingBiao_Sql_NewCheck checks = DQCheckSearchItemHelper.GetNewDQCheckSql();
            Assert.Equal("E001", Assert.Single(checks.listNewCheckSqlBsjc).ErrorCode);
            Assert.Equal("ZHDJ", Assert.Single(checks.listNewCheckSqlKzj).Key);
        }
    }
}
