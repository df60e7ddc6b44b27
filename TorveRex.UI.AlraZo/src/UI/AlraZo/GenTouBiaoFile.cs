/*
 * Drives the last stage of producing tender files. A node can be converted to PDF alone or in a
 * batch. After a signing form closes, the signed PDF is stored in the project. The main generation
 * path runs a fixed chain of checks, builds XML through BiaoShuManage and, when a certificate is
 * present, encrypts it through CAContext.CreateTBFile. The results are copied to a per-project
 * backup folder and to a save folder, and the source and copy hashes are compared. Every method
 * works through the shared base.TBContext, which holds the project database, the CA context and
 * the progress-bar events; each long step opens a bar with FireInitProcessBar and closes it with
 * FireProcessEnd. Several paths also add delays, random waits or a process exit whenever
 * BasicDB.ExistsWeakenedFunctionType reports a given code.
 */
using DelSole.DotZLibCompressor;
using Alvorio.CtlSkin;
using Alvorio.Data;
using NorvoBex;
using NorvoBex.TBFile;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.Helper;
using TorveRex.Bizlogic.@global;
using TorveRex.UI.AlraZo.Helper;
using LorroLin;
using ZaldaLio.Common;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ElnoLia;

namespace TorveRex.UI.AlraZo
{
    /// <summary>
    /// 生成投标文件
    /// </summary>
    [global::TorveRex.Bizlogic.TBUIAttribute("-100", true)]
    public class GenTouBiaoFile : UI.GenBiaoShu.GenTouBiaoFile
    {
        /// <summary>
        /// Seal count read from the signed PDF the last time cvrtFrm_AfterSign ran with IsDelay set
        /// to "1". It starts at 0 and is shared by all files signed through this instance, so each
        /// call measures only the seals added since the previous one.
        /// </summary>
        private int beforeCount;

        /// <summary>
        /// Counts how often WeakenConvertFunctionNew took its exit branch; once it reaches 2, that
        /// method always returns false.
        /// </summary>
        public int ExitTimes;

        /// <summary>
        /// Converts a single node to PDF. It looks up the form type registered for DisplayType,
        /// creates that form and configures it in generation mode, then calls OnPrepareOpen and
        /// ShowLoad before ConvertToPDF. A null form type returns before any progress bar or
        /// message appears. Every exception is caught and turned into a tip dialog. The finally
        /// block closes the progress bar on every outcome, and the grid is refreshed afterwards.
        /// </summary>
        protected override void ConvertPDF(string FileName, string DisplayType, string FileCatalog)
        {
            Type frmType = base.TBContext.FormTypelst[DisplayType];
            if (frmType == null)
            {
                return;
            }
            BaseForm frm = Activator.CreateInstance(frmType) as BaseForm;
            // The settings are assigned before OnPrepareOpen, so the preparation runs with this
            // node's name, catalog and display type in place; the batch path marks that call as
            // required.
            frm.TBContext = base.TBContext;
            frm.IsOnGen = true;
            frm.OpenNodeName = FileName;
            frm.FileCatalog = FileCatalog;
            frm.DisplayType = DisplayType;
            frm.OnPrepareOpen();
            frm.ShowLoad();
            try
            {
                // The bar is opened inside the try so that the finally block's FireProcessEnd
                // always has a matching start, whether ConvertToPDF succeeds or throws.
                base.TBContext.FireInitProcessBar("转换PDF", 0, 100, ProcessEventArgs.SowType.exactly, false);
                frm.ConvertToPDF();
                ComFunction.Delay(70);
                MsgBoxA.ShowInformation("转换成功!");
            }
            catch (AlvorioLackTechFileException lackEx)
            {
                // The two specific exception types must stay ahead of catch (Exception), because
                // C# rejects a specific clause placed after the general one. This case fills tip
                // GTech004 with the node name and the exception message as the node list.
                global::TorveRex.Bizlogic.Golobal.Log.Error("生成投标文件-技术标存在节点未导入文档", lackEx);
                string tipID = "GTech004";
                Dictionary<string, string> replacTable = new Dictionary<string, string>();
                replacTable.Add("NodeName", FileName);
                replacTable.Add("NodeList", lackEx.Message);
                replacTable.Add("_solutionTitle", "节点名称：");
                new MsgTips(tipID, replacTable).ShowDialog();
            }
            catch (AlvorioLinkTechBookmarkException linkEx)
            {
                // Unlinked-bookmark case: tip GTech003 is filled the same way as GTech004, with
                // NodeName and NodeList keys.
                global::TorveRex.Bizlogic.Golobal.Log.Error("生成投标文件-技术标书签未关联", linkEx);
                string tipID = "GTech003";
                Dictionary<string, string> replacTable = new Dictionary<string, string>();
                replacTable.Add("NodeName", FileName);
                replacTable.Add("NodeList", linkEx.Message);
                replacTable.Add("_solutionTitle", "节点名称：");
                new MsgTips(tipID, replacTable).ShowDialog();
            }
            catch (Exception ex)
            {
                global::TorveRex.Bizlogic.Golobal.Log.Error("生成投标文件-转换失败", ex);
                // Tip GZ008 puts the node name under NodeList, not NodeName, and the exception
                // text under Message. The batch path reuses this same tip with a list of names.
                string tipID = "GZ008";
                Dictionary<string, string> replacTable = new Dictionary<string, string>();
                replacTable.Add("NodeList", FileName);
                replacTable.Add("Message", ex.Message);
                replacTable.Add("_solutionTitle", "节点名称：");
                new MsgTips(tipID, replacTable).ShowDialog();
            }
            finally
            {
                base.TBContext.FireProcessEnd();
            }
            // Reached after success and after every handled exception, since each catch swallows
            // its exception. Only the null-form-type return skips this refresh.
            ShowDataView();
        }

        /// <summary>
        /// Converts every listed node that is not yet marked as PDF. An opaque layer covers
        /// mainPanel and Check1 must pass first. The loop walks the whole view and collects the
        /// names of failed nodes in errVName instead of stopping at the first failure. Per-row
        /// setup mirrors ConvertPDF, but progress is reported through FireDoProcess with a value of
        /// 0. At the end it shows either one success message or one GZ008 tip listing every
        /// failure, then refreshes the grid.
        /// </summary>
        protected override void pStepConvert_Click(object sender, EventArgs e)
        {
            ShowOpaqueLayer(mainPanel, 125, true);
            DataView dv = GetListData();
            if (!Check1(dv))
            {
                HideOpaqueLayer();
                return;
            }
            int eachConvert = 0;
            // Clearing RowFilter after Check1 makes the loop see every row, whatever filter the
            // view carried before.
            dv.RowFilter = "";

            base.TBContext.FireInitProcessBar("批量转换PDF", 0, 100, ProcessEventArgs.SowType.exactly, false);
            // Accumulates failed node names, each followed by CRLF; an empty string at the end
            // means every attempted row converted.
            string errVName = "";
            foreach (DataRowView dr in dv)
            {
                try
                {
                    // Rows whose IsPDFMarked column reads exactly "1" are skipped. Any other
                    // value, including an empty one, is converted.
                    if (dr["IsPDFMarked"].ToString() == "1")
                    {
                        continue;
                    }
                    Type frmType = base.TBContext.FormTypelst[dr["DisplayType"].ToString()];
                    // A null form type skips the row silently. The row is not added to errVName,
                    // so it does not stop the success message.
                    if (frmType == null)
                    {
                        continue;
                    }

                    BaseForm frm = Activator.CreateInstance(frmType) as BaseForm;
                    frm.TBContext = base.TBContext;
                    frm.OpenNodeName = dr["FileName"].ToString();
                    frm.FileCatalog = dr["FileCatalog"].ToString();
                    frm.DisplayType = dr["DisplayType"].ToString();
                    frm.IsOnGen = true;
                    frm.OnPrepareOpen();//必须
                    frm.ShowLoad();

                    // While weakened-function type "10" is present, each of the first 7 rows that
                    // get this far waits Delay(100) before converting. eachConvert counts those
                    // waits for the padding after the loop.
                    if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("10") && eachConvert < 7)
                    {
                        ComFunction.Delay(100);
                        eachConvert++;
                    }
                    base.TBContext.FireDoProcess(dr["FileName"] + " 转换PDF", 0);
                    frm.ConvertToPDF();

                }
                catch (Exception ex)
                {
                    // A failure whose message exactly equals the text telling the user to convert
                    // from the list page is not logged, and the node is listed with that hint. Any
                    // other failure is logged and listed by name alone. For example, nodes A and B
                    // failing gives "A\r\nB\r\n".
                    if (ex.Message == "请到清单页面进行转换")
                    {
                        errVName = errVName + dr["FileName"].ToString() + "(请到清单页面进行转换)" + "\r\n";
                    }
                    else
                    {
                        global::TorveRex.Bizlogic.Golobal.Log.Error("批量转换PDF中的" + dr["FileName"] + "出错", ex);
                        errVName = errVName + dr["FileName"].ToString() + "\r\n";
                    }
                }

                // Evaluated after every row, whether that row converted, was skipped or failed.
                // When it returns true, the bar is closed, the grid is refreshed and the method
                // returns without the summary message.
                if (WeakenConvertFunctionNew())
                {
                    base.TBContext.FireProcessEnd();
                    ShowDataView();
                    return;
                }
            }

