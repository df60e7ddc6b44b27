using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Alvorio.QB.QingBiaoModel;
using Alvorio.QB.ZLGLEntity;
using Alvorio.QB.ZLGLSenDog5;
using RalreMex.AnBiaoOptimization;
using Security.Tests.AlvorioQB;
using Xunit;

namespace Security.Tests.RalreMexAnBiaoOptimization
{
    /// <summary>The 安标优化 tile's window (the tool's home window opens it behind the four 安标 licence checks).</summary>
    [Collection("Alvorio engine")]
    public class ChooseFileTests
    {
        [Fact]
        public void Behind_the_refused_licence_checks_the_choice_window_is_built_and_its_load_stops_at_the_dongle_user_PIN()
        {
            ZLGL_Set_LicenseID licence = Sense5Tests.UseJiangsuLicences();
            GlobalQingBiao.gSet.Instance.AreasInfo = new List<Area> { new Area { AreaCode = "3201", AreaSmallName = "南京市" } };

            foreach (string code in new[] { licence.AnBiaoServiceCode, licence.AnBiaoSLServiceCode, licence.AnBiaoJCServiceCode, licence.AnBiaoJLServiceCode })
                Assert.False(Sense5.DugeValidate(uint.Parse(code), null, false));
            using (frmChooseFile form = new frmChooseFile { EnableAnimation = false })
            {
                // Load opens the dongle (Sense5.GetSense5Key) before it lists the areas, with the
                // user PIN the parts hold only as a placeholder.
                Exception caught = null;
                ThreadExceptionEventHandler handler = (s, e) => caught = e.Exception;
                Application.ThreadException += handler;
                try
                {
                    form.Show();
                }
                catch (Exception thrown)
                {
                    caught = thrown;
                }
                finally
                {
                    Application.ThreadException -= handler;
                }
                FormatException ex = Assert.IsType<FormatException>(caught);
                Assert.Contains("Sense5.InitPin", ex.StackTrace);
                Assert.Contains("frmChooseFile_Load", ex.StackTrace);
                Assert.Null(GlobalQingBiao.gPro.AreaName);
            }
        }
    }
}
