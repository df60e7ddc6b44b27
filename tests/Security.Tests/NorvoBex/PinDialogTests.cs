using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using NorvoBex;
using SoftwareUsbKey;
using Security.Tests.ZaldaLioCommon;
using Xunit;

namespace Security.Tests.NorvoBex
{
    /// <summary>
    /// A readable driver (GZNCA) asks for the key's PIN in its password dialog when it signs;
    /// the PIN typed there is handed to the key, and a wrong or an empty (cancelled) PIN signs nothing.
    /// </summary>
    public class PinDialogTests
    {
        [Fact]
        public void ThePinTypedInTheDialogSignsAndAWrongOrCancelledOneSignsNothing()
        {
            X509Certificate2 cert = SoftwareKeyDriverTests.MakeKeyCertificate("测试投标单位");
            SoftwareKey.PlugIn(cert, "123456");
            try
            {
                // On a UI thread of its own, as the program's window is: a message an earlier test
                // left in the test thread's queue would close the dialog before it is answered.
                string signature = null, wrong = null, cancelled = null;
                TestSupport.RunOnSta(() =>
                {
                    signature = SignAnswering("123456", DialogResult.OK);
                    wrong = SignAnswering("000000", DialogResult.OK);
                    cancelled = SignAnswering("123456", DialogResult.Cancel);
                });
                Assert.True(signature != "", "no signature: " + lastError);
                using (RSA rsa = cert.GetRSAPublicKey())
                    Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes("投标文件摘要"), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
                Assert.Equal("", wrong);
                Assert.Equal("", cancelled);
            }
            finally
            {
                SoftwareKey.Unplug();
            }
        }

        private static string lastError = "";

        // A fresh driver (no PIN kept) signs; the dialog it opens is answered as a user would.
        private static string SignAnswering(string pin, DialogResult answer)
        {
            Assert.Equal(1, AlvoRioCA.CAInit(AlvorioCAType.ConvertType("GZNCA")));
            Assert.Equal(1, AlvoRioCA.EpCertInit(1, "", ""));
            AlvoRioCA.cABase.LogInfo += (level, info) => lastError = info;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // Answered on every tick until it is gone: a dialog not yet shown may let an answer pass.
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is frmPassWord && f.Visible);
                    if (dialog == null)
                        return;
                    dialog.Controls.OfType<TextBox>().First().Text = pin;
                    dialog.Controls.OfType<Button>().First(b => b.DialogResult == answer).PerformClick();
                };
                timer.Start();
                return AlvoRioCA.EpSignData("投标文件摘要", 0);
            }
        }
    }
}