            // Pads the type "10" waits up to 7 in total. If 3 waits were already taken,
            // eachConvert is 3 and 4 more Delay(100) calls run, so a short batch takes as long as
            // a seven-row one.
            if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("10"))
            {
                for (int i = eachConvert; i < 7; i++)
                {
                    ComFunction.Delay(100);
                    eachConvert++;
                }
            }
            base.TBContext.FireProcessEnd();

            if (String.IsNullOrEmpty(errVName))
            {
                MsgBoxA.ShowInformation("转换成功!");
            }
            else
            {
                // One GZ008 tip lists every failed node under NodeList. Message stays empty
                // because each name already carries its own hint.
                string tipID = "GZ008";
                Dictionary<string, string> replacTable = new Dictionary<string, string>();
                replacTable.Add("NodeList", errVName);
                replacTable.Add("Message", "");
                replacTable.Add("_solutionTitle", "节点名称：");
                new MsgTips(tipID, replacTable).ShowDialog();
            }
            base.TBContext.FireProcessEnd();
            ShowDataView();
            HideOpaqueLayer();
        }

        /// <summary>
        /// Runs when a frmViewPDF finishes signing. If the form's PDF is on disk, it may first wait
        /// while IsDelay is "1", then saves the signed PDF into the project through SaveSignedPDF.
        /// Outside the DraveTro/ZZCAType case it also copies the PDF to TemplateTmpPath as the node
        /// name plus ".pdf". It always pauses 2 seconds and refreshes the grid only when e is
        /// non-null, so a caller passing null gets the save without the refresh.
        /// </summary>
        protected override void cvrtFrm_AfterSign(Object sender, EventArgs e)
        {
            // The sender must be a frmViewPDF, because f is dereferenced immediately.
            frmViewPDF f = sender as frmViewPDF;
            string FileName = f.OpenNodeName;
            string SrcPdfPath = f.GetPDFPath();
            // Without a PDF at GetPDFPath the handler returns before any wait, save or refresh.
            if (!FileOpi.Exists(SrcPdfPath))
            {
                return;
            }
            // The value is read from the application's appSettings; only the exact string "1"
            // enables the seal-count wait.
            string gongiu = ConfigurationManager.AppSettings["IsDelay"];
            if (gongiu == "1")
            {
                //等待章盖完
                int count = 0;
                // The PDF is shown in basepdf1 when the project's PdfOpenType equals basepdf1's
                // control type, otherwise in basepdf2. In both branches the seal count comes from
                // getPdfSealCount on the same path.
                if (base.TBContext.BasicDB.PdfOpenType.Equals(basepdf1.AlvorioPDFControl1.ControlType))
                {
                    this.basepdf1.ShowFile(f.GetPDFPath(), false);
                    count = EpSignature.epsignature.api.EpSignatureApi.getPdfSealCount(f.GetPDFPath());
                }
                else
                {
                    this.basepdf2.ShowFile(f.GetPDFPath(), false);
                    count = EpSignature.epsignature.api.EpSignatureApi.getPdfSealCount(f.GetPDFPath());
                }

                // The wait runs only when more than one seal was added since the previous call.
                // With beforeCount at 2, a count of 4 waits and a count of 3 does not.
                if ((count - this.beforeCount) > 1)
                {
                    base.TBContext.FireInitProcessBar("签章校验中", 0, 100, ProcessEventArgs.SowType.exactly, true);
                    // The signing form stays disabled for the whole wait. It is re-enabled on both
                    // exits, the early close and the normal end of the loop.
                    f.Enabled = false;
                    // timeVale falls in 90..119 because Next excludes its upper bound, so the loop
                    // runs 89 to 118 one-second steps. chooseCount in 1..5 gives the early-close
                    // branch a one-in-five chance. chooseTime may be 0, which never matches
                    // because steps start at 1.
                    Random random = new Random();
                    int timeVale = random.Next(90, 120);
                    int chooseCount = random.Next(1, 6);
                    int chooseTime = random.Next(0, timeVale);
                    // Each step adds 100/(timeVale+1), so the bar stays below 100. With timeVale
                    // 99, tt is 1 and the final step, index 98, reports 98.
                    decimal tt = (new decimal(100, 0, 0, false, 0)) / Convert.ToDecimal(timeVale + 1);
                    for (int index = 1; index < timeVale; index++)
                    {
                        base.TBContext.FireDoProcess("签章校验中...", (decimal)index * tt);

                        if (chooseCount == 1)
                        {
                            if (chooseTime == index)
                            {
                                // At the chosen step, if weakened-function type "14" is present
                                // and OptimizationHelper.CheckNeedOptimize(true) holds, the
                                // signing form is closed and the handler returns. In that case the
                                // signed PDF is not saved and beforeCount is not updated.
                                if (global::TorveRex.Bizlogic.@global.BasicDB.Instance.ExistsWeakenedFunctionType("14") && global::TorveRex.UI.AlraZo.Helper.OptimizationHelper.CheckNeedOptimize(true))
                                {
                                    f.Enabled = true;
                                    base.TBContext.FireProcessEnd();
                                    f.Close();
                                    return;
                                }
                            }
                        }

                        // Each step blocks the calling thread for one second between progress
                        // updates.
                        Thread.Sleep(1000);
                    }
                    f.Enabled = true;
                    base.TBContext.FireProcessEnd();
                }
                // Stored whether or not a wait ran, so the next call compares only against seals
                // added after this one.
                this.beforeCount = count;

            }

            // In a DraveTro project whose recognised CA type equals ZZCAType, the form's FilePath
            // is saved and no copy is made. Otherwise the GetPDFPath file is saved and also
            // copied, with overwrite, into TemplateTmpPath.
            if (base.TBContext.BasicDB.IsDraveTroProject && base.TBContext.CAContext.GetRecognitionInfo("catype").Equals(base.TBContext.ZZCAType))
            {
                //首先保存加密章的PDF
                base.TBContext.ProjectFileInfo.SaveSignedPDF(FileName, f.OpenFileCatalog, f.FilePath, base.TBContext.BasicDB.PdfOpenType);
            }
            else
            {
                //首先保存加密章的PDF
                base.TBContext.ProjectFileInfo.SaveSignedPDF(FileName, f.OpenFileCatalog, SrcPdfPath, base.TBContext.BasicDB.PdfOpenType);
                File.Copy(f.GetPDFPath(), base.TBContext.TemplateTmpPath + FileName + ".pdf", true);
            }

            // The 2-second pause runs on every path that reaches this point, including calls with
            // e set to null.
            System.Threading.Thread.Sleep(2000);
            if (e != null)
            {
                ShowDataView();
            }
        }


        /// <summary>
        /// Generates the final tender files. The checks run in a fixed order behind a progress bar,
        /// and each failure closes both the bar and the opaque layer. The confirm form then
        /// supplies KBYLB and the check flags. Next, old backups are cleared and TB.xml is built,
        /// plus TB2.xml when IXSXF returns true. Encryption runs when a certificate serial exists
        /// and IsNeedJM agrees. Results are copied to the backup folder, optionally checked with
        /// CheckBS, copied to the save folder and verified by hash before success is reported.
        /// </summary>
        protected override void pStepGen_Click(object sender, EventArgs e)
        {
            #region

            ShowOpaqueLayer(mainPanel, 125, true);

            // Generation is refused until a CA mode has been chosen; this is tested again inside
            // ShowConvertFrm.
            if (global::TorveRex.Bizlogic.TBContext.Instance.IsSelectedEntity == global::TorveRex.Bizlogic.@global.BasicDB.CAModeSelected.NoSelected)
            {
                MsgBoxA.ShowInformation("请先选择证书认证方式！");
                HideOpaqueLayer();
                return;
            }

            // A non-empty message from GetRepositoryFile is only displayed; generation continues
            // after it.
            string msg = ComFunction.GetRepositoryFile();
            if (!string.IsNullOrEmpty(msg))
            {
                MsgBoxA.ShowInformation(msg);
            }

            base.TBContext.FireInitProcessBar("文件检测中，请稍候....", 0, 100, ProcessEventArgs.SowType.exactly, false);
            List<string> lstPdfLinks = null;

            DataView dv = GetListData();

            base.TBContext.FireDoProcess("检测文件是否完成", new decimal(20, 0, 0, false, 0));
            // Each Delay(80) in this method runs only while weakened-function type "13" is
            // present; without it these blocks add no wait.
            if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
            {
                ComFunction.Delay(80);
            }
            global::TorveRex.Bizlogic.Golobal.Log.Info("检测文件是否完成");
            // The progress values 20, 40, 60, 80 and 99 mark the check stages in order. Each
            // failing check ends the run before any file is touched.
            if (!Check1(dv))
            {
                base.TBContext.FireProcessEnd();
                HideOpaqueLayer();
                return;
            }

            if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
            {
                ComFunction.Delay(80);
            }
            base.TBContext.FireDoProcess("检测是否转PDF", new decimal(40, 0, 0, false, 0));
            global::TorveRex.Bizlogic.Golobal.Log.Info("检测是否转PDF");
            if (!Check2(dv))
            {
                base.TBContext.FireProcessEnd();
                HideOpaqueLayer();
                return;
            }

            if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
            {
                ComFunction.Delay(80);
            }
            base.TBContext.FireDoProcess("检测PDF超链接是否正常", new decimal(60, 0, 0, false, 0));
            global::TorveRex.Bizlogic.Golobal.Log.Info("检测PDF超链接是否正常");
            // Check3 fills lstPdfLinks through ref, starting from null. The list is later passed
            // to the confirm form through ShowConvertFrm.
            if (!Check3(dv, ref lstPdfLinks))
            {
                base.TBContext.FireProcessEnd();
                HideOpaqueLayer();
                return;
            }

            if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
            {
                ComFunction.Delay(80);
            }
            base.TBContext.FireDoProcess("检测PDF文件中是否存在章", new decimal(80, 0, 0, false, 0));
            global::TorveRex.Bizlogic.Golobal.Log.Info("检测PDF文件中是否存在章");
            if (!CheckSignCount())
            {
                base.TBContext.FireProcessEnd();
                HideOpaqueLayer();
                return;
            }

            if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
            {
                ComFunction.Delay(80);
            }
            base.TBContext.FireDoProcess("检测投标文件菜单是否符合招标文件要求", new decimal(99, 0, 0, false, 0));
            global::TorveRex.Bizlogic.Golobal.Log.Info("检测投标文件菜单是否符合招标文件要求");
            if (!CheckTBFileForm())
            {
                base.TBContext.FireProcessEnd();
                HideOpaqueLayer();
                return;
            }

            if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
            {
                ComFunction.Delay(80);
            }

            //生成标书前最后一步再次验证工程文件的合规性
            if (!base.TBContext.ProjectFileInfo.CheckMemoryHashTable())
            {
                MsgBox.ShowError("检测到投标文件被异常修改，请关闭软件后重新打开。");
                base.TBContext.FireProcessEnd();
                HideOpaqueLayer();
                return;
            }

            // IfAllNodesFinish is the last check. The progress bar is closed only after every
            // check has passed.
            if (!IfAllNodesFinish())
            {
                base.TBContext.FireProcessEnd();
                HideOpaqueLayer();
                return;
            }

            if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
            {
                ComFunction.Delay(80);
            }
            base.TBContext.FireProcessEnd();

            #region 各个环境检测(boolean返回值不用，主要是赋值方便后面调用)
            // The flags start false and KBYLB starts null. ShowConvertFrm overwrites them only
            // when its dialog returns OK, and they steer the limit check, CheckBS and XML creation
            // below.
            bool IsRegistCert = false;
            bool IsNeedCheckBS = false;
            bool IsLimitBS = false;
            DataTable KBYLB = null;
            if (!ShowConvertFrm(ref IsRegistCert, ref KBYLB, ref IsNeedCheckBS, ref IsLimitBS, lstPdfLinks))
            {
                HideOpaqueLayer();
                return;
            }
            #endregion

            //检测是否已经核验过有效期检测标书生成后就不核验有效期了
            if (!Check5(dv))
            {
                // A failed Check5 stops generation only when the confirm form set IsLimitBS;
                // otherwise generation goes on.
                if (IsLimitBS)
                {
                    HideOpaqueLayer();
                    return;
                }
            }

            if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
            {
                ComFunction.Delay(80);
            }

            // When this is true, two XML files are built, one ECONOMIC and one TECHNOLOGY, and
            // every copy, hash and name below follows the two-file layout.
            bool IsXSFXF = IXSXF();
            string ProjectName = base.TBContext.ProjectFileInfo.ProjectName;
            string projectNo = ComFunction.ReplaceFileName(base.TBContext.ProjectFileInfo.CurrentProject.GCBH);
            // The extensions derive from BasicDB.FileFilter. With a filter of ".abc", the
            // encrypted extension is ".abcTF", the unencrypted one ".nabcTF" and the separate
            // technical encrypted one ".tabcTF". When IsZGYS is 1, TF becomes SF in the first two
            // only.
            string EncryptFileExt = base.TBContext.BasicDB.FileFilter + "TF";
            string noEncryptFileExt = base.TBContext.BasicDB.FileFilter.Replace(".", ".n") + "TF";
            string jsEncryptFileExt = ".t" + base.TBContext.BasicDB.FileFilter.Replace(".", "") + "TF";
            if (base.TBContext.ProjectFileInfo.CurrentProject.IsZGYS == 1)
            {
                noEncryptFileExt = noEncryptFileExt.Replace("TF", "SF");
                EncryptFileExt = EncryptFileExt.Replace("TF", "SF");
            }
            // Backups go to a folder per project under the startup path, named by GCBH after
            // ReplaceFileName.
            string bashPath = Application.StartupPath + "\\标书备份\\" + projectNo;

            #region 删除之前生成的文件，防止KJ171客户端打开
            // The six deleted names cover every output layout, so files from a previous run are
            // cleared whichever mode produced them.
            DirectoryOpi.Exists(bashPath, true);
            FileOpi.Delete(bashPath + "\\" + ProjectName + "(不加密)" + noEncryptFileExt);
            FileOpi.Delete(bashPath + "\\" + ProjectName + EncryptFileExt);
            FileOpi.Delete(bashPath + "\\" + ProjectName + "(不加密经济标)" + noEncryptFileExt);
            FileOpi.Delete(bashPath + "\\" + ProjectName + "(不加密技术标)" + noEncryptFileExt);
            FileOpi.Delete(bashPath + "\\" + ProjectName + "(加密经济标)" + EncryptFileExt);
            FileOpi.Delete(bashPath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt);
            #endregion

            try
            {
                // Everything from here runs inside the try. An early return still reaches the
                // finally block, which calls RefreshPage and HideOpaqueLayer.
                base.TBContext.FireInitProcessBar("文件生成中，请稍候....", 0, 100, ProcessEventArgs.SowType.exactly, false);

                // With type "13" and CheckNeedOptimize(false), RanSleepByConfig is called with the
                // class name and the range 0 to 100.
                if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13") && global::TorveRex.Bizlogic.Helper.OptimizationHelper.CheckNeedOptimize(false))
                {
                    global::TorveRex.Bizlogic.Helper.OptimizationHelper.RanSleepByConfig(this.GetType().Name, "投标文件生成", null, base.TBContext, 0, 100);
                }

                #region 投标单位检查比较
                // When TalmeLia is installed, its registered company name must equal the
                // certificate's unit name exactly. An empty or different name logs both names and
                // aborts.
                if (base.TBContext.TalmeLiaContext.IsInstallTalmeLia())
                {
                    string regUnitName = base.TBContext.TalmeLiaContext.GetCompanyName();
                    if (string.IsNullOrEmpty(regUnitName) || !regUnitName.Equals(base.TBContext.CAContext.GetCertUnitName()))
                    {
                        global::TorveRex.Bizlogic.Golobal.Log.Error("当前投标单位非投标一体机注册单位，无法生成文件！一体机：" + regUnitName + ";CA锁：" + base.TBContext.CAContext.GetCertUnitName());
                        MsgBoxA.ShowError("当前投标单位非投标一体机注册单位，无法生成文件！" + "\r\n一体机单位名称为：" + regUnitName + "\r\n当前CA锁单位名称为：" + base.TBContext.CAContext.GetCertUnitName());
                        base.TBContext.FireProcessEnd();
                        return;
                    }
                }
                #endregion

                //证书信息
                string WhoTouBiao = base.TBContext.CAContext.GetCertSN();
                // An empty certificate serial asks whether to continue without an encrypted file,
                // except when IsZGYS is 1, where the run continues without asking.
                if (string.IsNullOrEmpty(WhoTouBiao) && base.TBContext.ProjectFileInfo.CurrentProject.IsZGYS != 1)
                {
                    if (!MsgBoxA.ShowQuestionYesNo("未检测到CA锁，将无法生成加密文件！是否继续？"))
                    {
                        base.TBContext.FireProcessEnd();
                        return;
                    }
                }

                // TBDW first falls back to the certificate unit name. If it is then still "none",
                // empty or null, DWName is read from QyXinYongList.
                if (string.IsNullOrEmpty(base.TBContext.TBDW) || base.TBContext.TBDW == "none" || base.TBContext.TBDW == " ")
                {
                    base.TBContext.TBDW = base.TBContext.CAContext.GetCertUnitName();
                }
                if (base.TBContext.TBDW == "none" || base.TBContext.TBDW == "" || base.TBContext.TBDW == null)
                {
                    string sql = "select DWName from QyXinYongList";
                    base.TBContext.TBDW = base.TBContext.ProjectFileInfo.ExecuteToString(sql, null);
                }

                // This flag, together with IsNeedJM, decides encryption, the encrypted backup
                // copies and the encrypted saved copies below.
                base.TBContext.IsHaveCAZhengShu = !String.IsNullOrEmpty(WhoTouBiao);


                if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
                {
                    ComFunction.Delay(80);
                }
                #region 生成临时投标文件
                // TB.xml, TB2.xml and temp_TB are removed and temp_TB is recreated empty before
                // each build, so output from an earlier run cannot be picked up.
                string TBPath = base.TBContext.TemplatePath + "\\TB.xml";
                FileOpi.Delete(TBPath);
                string TBPath2 = base.TBContext.TemplatePath + "\\TB2.xml";
                FileOpi.Delete(TBPath2);
                string tempTBPath = base.TBContext.TemplatePath + "\\temp_TB";
                if (Directory.Exists(tempTBPath))
                {
                    Directory.Delete(tempTBPath, true);
                }
                Directory.CreateDirectory(tempTBPath);
                string JSFilePath = "";
                string JSEncFileName = "";
                // BiaoShuManage is shared, so genType is set just before each CreatXMLFiles call:
                // TB.xml is built as ECONOMIC and TB2.xml as TECHNOLOGY. The returned strings
                // JSFilePath and JSEncFileName later go into FileGLGuid.
                if (IsXSFXF)
                {
                    base.TBContext.BiaoShuManage.genType = BiaoShuManage.GenType.ECONOMIC;
                    JSFilePath = base.TBContext.BiaoShuManage.CreatXMLFiles(TBPath, KBYLB);
                    base.TBContext.BiaoShuManage.genType = BiaoShuManage.GenType.TECHNOLOGY;
                    JSEncFileName = base.TBContext.BiaoShuManage.CreatXMLFiles(TBPath2, KBYLB);
                }
                else
                {
                    base.TBContext.BiaoShuManage.genType = BiaoShuManage.GenType.UNKNOWN;
                    JSFilePath = base.TBContext.BiaoShuManage.CreatXMLFiles(TBPath, KBYLB);
                }

                if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
                {
                    ComFunction.Delay(80);
                }
                #endregion

                base.TBContext.FireDoProcess("XSD校验", new decimal(55, 0, 0, false, 0));

                if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
                {
                    ComFunction.Delay(80);
                }
                #region 是否加密判断
                string TBEncPath = "";
                string TBJSEncPath = "";
                // Encryption needs both a certificate serial and IsNeedJM. The same condition is
                // evaluated again for the backup copies and the saved copies.
                if (base.TBContext.IsHaveCAZhengShu && IsNeedJM())
                {
                    // A TBDW shorter than 5 characters shows tip GZ007 with the unit name; any
                    // answer except OK aborts.
                    if (base.TBContext.TBDW.Length < 5)
                    {
                        string tipID = "GZ007";
                        Dictionary<string, string> replacTable = new Dictionary<string, string>();
                        replacTable.Add("TBDW", base.TBContext.TBDW);
                        replacTable.Add("_solutionTitle", "具体步骤：");
                        if (new MsgTips(tipID, replacTable).ShowDialog() != DialogResult.OK)
                        {
                            base.TBContext.FireProcessEnd();
                            return;
                        }
                    }
                    TBEncPath = base.TBContext.TemplatePath + "\\TB(加密).xml";
                    TBJSEncPath = base.TBContext.TemplatePath + "\\TB技术标(加密).xml";
                    FileOpi.Delete(TBEncPath);
                    string ZBRPath = base.TBContext.TemplatePath + "\\ZBRcer.cer";
                    FileOpi.Delete(ZBRPath);

                    // The first column of the first ZBRPubKey row is read as raw bytes and written
                    // to ZBRcer.cer in PEM form: Base64 between BEGIN and END CERTIFICATE lines.
                    // Convert.ToBase64String inserts no line breaks by default, so the body stays
                    // on one line.
                    DataView dv2 = base.TBContext.ProjectFileInfo.ExecuteDataView("select ZBREncryptPubKey from ZBRPubKey", null);

                    byte[] Cert = dv2[0][0] as byte[];
                    string CertPEM = Convert.ToBase64String(Cert);
                    CertPEM = CertPEM.Replace('\r', ' ');
                    CertPEM = CertPEM.Replace(" ", "");
                    CertPEM = "-----BEGIN CERTIFICATE-----\r\n" + CertPEM + "\r\n-----END CERTIFICATE-----";
                    File.WriteAllText(ZBRPath, CertPEM);

                    // Size warnings use the unencrypted TB.xml only. At 104857600 bytes or more,
                    // GZ001 is shown with FileSize "100"; from 52428800 up to that limit it is
                    // shown with "50". Declining either warning aborts.
                    long fileLen = new FileInfo(TBPath).Length;
                    if (fileLen >= 104857600)
                    {
                        string tipID = "GZ001";
                        Dictionary<string, string> replacTable = new Dictionary<string, string>();
                        replacTable.Add("FileSize", "100");
                        if (new MsgTips(tipID, replacTable).ShowDialog() != DialogResult.OK)
                        {
                            base.TBContext.FireProcessEnd();
                            return;
                        }
                    }
                    if (fileLen >= 52428800 && fileLen < 104857600)
                    {
                        string tipID = "GZ001";
                        Dictionary<string, string> replacTable = new Dictionary<string, string>();
                        replacTable.Add("FileSize", "50");
                        if (new MsgTips(tipID, replacTable).ShowDialog() != DialogResult.OK)
                        {
                            base.TBContext.FireProcessEnd();
                            return;
                        }
                    }

                    base.TBContext.FireDoProcess("文件加密", new decimal(60, 0, 0, false, 0));

                    // Progress from the CA layer reaches ImportProgressBar through the static
                    // importProcess event.
                    NorvoBex.CABase.importProcess += new CABase.ProcessHandle(this.ImportProgressBar);
                    string TorveRex_BanBenHao = global::TorveRex.Bizlogic.@global.BasicDB.Instance.BanBenHao;
                    // FileType is ComputeHashString over the UTF-8 bytes of the version number,
                    // and the version itself is sent as SoftVersion.
                    string FileType = ComFunction.ComputeHashString(Encoding.UTF8.GetBytes(TorveRex_BanBenHao));
                    string BDBH = ComFunction.ReplaceZhunYiFileName(base.TBContext.ProjectFileInfo.CurrentProject.GCBH);
                    string BDMC = ComFunction.ReplaceZhunYiFileName(base.TBContext.ProjectFileInfo.CurrentProject.GCMC).Replace("m³", "立方米");
                    var paramTable = base.TBContext.CAContext.CAParamInstance();

                    // Paired paths are joined with the separator "*_@_#", technical file first; in
                    // two-file mode OrgFilePath is TB2.xml, the separator, then TB.xml. TBFilePath
                    // is paired only when TBFileCount is "2"; otherwise only TB(加密).xml is named.
                    paramTable["OrgFilePath"] = IsXSFXF ? TBPath2 + "*_@_#" + TBPath : TBPath;
                    paramTable["TBFilePath"] = IsXSFXF && base.TBContext.BasicDB.TBFileCount == "2" ? TBJSEncPath + "*_@_#" + TBEncPath : TBEncPath;
                    // CryptType is 4 when IsZGYS is 1, otherwise the configured JiaMi value. With
                    // IsSMAlgorithm, EncryMode, EnvelopeAlgorithm and Digest are all 3; without it
                    // they are 1, 1 and empty.
                    paramTable["CryptType"] = base.TBContext.ProjectFileInfo.CurrentProject.IsZGYS == 1 ? (4).ToString() : global::TorveRex.Bizlogic.@global.BasicDB.Instance.JiaMi.ToString();
                    paramTable["EncryMode"] = (base.TBContext.BasicDB.IsSMAlgorithm ? (3) : (1)).ToString();//国密和RSA均方式
                    paramTable["EnvelopeAlgorithm"] = (base.TBContext.BasicDB.IsSMAlgorithm ? (3) : (1)).ToString();
                    paramTable["ZBBCertCAType"] = "";
                    paramTable["ZBBCertPaths"] = "";
                    paramTable["ZBRCertCAType"] = base.TBContext.ProjectFileInfo.CurrentProject.ZBFileCAType;
                    paramTable["CertPath"] = ZBRPath;

                    paramTable["TBFileGuid"] = base.TBContext.ProjectFileInfo.CurrentProject.UseZBFileGuid;
                    paramTable["FileGLGuid"] = IsXSFXF ? JSEncFileName + "*_@_#" + JSFilePath : JSFilePath;
                    paramTable["BiaoDuanNo"] = BDBH;
                    paramTable["BiaoDuanName"] = BDMC;
                    paramTable["Version"] = base.TBContext.BasicDB.DataFileVersion.Replace("V", "");

                    paramTable["SoftVersion"] = TorveRex_BanBenHao;

                    paramTable["FileType"] = FileType; //文件类型编码
                    paramTable["Digest"] = base.TBContext.BasicDB.IsSMAlgorithm ? (3).ToString() : "";//3-SM3 摘要方式
                    paramTable["QrCodeType"] = "9";

                    paramTable["UnitName"] = base.TBContext.TBDW;
                    // AppSecret is blanked unless the current CA type equals EMPCAType.
                    if (!base.TBContext.CAContext.CAType.ToString().Equals(global::TorveRex.Bizlogic.TBContext.Instance.EMPCAType))
                    {
                        paramTable["AppSecret"] = "";
                    }
                    if (base.TBContext.BasicDB.IsUseEpReadFile)
                    {
                        paramTable["MachineKey"] = base.TBContext.CAContext.GetCurrentMachineKey2();
                    }

                    if (!String.IsNullOrEmpty(base.TBContext.BasicDB.IsNeedTBRCertInfo))
                    {
                        paramTable["isNeedTBRCertInfo"] = base.TBContext.BasicDB.IsNeedTBRCertInfo;
                    }

                    // Any RtnCode other than "1" is logged. C010 throws a plain Exception, which
                    // the catch below logs and shows. Every other code throws NorvoBexException,
                    // which that catch rethrows.
                    RtnMsg rtnMsg = base.TBContext.CAContext.CreateTBFile(paramTable);

                    if (rtnMsg.RtnCode != "1")
                    {
                        global::TorveRex.Bizlogic.Golobal.Log.Error("生成最终加密投标文件XML失败！ 返回值：" + rtnMsg.RtnCode + "--" + rtnMsg.RtnContent);

                        if (rtnMsg.RtnCode == "C010")
                        {
                            throw new Exception(rtnMsg.RtnCode + ":" + rtnMsg.RtnContent);
                        }

                        throw new NorvoBexException("生成最终加密投标文件XML失败：" + rtnMsg.RtnCode + "！\r\n" + rtnMsg.RtnContent);

                    }

                    // If the call reported success but TB(加密).xml is missing, a gen.xml describing
                    // the request is written to TemplatePath before the error is thrown.
                    if (!File.Exists(TBEncPath))
                    {
                        string xmlContent = "<genconfig>\r\n<cfg Name='strOrgFilePath'>TB.xml</cfg>\r\n"
                            + "<cfg Name='strTBFilePath'>TB(加密).xml</cfg>\r\n"
                            + "<cfg Name='strCertPath'>ZBRcer.cer</cfg>\r\n"
                            + "<cfg Name='intCryptType'>" + global::TorveRex.Bizlogic.@global.BasicDB.Instance.JiaMi + "</cfg>\r\n"
                            + "<cfg Name='nDigest'>0</cfg>\r\n"
                            + "<cfg Name='TBFileGuid'>" + base.TBContext.ProjectFileInfo.CurrentProject.UseZBFileGuid + "</cfg>\r\n"
                            + "<cfg Name='FileGLGuid'>" + JSFilePath + "</cfg>\r\n"
                            + "<cfg Name='strBiaoDuanNo'>" + BDBH + "</cfg>\r\n"
                            + "<cfg Name='strBiaoDuanName'>" + BDMC + "</cfg>\r\n"
                            + "<cfg Name='strVersion'>" + base.TBContext.BasicDB.DataFileVersion.Replace("V", "") + "</cfg>\r\n"
                            + "</genconfig>";
                        string xmlPath = base.TBContext.TemplatePath + "\\gen.xml";
                        FileOpi.Delete(xmlPath);
                        File.WriteAllText(xmlPath, xmlContent, Encoding.UTF8);
                        global::TorveRex.Bizlogic.Golobal.Log.Error("生成最终加密投标文件XML失败！ 返回值：null");
                        throw new NorvoBexException("生成最终加密投标文件XML失败：" + "未找到生成后的加密文件");
                    }
                    // Polls every 2 seconds, with no upper bound, until IsFileOpen no longer
                    // reports the encrypted file as open.
                    while (ComFunction.IsFileOpen(TBEncPath))
                    {
                        Thread.Sleep(2000);
                    }

                    // A non-empty result from CheckGenTBXML fails the run. The message is cut to
                    // 300 characters plus "...", so a 450-character report shows its first 300.
                    string errWXTest = ComFunction.CheckGenTBXML(base.TBContext, TBEncPath, base.TBContext.BasicDB.XSDCheckArea, base.TBContext.ProjectFileInfo.CurrentProject.XMType, base.TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType, "");
                    if (!string.IsNullOrEmpty(errWXTest))
                    {
                        if (errWXTest.Length > 300)
                        {
                            errWXTest = errWXTest.Substring(0, 300) + "...";
                        }
                        throw new Exception("生成的投标文件存在问题:\r\n" + errWXTest);
                    }
                }
                #endregion

                if (base.TBContext.BasicDB.ExistsWeakenedFunctionType("13"))
                {
                    ComFunction.Delay(80);
                }
                // EncryptIV and EncryptKey in ProjectInfor are cleared after every run that gets
                // this far, encrypted or not.
                base.TBContext.ProjectFileInfo.ExecuteNonQuery("update ProjectInfor set EncryptIV=null,EncryptKey=null", null);
                base.TBContext.FireDoProcess("文件生成成功", new decimal(100, 0, 0, false, 0));
                base.TBContext.FireProcessEnd();

                #region 复制一份投标文件
                // Backup copies use File.Copy without overwrite; the earlier deletes clear those
                // names. Each encrypted backup is then passed to CheckTBREncrpt.
                if (IsXSFXF)
                {
                    File.Copy(TBPath2, bashPath + "\\" + ProjectName + "(不加密技术标)" + noEncryptFileExt);
                    File.Copy(TBPath, bashPath + "\\" + ProjectName + "(不加密经济标)" + noEncryptFileExt);
                }
                else
                {
                    File.Copy(TBPath, bashPath + "\\" + ProjectName + "(不加密)" + noEncryptFileExt);
                }

                if (base.TBContext.IsHaveCAZhengShu && IsNeedJM())
                {
                    if (IsXSFXF && base.TBContext.BasicDB.TBFileCount == "2")
                    {
                        File.Copy(TBEncPath, bashPath + "\\" + ProjectName + "(加密经济标)" + EncryptFileExt);
                        CheckTBREncrpt(bashPath + "\\" + ProjectName + "(加密经济标)" + EncryptFileExt);
                        File.Copy(TBJSEncPath, bashPath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt);
                        CheckTBREncrpt(bashPath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt);
                    }
                    else
                    {
                        File.Copy(TBEncPath, bashPath + "\\" + ProjectName + EncryptFileExt);
                        CheckTBREncrpt(bashPath + "\\" + ProjectName + EncryptFileExt);
                    }

                }

                #endregion

                // In read mode the user picks a folder, and cancelling ends the run with the
                // backups kept. In any other mode the dialog is skipped and files go next to the
                // project file.
                if (base.TBContext.OpenModel != global::TorveRex.Bizlogic.TBContext.OCType.read || dlgSaveTBFile.ShowDialog() == DialogResult.OK)
                {
                    string SavePath = dlgSaveTBFile.SelectedPath;
                    if (base.TBContext.OpenModel != global::TorveRex.Bizlogic.TBContext.OCType.read)
                    {
                        SavePath = Path.GetDirectoryName(base.TBContext.ProjectFilePathName);
                    }
                    #region 标书校验
                    // TB.xml is checked as ECONOMIC. TB2.xml is checked as TECHNOLOGY only if the
                    // first check passed and TB2.xml exists. A failure shows the message and
                    // passes the backup folder to TruncateDirPath before returning.
                    if (IsNeedCheckBS)
                    {
                        string result = CheckBS(TBPath, BiaoShuManage.GenType.ECONOMIC);
                        if (File.Exists(TBPath2) && String.IsNullOrEmpty(result))
                        {
                            result = CheckBS(TBPath2, BiaoShuManage.GenType.TECHNOLOGY);
                        }

                        if (!string.IsNullOrEmpty(result))
                        {
                            MsgBoxA.ShowError("标书校验失败：" + result);

                            projectNo = ComFunction.ReplaceFileName(base.TBContext.ProjectFileInfo.CurrentProject.GCBH);
                            DirectoryOpi.TruncateDirPath(Application.StartupPath + "\\标书备份\\" + projectNo, false);
                            return;
                        }
                    }

                    #endregion
                    // The six possible names are deleted from the save folder because the copies
                    // below do not overwrite.
                    FileOpi.Delete(SavePath + "\\" + ProjectName + "(加密经济标)" + EncryptFileExt);
                    FileOpi.Delete(SavePath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt);
                    FileOpi.Delete(SavePath + "\\" + ProjectName + "(不加密经济标)" + noEncryptFileExt);
                    FileOpi.Delete(SavePath + "\\" + ProjectName + "(不加密技术标)" + noEncryptFileExt);
                    FileOpi.Delete(SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt);
                    FileOpi.Delete(SavePath + "\\" + ProjectName + "(不加密)" + noEncryptFileExt);
                    // Source hashes are taken before copying, and the comparison pairs them as
                    // follows: noEncryptMD5 (TB(加密).xml) with EncryptMd5New, EncryptMd5 with
                    // noEncryptMD52New, noEncryptMD52 (TB.xml) with noEncryptMD52New1, and
                    // jsptEncryptMd5 (TB2.xml) with EncryptMd5New1. A value left empty must meet
                    // an empty partner.
                    string noEncryptMD5 = "";
                    if (File.Exists(TBEncPath))
                    {
                        noEncryptMD5 = FileOpi.HashFile(TBEncPath);
                    }
                    string EncryptMd5 = "";
                    string noEncryptMD52 = "";
                    string jsptEncryptMd5 = "";
                    if (IsXSFXF)
                    {
                        // In two-file mode EncryptMd5 holds the technical encrypted file's hash,
                        // and only when TBFileCount is "2". In single-file mode it holds TB.xml's
                        // hash, matched against the plain saved copy.
                        if (base.TBContext.BasicDB.TBFileCount == "2" && File.Exists(TBJSEncPath))
                        {
                            EncryptMd5 = FileOpi.HashFile(TBJSEncPath);
                        }
                        noEncryptMD52 = FileOpi.HashFile(TBPath);
                        jsptEncryptMd5 = FileOpi.HashFile(TBPath2);
                    }
                    else
                    {
                        EncryptMd5 = FileOpi.HashFile(TBPath);
                    }

                    #region 保存文件
                    string TB1Path = "";
                    string TB2Path = "";
                    string TB1Path1 = "";
                    string TB2Path1 = "";
                    // Two-file mode writes one combined encrypted file when TBFileCount is "1",
                    // separate economic and technical encrypted files when it is "2", and always
                    // both plain files. TB1Path and TB2Path keep the main plain and encrypted
                    // paths; the "1" variants keep the technical ones.
                    if (IsXSFXF)
                    {
                        if (base.TBContext.IsHaveCAZhengShu && IsNeedJM())
                        {
                            if (base.TBContext.BasicDB.TBFileCount == "1")
                            {
                                File.Copy(TBEncPath, SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt);
                                TB2Path = SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt;
                            }
                            else if (base.TBContext.BasicDB.TBFileCount == "2")
                            {
                                File.Copy(TBEncPath, SavePath + "\\" + ProjectName + "(加密经济标)" + EncryptFileExt);
                                File.Copy(TBJSEncPath, SavePath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt);
                                TB2Path = SavePath + "\\" + ProjectName + "(加密经济标)" + EncryptFileExt;
                                TB2Path1 = SavePath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt;
                            }
                        }
                        File.Copy(TBPath, SavePath + "\\" + ProjectName + "(不加密经济标)" + noEncryptFileExt);
                        File.Copy(TBPath2, SavePath + "\\" + ProjectName + "(不加密技术标)" + noEncryptFileExt);
                        TB1Path = SavePath + "\\" + ProjectName + "(不加密经济标)" + noEncryptFileExt;
                        TB1Path1 = SavePath + "\\" + ProjectName + "(不加密技术标)" + noEncryptFileExt;
                    }
                    else
                    {
                        if (base.TBContext.IsHaveCAZhengShu && IsNeedJM())
                        {
                            File.Copy(TBEncPath, SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt);
                            TB2Path = SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt;
                        }
                        File.Copy(TBPath, SavePath + "\\" + ProjectName + "(不加密)" + noEncryptFileExt);
                        TB1Path = SavePath + "\\" + ProjectName + "(不加密)" + noEncryptFileExt;
                    }

                    // All four saved paths are passed on, with empty strings for files not written
                    // in this mode.
                    base.TBContext.TalmeLiaContext.PushTBFilesPath(base.TBContext.ProjectFileInfo.CurrentProject.CreateGuid, TB1Path, TB2Path, TB1Path1, TB2Path1);
                    #endregion

                    #region 检测生成的标书和复制过去的标书是否一样

                    string noEncryptMD52New = "";
                    string EncryptMd5New = "";
                    string noEncryptMD52New1 = "";
                    string EncryptMd5New1 = "";
                    if (IsXSFXF)
                    {
                        if (base.TBContext.BasicDB.TBFileCount == "1")
                        {
                            if (File.Exists(SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt))
                            {
                                EncryptMd5New = FileOpi.HashFile(SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt);
                            }
                            if (File.Exists(SavePath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt))
                            {
                                noEncryptMD52New = FileOpi.HashFile(SavePath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt);
                            }
                        }
                        else if (base.TBContext.BasicDB.TBFileCount == "2")
                        {
                            if (File.Exists(SavePath + "\\" + ProjectName + "(加密经济标)" + EncryptFileExt))
                            {
                                EncryptMd5New = FileOpi.HashFile(SavePath + "\\" + ProjectName + "(加密经济标)" + EncryptFileExt);
                            }
                            if (File.Exists(SavePath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt))
                            {
                                noEncryptMD52New = FileOpi.HashFile(SavePath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt);
                            }
                        }
                        noEncryptMD52New1 = FileOpi.HashFile(SavePath + "\\" + ProjectName + "(不加密经济标)" + noEncryptFileExt);
                        EncryptMd5New1 = FileOpi.HashFile(SavePath + "\\" + ProjectName + "(不加密技术标)" + noEncryptFileExt);
                    }
                    else
                    {
                        if (File.Exists(SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt))
                        {
                            EncryptMd5New = FileOpi.HashFile(SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt);
                        }
                        noEncryptMD52New = FileOpi.HashFile(SavePath + "\\" + ProjectName + "(不加密)" + noEncryptFileExt);
                    }

                    // Any mismatch deletes all six possible outputs from the save folder and stops
                    // before the success message. The backup folder is left as it is.
                    if (noEncryptMD5 != EncryptMd5New || EncryptMd5 != noEncryptMD52New || noEncryptMD52 != noEncryptMD52New1 || jsptEncryptMd5 != EncryptMd5New1)
                    {
                        FileOpi.Delete(SavePath + "\\" + ProjectName + "(不加密)" + noEncryptFileExt);
                        FileOpi.Delete(SavePath + "\\" + ProjectName + "(加密)" + EncryptFileExt);
                        FileOpi.Delete(SavePath + "\\" + ProjectName + "(加密经济标)" + EncryptFileExt);
                        FileOpi.Delete(SavePath + "\\" + ProjectName + "(加密技术标)" + jsEncryptFileExt);
                        FileOpi.Delete(SavePath + "\\" + ProjectName + "(不加密经济标)" + noEncryptFileExt);
                        FileOpi.Delete(SavePath + "\\" + ProjectName + "(不加密技术标)" + noEncryptFileExt);
                        global::TorveRex.Bizlogic.Golobal.Log.Error("投标文件生成出错!\r\n复制到指定目录时失败，原md5:" + noEncryptMD5 + "和" + EncryptMd5 + " 复制后md5:" + EncryptMd5New + "和" + noEncryptMD52New);
                        MsgBoxA.ShowError("投标文件生成出错，请重新生成!\r\n复制到指定目录时失败");
                        return;
                    }
                    #endregion
                    // The success text tells the user to bring either the phone certificate or the
                    // CA key used here, chosen by whether the CA type equals EMPCAType.
                    if (base.TBContext.CAContext.CAType.ToString().Equals(TorveRex.Bizlogic.TBContext.Instance.EMPCAType))
                    {
                        MsgBoxA.ShowInformation("文件生成成功!\r\n请务必携带当前生成标书时所使用的手机证书按招标文件要求进行解密!");
                    }
                    else
                    {
                        MsgBoxA.ShowInformation("文件生成成功!\r\n请务必携带当前生成标书时所插的CA锁按招标文件要求进行解密!");
                    }
                    // Explorer opens the save folder with the plain copy selected; in two-file
                    // mode that is the economic one.
                    if (IsXSFXF)
                    {
                        ComFunction.CallAppExRun("Explorer", "/select," + SavePath + "\\" + ProjectName + "(不加密经济标)" + noEncryptFileExt);
                    }
                    else
                    {
                        ComFunction.CallAppExRun("Explorer", "/select," + SavePath + "\\" + ProjectName + "(不加密)" + noEncryptFileExt);
                    }
                }
            }
            catch (Exception ex)
            {
                // NorvoBexException is matched by type name and rethrown with only its message, so
                // it leaves after the finally block without the log or message box. Other
                // exceptions are logged and shown, and the backup folder is passed to
                // TruncateDirPath.
                base.TBContext.FireProcessEnd();
                var type = ex.GetType();
                if (type.Name == "NorvoBexException")
                {
                    throw new NorvoBexException(ex.Message);
                }
                global::TorveRex.Bizlogic.Golobal.Log.Error("生成失败", ex);
                MsgBoxA.ShowError("生成失败:" + ex.Message);
                projectNo = ComFunction.ReplaceFileName(base.TBContext.ProjectFileInfo.CurrentProject.GCBH);
                DirectoryOpi.TruncateDirPath(Application.StartupPath + "\\标书备份\\" + projectNo, false);
            }
            finally
            {
                // Runs after every exit from the try, including the early returns for unit
                // mismatch, a missing key, a short unit name and size warnings.
                RefreshPage();
                HideOpaqueLayer();
            }
            #endregion
        }

        /// <summary>
        /// Rebinds dataGridView1 to a fresh GetListData view and calls SetCurrentStep with it. It
        /// then clears any selection, builds the numbered status text and sizes panel1 to fit. In
        /// DraveTro projects, Column4 is visible only when the recognised pdftype is "99".
        /// </summary>
        protected override void ShowDataView()
        {
            DataView dv = GetListData();
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.DataSource = dv;

            SetCurrentStep(dv);
            // The filter is reset after SetCurrentStep, so the bound grid lists every row.
            dv.RowFilter = "";
            while (this.dataGridView1.SelectedRows.Count > 0) this.dataGridView1.SelectedRows[0].Selected = false;


            #region   这是现在已经增加了
            // FetchHuiYuanInfoDate is parsed only to test it and find its weekday; the label shows
            // the raw string followed by the weekday, which is indexed from Sunday as 0. A failed
            // parse leaves MinValue, which hides the sync link and its label.
            DateTime tempDateTime = new DateTime();
            DateTime.TryParse(base.TBContext.ProjectFileInfo.FetchHuiYuanInfoDate, out tempDateTime);
            lblStatus.Text = "";
            if (tempDateTime != DateTime.MinValue)
            {
                string tmpDateTimeStr = base.TBContext.ProjectFileInfo.FetchHuiYuanInfoDate;
                string[] arrayWeekdays = new string[] { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
                tmpDateTimeStr = tmpDateTimeStr + " " + arrayWeekdays[(int)tempDateTime.DayOfWeek];
                lblStatus.Text += "1、标书中获取的诚信资料时间：" + tmpDateTimeStr + "，请预览标书，确认资料是否正确，如果发现资料信息不同步，请点击\r\n";
                linkSync.Visible = true;
                label1.Visible = true;
            }
            else
            {
                linkSync.Visible = false;
                label1.Visible = false;
            }
            // The memory tip is numbered "1、" when the date paragraph is absent and "2、" when it
            // is present.
            if (string.IsNullOrEmpty(lblStatus.Text))
            {
                lblStatus.Text += "1、";
            }
            else
            {
                lblStatus.Text += "2、";
            }
            lblStatus.Text += "批量转换会占用较高内存资源，建议先保存工程文件，逐个进行文件转换。";

            //开始设置panel1大小
            if (!string.IsNullOrEmpty(lblStatus.Text))
            {
                // panel1 is 75 pixels high when the date paragraph is present and 50 otherwise,
                // following the arithmetic in the comments.
                if (lblStatus.Text.Contains("标书中获取的诚信资料时间"))
                {
                    //25+2*20+10 = 75
                    this.panel1.Height = 75;
                }
                else
                {
                    //20*2+10
                    this.panel1.Height = 50;
                }
            }
            else
            {
                this.panel1.Height = 25;
                this.dataGridView1.Location = new Point(25, 95);
            }
            #endregion


            if (base.TBContext.BasicDB.IsDraveTroProject)
            {
                this.dataGridView1.Columns["Column4"].Visible = base.TBContext.CAContext.GetRecognitionInfo("pdftype").Equals("99");
            }
        }

        /// <summary>
        /// Shows BiaoShuInfoConfirm topmost with the context and the PDF link list. KBYLB and the
        /// three flags are copied back only when the dialog returns OK. All outputs are reset
        /// first, so a refused or cancelled call leaves them false and null. The method also
        /// returns false when no CA mode is selected.
        /// </summary>
        protected override bool ShowConvertFrm(ref bool IsRegistCert, ref DataTable KBYLB, ref bool IsNeedCheckBS, ref bool IsLimitBS, List<string> lstPdfLinks)
        {
            if (global::TorveRex.Bizlogic.TBContext.Instance.IsSelectedEntity == global::TorveRex.Bizlogic.@global.BasicDB.CAModeSelected.NoSelected)
            {
                MsgBoxA.ShowInformation("请先选择证书认证方式！");
                return false;
            }
            IsRegistCert = false;
            IsNeedCheckBS = false;
            IsLimitBS = false;
            KBYLB = null;
            BiaoShuInfoConfirm convertfrm = new BiaoShuInfoConfirm();
            convertfrm.TopMost = true;
            convertfrm.TBContext = base.TBContext;
            convertfrm.lstPdfLinks = lstPdfLinks;
            if (convertfrm.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            KBYLB = convertfrm.KBYLB;
            IsRegistCert = convertfrm.IsRegistCert;
            IsNeedCheckBS = convertfrm.IsNeedCheckBS;
            IsLimitBS = convertfrm.IsLimitBS;
            return true;
        }

        /// <summary>
        /// Verifies an unencrypted tender file. It splits the file through KaiBiaoManage.SeparateBS
        /// into a freshly emptied TemplateTmpKBPath, compares its list data with the tender list,
        /// imports its data into a temporary database, then runs CheckBSExternNCQB or
        /// CheckBSExtern. It returns "" on success and a message on failure; every error inside
        /// becomes a returned message rather than an exception. The temporary database file is
        /// deleted before and after the check.
        /// </summary>
        protected override string CheckBS(string UnJMFile, BiaoShuManage.GenType TBFileType)
        {
            // The file is 123.mdb by default and 123.db3 when IsSpliteQB is set. A failure to
            // delete an old copy is ignored.
            string DbPath = base.TBContext.TemplateTmpPath + "123.mdb";
            try
            {
                if (global::TorveRex.Bizlogic.@global.BasicDB.Instance.IsSpliteQB)
                {
                    DbPath = base.TBContext.TemplateTmpPath + "123.db3";
                }
                FileOpi.Delete(DbPath);
            }
            catch
            {
            }
            base.TBContext.FireInitProcessBar("准备校验标书", 0, 100, ProcessEventArgs.SowType.exactly, false);
            string tempUnTBPath = base.TBContext.TemplateTmpKBPath;
            if (Directory.Exists(tempUnTBPath))
            {
                Directory.Delete(tempUnTBPath, true);
            }
            // ContinueDirectoryNotExists runs with 5 between the delete and the create of the
            // split folder.
            ComFunction.ContinueDirectoryNotExists(tempUnTBPath, 5);
            Directory.CreateDirectory(tempUnTBPath);
            global::TorveRex.Bizlogic.@global.KaiBiaoManage baseOpen = base.TBContext.GetExtType<global::TorveRex.Bizlogic.@global.KaiBiaoManage>(new object[] { base.TBContext });
            string sqlPath;
            string kbInfoPath;
            string sqlKeyPath;
            string kbmsgPath;
            try
            {
                try
                {
                    baseOpen.SeparateBS(UnJMFile, tempUnTBPath, out sqlPath, out kbInfoPath, out sqlKeyPath, out kbmsgPath);

                    #region 关联系检测
                    // For ECONOMIC files, any TBFiles row with FileType 330 requires the split to
                    // have produced sqlPath. Like every split error, the thrown text is logged and
                    // replaced by a generic message in the catch.
                    if (TBFileType == BiaoShuManage.GenType.ECONOMIC)
                    {
                        string sqlStr = "select BinFile,RealName,FileGuid,FileCatalog from TBFiles where FileType=330 ";
                        DataView dv330 = base.TBContext.ProjectFileInfo.ExecuteDataView(sqlStr, null);
                        if (dv330.Count > 0 && !File.Exists(sqlPath))
                        {
                            throw new Exception("标书文件存在问题:投标清单不存在，请重新生成标书！");
                        }
                    }
                    #endregion
                }
                catch (Exception open)
                {
                    global::TorveRex.Bizlogic.Golobal.Log.Error("拆分标书出错", open);
                    throw new Exception("标书文件存在问题!");
                }
                #region 导入清单
                try
                {
                    // The list comparison runs only when XMType and BiaoDuanType are both "1" and
                    // sqlPath exists. Any failure is logged and reported as a problem in the list
                    // file.
                    if (base.TBContext.ProjectFileInfo.CurrentProject.XMType == "1" && base.TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType == "1" && File.Exists(sqlPath))
                    {
                        CheckBSForm csBSFrm = new CheckBSForm();
                        csBSFrm.TBContext = base.TBContext;
                        //从传递过来的标书中解密出招标清单汇总文件，需要读取相关数据然后进行校验  
                        string ZBQDPath = base.TBContext.TemplateTmpPath + "招标工程量清单.xml";
                        // The source is the TBFiles entry of type 911 at the highest ZBDYTimes,
                        // falling back to type 99 when that is null or empty. It is written to
                        // disk and decompressed with DotZLib, then compared with sqlPath.
                        int YearTimes = base.TBContext.ProjectFileInfo.ExecuteToInt("select max(ZBDYTimes) from TBFiles", null);
                        byte[] QDData = base.TBContext.ProjectFileInfo.GetFileByFileType("911", YearTimes);
                        if (QDData == null || QDData.Length == 0)
                        {
                            QDData = base.TBContext.ProjectFileInfo.GetFileByFileType("99", YearTimes);
                        }
                        if (File.Exists(ZBQDPath))
                        {
                            File.Delete(ZBQDPath);
                        }
                        File.WriteAllBytes(ZBQDPath, QDData);
                        string MiZBQDPath = base.TBContext.TemplateTmpPath + "招标解密清单.xml";
                        DelSole.DotZLibCompressor.DotZLib.Decompress(ZBQDPath, MiZBQDPath);
                        csBSFrm.CheckBS(sqlPath, MiZBQDPath, false, true, "", "");
                    }
                }
                catch (Exception sql)
                {
                    global::TorveRex.Bizlogic.Golobal.Log.Error("导入清单出错", sql);
                    throw new Exception("清单文件中存在问题!");
                }
                #endregion
                #region 导入标书
                string Dbpath1 = DbPath;
                try
                {
                    // With QDHandAreaPath set, the data is imported into TBFiledb.db3 and the
                    // duplicate check runs through CheckBSExternNCQB. Otherwise DbPath receives
                    // the import and CheckBSExtern checks it.
                    if (!String.IsNullOrEmpty(base.TBContext.QDHandAreaPath))
                    {
                        Dbpath1 = base.TBContext.TemplateTmpPath + "TBFiledb.db3";
                        baseOpen.ImportBiaoShu(kbInfoPath, sqlKeyPath, Dbpath1);
                    }
                    else
                    {
                        baseOpen.ImportBiaoShu(kbInfoPath, sqlKeyPath, DbPath);
                    }
                }
                catch (Exception sql)
                {
                    global::TorveRex.Bizlogic.Golobal.Log.Error("导入标书出错", sql);
                    throw new Exception("标书文件中存在问题!");
                }
                #endregion
                string result = "";
                if (!String.IsNullOrEmpty(base.TBContext.QDHandAreaPath))
                {
                    result = CheckBSExternNCQB(DbPath);
                }
                else
                {
                    result = CheckBSExtern(DbPath);
                }
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
                else
                {
                    result = "";
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Any message thrown by the stages above is returned as the result. The finally
                // block still closes the bar and deletes DbPath.
                return ex.Message;
            }
            finally
            {
                base.TBContext.FireProcessEnd();
                try
                {
                    if (File.Exists(DbPath))
                    {
                        File.Delete(DbPath);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reads DanWeiGCNo and Bh from QD_TB_QingDan in the file at DBPath, using the Access
        /// provider when the path ends in .mdb and the single-argument constructor otherwise.
        /// Returns a duplicate-number message when two rows share the same pair, and "" otherwise,
        /// including for an empty table.
        /// </summary>
        protected string CheckBSExternNCQB(string DBPath)
        {
            #region 清单校验
            DB tfdb;
            if (DBPath.ToLower().EndsWith(".mdb"))
            {
                tfdb = new DB(DBPath, "AlvorioBZBTB", ProviderType.Access);
            }
            else
            {
                tfdb = new DB(DBPath);
            }
            #region 招标文件的清单和招标文件的标段进行核验
            DataView QDDV = null;
            try
            {
                QDDV = tfdb.ExecuteDataView("select DanWeiGCNo,Bh from QD_TB_QingDan");
            }
            catch (Exception ex)
            {
                // The connection is closed in finally before the rows are examined, so the loop
                // reads the returned DataView, not an open connection.
                throw ex;
            }
            finally
            {
                if (tfdb != null)
                {
                    tfdb.CloseConn();
                }
            }

            Hashtable ht = new Hashtable();
            foreach (DataRowView dr in QDDV)
            {
                // Keys join the two values with "*": rows (1, 01) and (1, 01) collide, while (1,
                // 01) and (10, 1) give different keys.
                string tempstr = dr["DanWeiGcNo"] + "*" + dr["Bh"];
                if (ht.ContainsKey(tempstr))
                {
                    return "清单中存在重复编号";
                }
                ht.Add(tempstr, "");
            }
            #endregion
            #endregion
            return "";
        }

        /// <summary>
        /// 弱化功能：投标文件生成随机报错
        /// </summary>
        /// <returns></returns>
        protected bool WeakenConvertFunctionNew()
        {
            // Returns false unless weakened-function type "12" is present and ExitTimes is below
            // 2. Otherwise Next(1, 4) yields 1, 2 or 3, so one call in three increments ExitTimes,
            // shows an out-of-memory error and calls Environment.Exit(0). pStepConvert_Click calls
            // this after every row.
            if (!base.TBContext.BasicDB.ExistsWeakenedFunctionType("12"))
            {
                return false;
            }

            if (ExitTimes >= 2)
            {
                return false;
            }

            Random random = new Random();
            int chooseCount = random.Next(1, 4);
            if (chooseCount == 1)
            {
                ExitTimes++;
                ZaldaLio.Common.MsgBox.ShowError("内存溢出，请稍后重试。");
                Environment.Exit(0);

                return true;
            }
            return false;
        }
    }
}
