using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Alvorio.QB.QingBiaoModel;
using Alvorio.QB.ZLGLEntity;
using Alvorio.QB.ZLGLSenDog5;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Security.Tests.AlvorioQB;
using TalmeLia.QingBiao.Control.App;
using Xunit;

namespace Security.Tests.TalmeLiaQingBiaoControl
{
    /// <summary>The 清标 tile's window (the tool's home window opens it behind the 清标 licence check).</summary>
    [Collection("Alvorio engine")]
    public class QingBiaoChoseFileTests
    {
        [Fact]
        public void Behind_the_refused_licence_check_the_file_choice_window_is_built_and_its_load_stops_at_the_dongle_user_PIN()
        {
            ZLGL_Set_LicenseID licence = Sense5Tests.UseJiangsuLicences();
            GlobalQingBiao.gInfo = new QingBiao_Info
            {
                listQingBiaoInfo = new List<QingBiaoInfo> { new QingBiaoInfo { AreaCode = "320100", IsAnBiao = "1", IsBPHBJ = "0" } },
            };

            Assert.False(Sense5.DugeValidate(uint.Parse(licence.QingBiaoServiceCode), null, false));
            using (QingBiaoChoseFile form = new QingBiaoChoseFile())
            {
                // Load opens the dongle first (Sense5.GetSense5Key), with the user PIN the parts
                // hold only as a placeholder; Windows Forms hands the exception to
                // Application.ThreadException when a handler is attached, else throws it.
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
                Assert.Contains("QingBiaoChoseFile_Load", ex.StackTrace);
                Assert.Null(GlobalQingBiao.gInfo.CurQBInfo);
            }
        }
    }
}
