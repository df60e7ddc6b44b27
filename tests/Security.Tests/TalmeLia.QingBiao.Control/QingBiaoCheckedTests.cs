using System.Collections.Generic;
using System.Reflection;
using Alvorio.QB.QingBiaoModel;
using DSkin.Controls;
using DSkin.Forms;
using TalmeLia.QingBiao.Control.App;
using Xunit;

namespace Security.Tests.TalmeLiaQingBiaoControl
{
    /// <summary>The check summary window after a 清标 run: the bid's lock serial numbers and machine MACs.</summary>
    [Collection("Alvorio engine")]
    public class QingBiaoCheckedTests
    {
        private static string Label(QingBiaoChecked form, string name)
        {
            return ((DSkinLabel)typeof(QingBiaoChecked).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Text;
        }

        [Fact]
        public void The_summary_shows_each_lock_serial_and_machine_of_the_bid_once()
        {
            GlobalQingBiao.gDate = new QingBiao_Date
            {
                gTbtz_Qdxx = new QingBiao_Data_TbTz_Qdxx
                {
                    listTbTz_QingDanMessage = new List<QingBiao_Data_TbTz_QingDanMessage>
                    {
                        new QingBiao_Data_TbTz_QingDanMessage { Xh = 1, Dwgc = "土建", Qdjmssh = "JMS-0001", MachineMac = "00-11-22-33-44-55" },
                        new QingBiao_Data_TbTz_QingDanMessage { Xh = 2, Dwgc = "安装", Qdjmssh = "JMS-0001", MachineMac = "66-77-88-99-AA-BB" },
                    },
                },
            };
            using (DSkinForm baseForm = new DSkinForm())
            using (QingBiaoChecked form = new QingBiaoChecked(1, 0, baseForm, false, ""))
            {
                form.Show();

                Assert.Equal("JMS-0001", Label(form, "QBJMSNOLblText1"));
                Assert.Equal("", Label(form, "QBJMSNOLblText2"));
                Assert.Equal("00-11-22-33-44-55", Label(form, "QBMACLblText1"));
                Assert.Equal("66-77-88-99-AA-BB", Label(form, "QBMACLblText2"));
            }
        }
    }
}
