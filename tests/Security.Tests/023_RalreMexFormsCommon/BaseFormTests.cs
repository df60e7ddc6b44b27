using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Alvorio.CommonUI.Forms;
using Alvorio.QB.QingBiaoModel;
using RalreMex.Forms.Common;
using Xunit;

namespace Security.Tests.RalreMexFormsCommon
{
    /// <summary>The bid-checking tool's home window.</summary>
    [Collection("Alvorio engine")]
    public class BaseFormTests
    {
        [Fact]
        public void The_home_window_is_laid_out_and_set_up_but_without_the_init_service_its_project_list_is_unset_and_the_constructor_throws()
        {
            // Fails the test instead of hanging it if a message box comes up.
            string shown = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    MessageForm box = Application.OpenForms.OfType<MessageForm>().FirstOrDefault();
                    if (box == null) return;
                    shown = box.Message;
                    box.Close();
                };
                timer.Start();

                // InitializeComponent (images, fonts) runs, InitQingBiao succeeds without network
                // and loads the licences; GetResourceXml knows "QingBiaoAreas.xml" as no area code,
                // so no area is read; the project list, which only the init service fills, stays
                // null and the lookup in it throws before any licence is picked.
                ArgumentNullException ex = Assert.Throws<ArgumentNullException>(() => new BaseForm());
                Assert.Contains("BaseForm..ctor", ex.StackTrace);
            }
            Assert.Null(shown);
            Assert.NotEmpty(GlobalQingBiao.gSet.listLicenseID);
            Assert.Empty(GlobalQingBiao.gSet.Instance.AreasInfo);
            Assert.Null(GlobalQingBiao.gInfo.listQingBiaoInfo);
            Assert.Null(GlobalQingBiao.gSet.LicenseID);
        }
    }
}
