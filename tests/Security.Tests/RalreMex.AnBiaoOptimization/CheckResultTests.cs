using Alvorio.QB.QingBiaoModel;
using RalreMex.AnBiaoOptimization.CheckControl;
using Security.Tests.AlvorioXSDHelper;
using Xunit;

namespace Security.Tests.RalreMexAnBiaoOptimization
{
    /// <summary>021's check window asks the 暗标 engine (QingBiao.dll in the program folder) for its checks.</summary>
    [Collection("Alvorio engine")]
    public class CheckResultTests
    {
        public static string CountChecks()
        {
            GlobalQingBiao.gPro = new QingBiao_Pro { DWName = "某某建设有限公司" };
            using (checkResult view = new checkResult())
            {
                return view.GetCheckListCount() ?? "no answer";
            }
        }

        [Fact]
        public void Without_the_engine_installed_the_check_count_has_no_answer()
        {
            // QingBiao.dll is not in the program folder: the engine call fails and the count stays empty.
            Assert.Equal("no answer", InProgramFolder.Run(typeof(CheckResultTests), nameof(CountChecks)));
        }
    }
}
