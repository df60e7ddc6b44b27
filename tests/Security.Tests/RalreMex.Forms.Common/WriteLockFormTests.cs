using System;
using System.Threading;
using System.Windows.Forms;
using RalreMex.Forms.Common;
using Xunit;

namespace Security.Tests.RalreMexFormsCommon
{
    public class WriteLockFormTests
    {
        [Fact]
        public void The_lock_window_is_built_and_its_load_stops_at_the_dongle_user_PIN_which_the_parts_hold_only_as_a_placeholder()
        {
            Security.Tests.AlvorioQB.Sense5Tests.UseJiangsuLicences();
            using (WriteLockForm form = new WriteLockForm())
            {
                // Windows Forms hands an exception of Load to Application.ThreadException when a
                // handler is attached (another test may have attached one), else throws it.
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
                Assert.Contains("WriteLockForm_Load", ex.StackTrace);
            }
        }
    }
}
