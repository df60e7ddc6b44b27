using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alvorio.CommonUI.Forms;
using Alvorio.QB.QingBiaoModel;
using DSkin.Controls;
using DSkin.Forms;
using Security.Tests.AlvorioXSDHelper;
using TalmeLia.QingBiao.Control.App;
using Xunit;

namespace Security.Tests.TalmeLiaQingBiaoControl
{
    /// <summary>The 清标 run's process window, as the file choice window opens it once the files are chosen.</summary>
    [Collection("Alvorio engine")]
    public class QingBiaoProcessTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "qbrun-" + Guid.NewGuid().ToString("N"));

        public QingBiaoProcessTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>
        /// Shows the process window with the two bills for the region plug-in's area (450100), with
        /// the file choice window's "0"; its summary window's 查看详情 is clicked and every window that
        /// comes up is recorded by its type (and its message) and closed.
        /// </summary>
        public static string Run(string tbFile, string zbFile)
        {
            // The state InitQingBiao sets up for the area, as the engine tests set it.
            Security.Tests.AlvorioQB.QingBiaoPrepareTests.SetUpArea();

            List<string> shown = new List<string>();
            bool clicked = false, seen = false;
            DateTime until = DateTime.Now.AddSeconds(90);
            using (DSkinForm baseForm = new DSkinForm())
            using (DSkinForm chooser = new DSkinForm())
            using (QingBiaoProcess process = new QingBiaoProcess(tbFile, zbFile, "450100", chooser, baseForm, "0", ""))
            using (var timer = new Timer { Interval = 200 })
            {
                // Mono does not fire a timer again while its tick runs: the click that opens the
                // result window is posted, so that the next ticks can close it.
                timer.Tick += (s, e) =>
                {
                    List<Form> open = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                    foreach (Form form in open)
                    {
                        if (form is MessageForm box)
                        {
                            shown.Add("MessageForm " + box.Message);
                            box.Close();
                        }
                        else if (form is QingBiaoResult)
                        {
                            shown.Add("QingBiaoResult");
                            seen = true;
                            form.Close();
                        }
                        else if (form is QingBiaoChecked && !clicked)
                        {
                            clicked = true;
                            shown.Add("QingBiaoChecked " + ((DSkinLabel)typeof(QingBiaoChecked).GetField("QBCheckedMsg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Text);
                            form.BeginInvoke((Action)(() => typeof(QingBiaoChecked).GetMethod("SearchDetailBtnPBox_MouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                                .Invoke(form, new object[] { form, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) })));
                        }
                        else if (form is QingBiaoChecked && seen)
                        {
                            form.Close();
                        }
                    }
                    // The process window hides itself once the summary is up (or stays, offline: the
                    // test then ends without the windows).
                    if ((seen && !open.OfType<QingBiaoChecked>().Any() && !process.Visible) || DateTime.Now > until)
                        process.Close();
                };
                timer.Start();
                process.ShowDialog(chooser);
            }
            return string.Join("\n", shown);
        }

        [Fact]
        public void A_run_on_two_bills_shows_the_summary_and_from_it_the_result_window()
        {
            string zb = Path.Combine(dir, "招标清单.zbqd");
            string tb = Path.Combine(dir, "投标清单.tbqd");
            Security.Tests.AlvorioQB.QingBiaoPrepareTests.Zip(zb, "qd.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><qdfile Xmmc=\"某办公楼\"><Item Code=\"010101001001\" Name=\"平整场地\" Quantity=\"100\" /></qdfile>");
            Security.Tests.AlvorioQB.QingBiaoPrepareTests.Zip(tb, "qd.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><qdfile Xmmc=\"某办公楼\" Tbdw=\"某某建设有限公司\"><Item Code=\"010101001001\" Name=\"平整场地\" Quantity=\"100\" Price=\"12.5\" /></qdfile>");
            // The process window runs only where the network probe answers (SystemHelper.NetWorkHosts).
            string config = Path.Combine(dir, "run.config");
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings>"
                + "<add key=\"SystemHelper.NetWorkHosts\" value=\"127.0.0.1\" /><add key=\"RestUrl\" value=\"http://127.0.0.1:9/\" />"
                + "</appSettings></configuration>");

            string[] shown = ((string)InProgramFolder.RunWithConfig(config, GetType(), nameof(Run), tb, zb)).Split('\n');

            Assert.Equal(new[] { "QingBiaoChecked 标段检查通过！", "QingBiaoResult" }, shown);
        }
    }
}
