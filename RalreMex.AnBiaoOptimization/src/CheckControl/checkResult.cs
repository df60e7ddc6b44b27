/*
 * Shows check results for a set of document files. On load it asks the external QingBiao.dll,
 * through reflection calls carrying a JSON request, for the item count, the item list and each
 * item's requirement text. It then builds one CheckPoint row per item and starts a background
 * thread that runs the checks. That thread (CheckFormat) can format each file first, then marks
 * every returned result as passed or failed and counts errors; all its UI updates go through
 * helpers that re-enter on the UI thread with Invoke. fileName maps keys to current file paths and
 * is shared by the formatting pass and the export; filePath must be set before the control loads.
 */
using DSkin.DirectUI;
using Alvorio.CommonUI.Forms;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.QB.QingBiaoModel;
using RalreMex.AnBiaoOptimization.Bizlogic;
using RalreMex.AnBiaoOptimization.FormSetDefault;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace RalreMex.AnBiaoOptimization.CheckControl
{
    public partial class checkResult : DSkin.Controls.DSkinUserControl
    {
        /// <summary>
        /// CheckFormat compares each result value returned by the library with this exact string;
        /// any other value, including a different case, counts as an error.
        /// </summary>
        public const string FitTag = "OK";
        /// <summary>
        /// Tags of the rows whose check box is ticked. It is filled only by SetDefaultView(1) and
        /// read by CheckFormat when formatting, so it stays null until the report button is first
        /// clicked.
        /// </summary>
        private List<string> checkedPointLst;
        /// <summary>
        /// 校验文件，String1：文件名，String2：校验程序返回的路径
        /// </summary>
        public Dictionary<string, string> fileName;
        /// <summary>
        /// 总共检查的内容
        /// </summary>
        public string checkCount;
        /// <summary>
        /// 检查出错的数量
        /// </summary>
        public int errorCount;
        /// <summary>
        /// 是否需要进行格式化
        /// </summary>
        public bool IsNeedFormat;

        /// <summary>
        /// Paths sent to the library. They must be assigned before Load runs, because Load and the
        /// report button iterate them. After a formatting pass they are replaced by the paths the
        /// library returns.
        /// </summary>
        public string[] filePath { get; set; }

        //是否进行格式化
        public bool isFormat { get; set; }

        public checkResult()
         {
            InitializeComponent();
            // checkCount is overwritten in Load with the count from the library before any label
            // shows it.
            fileName = new Dictionary<string, string>();
            checkCount = "100";
            errorCount = 0;
            IsNeedFormat = false;
        }
        #region 初始化开始校验
        /// <summary>
        /// 结果界面加载时执行开始校验
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkResult_Load( object sender, EventArgs e)
        {
            // When the area or project type matches, this replaces the designer's default note
            // text before the rest of the view is built.
            SetNote();
            // The license is loaded before any library call that may use the document library.
            Aspose.Words.License license = new Aspose.Words.License();
            license.SetLicense("Aspose.Words.lic");

            // This must run before InitUserControls(0), because the count label and the info text
            // read checkCount.
            checkCount = GetCheckListCount();
            //格式化使用，不需要进行格式化隐藏导出按钮         
            if (this.isFormat)
                panelbtn.Visible = true;
            else
            {
                // Without formatting, the report and export buttons stay hidden for the life of
                // the control.
                panelbtn.Visible = false;
            }
            // State 0 builds the rows. It runs before the thread starts so that SetCheckResult has
            // rows to match against.
            InitUserControls(0);
            // Keys are file names without extension. When two paths such as a\x.doc and b\x.docx
            // give the same name, a numbered suffix keeps each key unique.
            foreach(string item in filePath)
            {
                //将初始文件添加进去
                string key = Path.GetFileNameWithoutExtension(item);
                // For example, a third file named x after x and x(1) tries x(1), which is taken,
                // then x(2), which is used.
                for (int n = 1; fileName.ContainsKey(key); n++)
                {
                    key = Path.GetFileNameWithoutExtension(item) + "(" + n + ")";
                }
                // Values start as the original paths. CheckFormat swaps them for formatted paths,
                // and the export copies whatever they hold at that time.
                fileName.Add(key, item);
            }
            //当点击格式化的时候主线程阻塞,需要用子线程去执行
            new Thread(new ThreadStart(CheckFormat)) { IsBackground = true }.Start();

        }
        #endregion
        /// <summary>
        /// 设置注意，对不同的项目进行设置
        /// </summary>
        private void SetNote()
        {
            //根据不同的地市和不同的清标操作类型（清标、初审）进行控制
            if (GlobalQingBiao.gPro.AreaCode == "4205" ||//宜昌
                GlobalQingBiao.gPro.AreaCode == "4208" ||//荆门
                GlobalQingBiao.gPro.ABTypeCode == "2002")//政府投资类项目
            {
                string other = "";
                if (GlobalQingBiao.gPro.ABTypeCode == "2001")
                {
                    other = "、精装修施工";
                }
                lblNote.Text = "注：报审金额应包含土建施工、安装施工" + other + "、二次装修及简装几部分金额";
            }

        }

        /// <summary>
        /// 格式化
        /// </summary>
        public void CheckFormat()
        {
            // This is false on the first run from Load, so only the checks run. btnOptimize_Click
            // sets it to true before starting a new thread.
            if (IsNeedFormat)
            {
                SetFormatView();
                //格式化后生成的文件路径名重获取
                try
                {
                    
                    List<string> newfile = new List<string>();
                    foreach (string item in filePath)
                    {
                        // The returned string is used directly as the path of the new file for
                        // this input. checkedPointLst must already be filled by SetDefaultView(1).
                        string tempPath = YHWordFormat(item, checkedPointLst.ToArray());//进行格式化并且获取新生成的路径
                        newfile.Add(tempPath);
                        // The direct key lookup only finds the unsuffixed key, such as x. The
                        // value scan below also catches suffixed keys such as x(1) whose stored
                        // path equals this input.
                        if(fileName.ContainsKey(Path.GetFileNameWithoutExtension(item)))
                        {
                            fileName[Path.GetFileNameWithoutExtension(item)] = tempPath;
                        }
                        //修改后的当中有一个是相应的就替换掉
                        if(fileName.ContainsValue(item))
                        {
                            // The keys are copied into a list first so the loop can assign values
                            // by index without walking the dictionary it is changing.
                            List<string> fileKeys = new List<string>(fileName.Keys);
                            for(int i =0;i<fileName.Count;i++)
                            {
                                if(fileName[fileKeys[i]].Equals(item))
                                {
                                    fileName[fileKeys[i]] = tempPath;
                                }
                            }
                        }
                    }
                   
                    //更改被修改的路径
                    this.filePath = newfile.ToArray();
                    
                }
                catch (Exception ex)
                {
                    // On a formatting error the parent form is closed on the UI thread. This
                    // method keeps running afterwards, and its later Invoke calls exit once the
                    // control is disposed.
                    Log.Write2LogFiles("格式化遇到错误!" + ex.Message + Environment.NewLine + ex.StackTrace);
                    ShowMessageForm("格式化遇到错误!" + ex.Message);
                    this.Invoke(new Action(ParentForm.Close));
                }
            }
            
            //格式化完毕进行校验
            SetlblFinish(false);
            try
            {
                // The request carries the current filePath, so after formatting the checks run
                // against the formatted files.
                Dictionary<string, string> checkListResult = GetCheckListResult();
                foreach (string name in checkListResult.Keys)
                {   
                    //根据结果从返回的返回值中寻找
                    string isFit = checkListResult[name];

                    // Results equal to FitTag are marked as passed. Every other value is marked
                    // as an error and counted.
                    if (isFit == FitTag)//当结果为OK的项目设置为对应的完成图标
                    {
                        // Each name is matched to a row by its Tag, so a name with no matching row
                        // changes nothing.
                        this.SetCheckResult(name, true);
                    }
                    else
                    {
                        this.SetCheckResult(name, false);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("校验遇到错误!" + ex.Message + Environment.NewLine + ex.StackTrace);
                ShowMessageForm("校验遇到错误！" + ex.Message);
                this.Invoke(new Action(ParentForm.Close));
            }
            //将校验完成之后的不是OK只是有区别进行状态图标变换的选出来
            SetFinalCheckList();
            SetlblFinish(true);
        }
        #region 线程回调设置状态
        /// <summary>
        /// Delegate shape used to re-enter SetFinalCheckList on the UI thread.
        /// </summary>
        public delegate void SetFinalCheckListDelegate();
        /// <summary>
        /// 校验完成后统一设置各项的状态图标
        /// </summary>
        public void SetFinalCheckList()
        {
            try
            {
                // This is called from the worker thread. Until the control is disposing or
                // disposed, the loop keeps re-checking until the handle exists, then calls itself
                // on the UI thread, where InvokeRequired is false. If the control is already gone,
                // nothing happens.
                if (lbCheckList.InvokeRequired)
                {
                    while (!( base.Disposing || base.IsDisposed))
                    {
                        if (base.IsHandleCreated)//异步获取状态
                        {
                            SetFinalCheckListDelegate d = new SetFinalCheckListDelegate(SetFinalCheckList);
                            this.Invoke(d);
                            break;
                        }
                    }
                }
                else
                {
                    foreach (CheckPoint checkpoint in lbCheckList.Items)
                    {
                        // Rows without a Tag are skipped. File rows always get image 3, and rows
                        // whose result tag was set to Done by SetCheckResult get image 2.
                        if (checkpoint.Tag != null)//当设置tag为File且图标状态为完成的时候
                        {
                            if (checkpoint.Tag.ToString() == "File")
                            {
                                checkpoint.SetImage(3);
                                continue;
                            }
                            if (checkpoint.picResult.Tag.Equals("Done"))
                            {
                                checkpoint.SetImage(2);
                            }
                        }                        
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 导出校验结果
        /// </summary>
        private void btnExport_MouseClick(object sender, MouseEventArgs e)
        {
            // Only left clicks export. The default file name is fixed, with an .xls extension.
            if (e.Button == MouseButtons.Left)
            {
                string exportName = "校验结果";
                if (string.IsNullOrEmpty(exportName))
                {
                    new MessageForm("导出文件名不能为空", 2).ShowDialog(this);
                }
                else
                {
                    SaveFileDialog sfd = new SaveFileDialog();
                    ImportExcel importExcel = new ImportExcel();
                    sfd.FileName = exportName + ".xls";
                    sfd.RestoreDirectory = true;
                    sfd.Filter = "Excel文件(*.xls)|*.xls";
                    try
                    {
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            string savePath = sfd.FileName;
                            if (!string.IsNullOrEmpty(savePath))
                            {
                                // The sheet content comes from GetCheckInfo, which builds one row
                                // of empty cells.
                                importExcel.ImportAll(savePath, GetCheckInfo());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        new MessageForm("导出失败", 2).ShowDialog(this);
                        Log.Write2LogFiles("导出失败!" + ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// 获取导出用的校验信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetCheckInfo()
        {
            // The table is named CheckInfo and has 11 string columns, Column1 to Column11, plus
            // one row of empty strings, all wrapped in a new DataSet.
            DataTable dt = new DataTable();
            dt.TableName = "CheckInfo";
            dt.Columns.Add("Column1", typeof(string));
            dt.Columns.Add("Column2", typeof(string));
            dt.Columns.Add("Column3", typeof(string));
            dt.Columns.Add("Column4", typeof(string));
            dt.Columns.Add("Column5", typeof(string));
            dt.Columns.Add("Column6", typeof(string));
            dt.Columns.Add("Column7", typeof(string));
            dt.Columns.Add("Column8", typeof(string));
            dt.Columns.Add("Column9", typeof(string));
            dt.Columns.Add("Column10", typeof(string));
            dt.Columns.Add("Column11", typeof(string));
            DataRow row = dt.NewRow();
            row["Column1"] = "";
            row["Column2"] = "";
            row["Column3"] = "";
            row["Column4"] = "";
            row["Column5"] = "";
            row["Column6"] = "";
            row["Column7"] = "";
            row["Column8"] = "";
            row["Column9"] = "";
            row["Column10"] = "";
            row["Column11"] = "";
            dt.Rows.Add(row);
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// 生成校验报表，先确认文件未被占用再格式化并重新校验
        /// </summary>
        private void btnOptimize_Click(object sender, EventArgs e)
        {
            // Each file is opened with FileShare.None. The open fails if another process has the
            // file open, or if the file cannot be opened for any other reason, and that counts as
            // locked.
            foreach (string item in filePath)
            {
                bool isLocked = true;
                FileStream fs = null;
                try
                {
                    fs = new FileStream(item, FileMode.Open, FileAccess.Read, FileShare.None);
                    isLocked = false;
                }
                catch
                {
                    new MessageForm(item + "文件正在被占用，请先关闭该文件", 2).ShowDialog(this);
                }
                finally
                {
                    if (fs != null)
                    {
                        // The probe stream is closed at once so that the formatting pass can open
                        // the file.
                        fs.Close();
                    }
                }
                if (isLocked)
                {
                    // Stops at the first locked file: no reset happens and no thread is started.
                    return;
                }
            }
            // The reset must come before the thread starts. It zeroes errorCount, turns Done rows
            // back to gray and rebuilds checkedPointLst, all of which CheckFormat relies on.
            InitUserControls(1);
            IsNeedFormat = true;
            new Thread(new ThreadStart(CheckFormat)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 导出完整文件到选择的文件夹
        /// </summary>
        private void btnExportWord_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            try
            {
                // With errors present, the user must confirm before the folder dialog even
                // appears. Cancelling ends the export.
                if (errorCount > 0 && new ConfirmDialogForm("校验发现错误，确定仍要导出吗？").ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    string folder;
                    // With errors, files go straight into the chosen folder. Without errors, they
                    // go into a subfolder named 优化后文件, which is created if missing.
                    if (errorCount > 0)
                    {
                        folder = fbd.SelectedPath;
                    }
                    else
                    {
                        folder = fbd.SelectedPath + "\\优化后文件";
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }
                    }
                    bool isExists = false;
                    foreach (KeyValuePair<string, string> item in fileName)
                    {
                        // The extension follows the stored path. A value ending in .doc keeps
                        // .doc, and any other value, including .docx, gets .docx; for example key
                        // x(1) with value c:\a\x.doc gives folder\x(1).doc.
                        string target = folder + "\\" + item.Key + ".docx";
                        if (item.Value.EndsWith(".doc"))
                        {
                            target = folder + "\\" + item.Key + ".doc";
                        }
                        if (File.Exists(target))
                        {
                            isExists = true;
                            break;
                        }
                    }
                    // A single existing target is enough to prompt. The wording of the prompt
                    // depends on whether errors were found, and cancelling either one stops the
                    // export before any copy.
                    if (isExists)
                    {
                        if (errorCount == 0 && new ConfirmDialogForm("目标文件夹中已存在同名文件，是否覆盖？").ShowDialog(this) != DialogResult.OK)
                        {
                            return;
                        }
                        if (errorCount > 0 && new ConfirmDialogForm("同名文件将被覆盖，是否继续？").ShowDialog(this) != DialogResult.OK)
                        {
                            return;
                        }
                    }
                    foreach (KeyValuePair<string, string> item in fileName)
                    {
                        string target = folder + "\\" + item.Key + ".docx";
                        if (item.Value.EndsWith(".doc"))
                        {
                            target = folder + "\\" + item.Key + ".doc";
                        }
                        // Overwrite is true, so after confirmation any existing target is
                        // replaced. Files are copied in dictionary order, and an error partway
                        // leaves the earlier copies in place.
                        File.Copy(item.Value, target, true);
                    }
                    new MessageForm("导出成功", 1).ShowDialog(this);
                    // After success, a file explorer window opens on the target folder.
                    new Process { StartInfo = { FileName = "explorer", Arguments = folder } }.Start();
                }
            }
            catch (Exception ex)
            {
                new MessageForm("导出文件失败", 2).ShowDialog(this);
                Log.Write2LogFiles("导出文件失败!" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Delegate shape used to re-enter SetCheckResult with its arguments on the UI thread.
        /// </summary>
        public delegate void SetTxtDelegate(string lbl, bool isFit);
        /// <summary>
        /// 设置单项校验结果
        /// </summary>
        /// <param name="checkName"></param>
        /// <param name="isFit"></param>
        public void SetCheckResult(string checkName, bool isFit = false)
        {
            try
            {
                // Results arrive on the worker thread. Like SetFinalCheckList, this waits for a
                // handle, then re-enters on the UI thread unless the control is disposing or
                // disposed.
                if (lbCheckList.InvokeRequired)
                {
                    while (!(base.Disposing || base.IsDisposed))
                    {
                        if (lbCheckList.IsHandleCreated)
                        {
                            SetTxtDelegate d = new SetTxtDelegate(SetCheckResult);
                            this.Invoke(d, new object[] { checkName, isFit });
                            break;
                        }
                    }
                }
                else
                {
                    foreach (CheckPoint checkpoint in lbCheckList.Items)
                    {
                        // Only rows whose Tag equals checkName are changed. The File check below
                        // can only apply when checkName itself is File.
                        if (checkpoint.Tag == null || checkpoint.Tag.ToString() != checkName)
                        {
                            continue;
                        }
                        if (checkpoint.Tag.ToString() == "File")
                        {
                            checkpoint.SetImage(3);
                            continue;
                        }
                        if (isFit)
                        {
                            checkpoint.SetImage(2);
                            continue;
                        }
                        // Failed rows get image 1. The count goes up only on a gray-to-Done
                        // change, so a repeated failure for the same row in one run is counted
                        // once; SetDefaultView(1) turns Done back to gray for the next run.
                        checkpoint.SetImage(1);
                        if (checkpoint.picResult.Tag.Equals("gray"))
                        {
                            checkpoint.picResult.Tag = "Done";
                            errorCount++;
                            // For example, with checkCount 20 and a third error, this reads
                            // 共核验20项内容，发现3项错误.
                            lblCheckInfo.Text = "共核验" + checkCount + "项内容，发现" + errorCount + "项错误";
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Delegate shape used to re-enter SetlblFinish on the UI thread.
        /// </summary>
        public delegate void SetFinishDelegate(bool isFinish);
        /// <summary>
        /// 完成线程设置
        /// </summary>
        /// <param name="isFinish"></param>
        public void SetlblFinish(bool isFinish)
        {
            try
            {
                if (this.lblFinish.InvokeRequired)
                {
                    while (!(this.Disposing || this.IsDisposed))
                    {
                        if (this.IsHandleCreated)
                        {
                            SetFinishDelegate d = new SetFinishDelegate(SetlblFinish);
                            this.Invoke(d, new object[] { isFinish });
                            break;
                        }
                    }
                }
                else
                {
                    // true is passed once results are applied, and false while checks are still
                    // running.
                    if (isFinish)
                    {
                        this.lblFinish.Text = "校验完成";

                    }
                    else
                    {
                        this.lblFinish.Text = "校验进行中...";
                    }
                }
                // Shows the buttons and the summary only when isFinish is true. With false, both
                // buttons are hidden while work is in progress.
                SetBtnView(isFinish);//设置状态文本
            }
            catch { }
        }

        //格式化的时候进行的设置
        public delegate void SetFormatDelegate();
        /// <summary>
        /// 格式化状态设置
        /// </summary>
        public void SetFormatView()
        {
            // Called at the start of a formatting pass to show the formatting status and hide the
            // buttons until the checks finish.
            try
            {
                if (this.lblFinish.InvokeRequired)
                {
                    while (!(this.Disposing || this.IsDisposed))
                    {
                        if (this.IsHandleCreated)
                        {
                            SetFormatDelegate d = new SetFormatDelegate (SetFormatView);
                            this.Invoke(d);
                            break;
                        }
                    }
                }
                else
                {
                    lblFinish.Text = "文件格式化中...";
                    lblCheckInfo.Text = "待格式化完毕后,点击\"开始校验\"进入校验程序";
                }
                SetBtnView(false);//设置状态文本
            }
            catch { }
        }

        /// <summary>
        /// 按钮及提示状态设置
        /// </summary>
        /// <param name="enabled"></param>
        private void SetBtnView(bool enabled)
        {
            // Both buttons show only at the end of a run. The report button is hidden again below
            // when no errors were found.
            btnOptimize.Visible = enabled;
            btnExportWord.Visible = enabled;
            if (enabled)
            {
                if (errorCount > 0)
                {
                    picSearch.Image = RalreMex.AnBiaoOptimization.Properties.Resources.warning;
                    // The word 大量 is added when there are 10 or more errors. For example, 12
                    // errors shows it and 3 does not.
                    lblCheckInfo.Text = "恭喜优化校验完毕，★发现" + (errorCount >= 10 ? "大量" : "") + "错误，请进行修改★";
                    lblErrorCount.Text = errorCount.ToString();
                }
                else
                {
                    picSearch.Image = RalreMex.AnBiaoOptimization.Properties.Resources.finish;
                    lblCheckInfo.Text = "恭喜优化校验完毕，未发现错误，请直接完成。";
                    btnOptimize.Visible = false;
                }
                
            }
        }
        #endregion

        /// <summary>
        /// Delegate shape used to show an error message on the UI thread.
        /// </summary>
        public delegate void SetMessageFormDelegate(string msg);
        /// <summary>
        /// 消息栏弹窗
        /// 用于在子线程当中反馈错误信息
        /// </summary>
        /// <param name="msg"></param>
        public void ShowMessageForm(string msg)
        {
            try
            {
                // Lets the worker thread's catch blocks show a modal message owned by this
                // control. If the control is already disposed, no message is shown.
                if (this.InvokeRequired)
                {
                    while (!(this.Disposing || this.IsDisposed))
                    {
                        
                        if (this.IsHandleCreated)
                        {
                            SetMessageFormDelegate d = new SetMessageFormDelegate(ShowMessageForm);
                            this.Invoke(d, new object[] { msg });
                            break;
                        }
                    }
                }
                else
                {
                    MessageForm mf = new MessageForm(msg, 2);
                    mf.ShowDialog(this);
                }
            } 
            catch 
            {
                
            }
            
        }

        /// <summary>
        /// 表格初始化 ，初始化按钮的设置和结果界面的设置
        /// </summary>
        /// <param name="state">文件状态，0为初始化，1为运行</param>
        public void SetDefaultView(int state)
        {
            //初始化,用于进入界面的设置
            if (state == 0)
            {
                // checkCount is the string returned by the library, shown as is. For example, "7"
                // gives (7项).
                lblCount.Text = "(" + checkCount + "项)";
                lblCheckInfo.Text = "请核验" + checkCount + "项内容是否正确";
                lbCheckList.InnerScrollBar.ShowArrow = false;
                lbCheckList.InnerScrollBar.Width = 8;
                lbCheckList.InnerScrollBar.BackColor = Color.Transparent;
                lbCheckList.InnerScrollBar.Fillet = true;
                lbCheckList.InnerScrollBar.ScrollBarNormalColor = Color.FromArgb(232, 232, 236);
                lbCheckList.InnerScrollBar.ScrollBarHoverColor = Color.FromArgb(72, 137, 254);
                lbCheckList.InnerScrollBar.ScrollBarPressColor = Color.FromArgb(72, 137, 254);
                //用于间隔
                bool drawFlag = true;
                //设定初始图片
                Dictionary<string, string> dictPoints = GetCheckList();
                // Every row gets the whole requirement dictionary. Each dictPoints key becomes the
                // row's tag, which result names are matched against, and each value becomes its
                // shown name.
                Dictionary<string, string> dictRequirement = GetCheckListRequirement();

                foreach (KeyValuePair<string, string> item in dictPoints)
                {
                    CheckPoint checkpoint = new CheckPoint(dictRequirement);//添加校验要求
                    checkpoint.CheckName = item.Value;
                    checkpoint.CheckTag = item.Key;
                    checkpoint.Dock = DockStyle.Top;
                    // drawFlag alternates from true, so rows 1, 3, 5 get the shaded background and
                    // rows 2, 4 do not.
                    checkpoint.isDrawPanelBackColor = drawFlag;//用于进行间隔选染
                    checkpoint.Init();
                    lbCheckList.Items.Add(checkpoint);
                    drawFlag = !drawFlag;
                }
            }
            if (state == 1)
            {
                // State 1 resets the run: it clears the error count and label, restores the search
                // icon, and rebuilds the list of ticked tags.
                errorCount = 0;
                lblErrorCount.Text = "";
                lblCheckInfo.Text = "请核验" + checkCount + "项内容是否正确";
                picSearch.Image = RalreMex.AnBiaoOptimization.Properties.Resources.search;
                checkedPointLst = new List<string>();
                //记录已勾选的项目
                foreach (CheckPoint checkpoint in lbCheckList.Items)
                {
                    // The tags are cast to string, so these rows must carry string tags; File rows
                    // keep image 3 and are never added to the ticked list.
                    if (((System.String)checkpoint.Tag).ToString() == "File")
                    {
                        checkpoint.SetImage(3);
                        continue;
                    }

                    if (checkpoint.cbPoint.Checked)
                    {
                        this.checkedPointLst.Add(((System.String)checkpoint.Tag).ToString());
                    }

                    // Rows counted as errors last run go back to gray with image 0, which lets
                    // SetCheckResult count them again in the next run.
                    if (((System.String)checkpoint.picResult.Tag).ToString().Equals("Done"))
                    {
                        checkpoint.picResult.Tag = "gray";
                        checkpoint.SetImage(0);
                        continue;
                    }

                    if (((System.String)checkpoint.picResult.Tag).ToString().Equals("gray"))
                    {
                        //如果原来为灰色则直接为灰色
                        checkpoint.SetImage(0);
                    }
                }
            }
            
        }

        /// <summary>
        /// Delegate shape used to re-enter InitUserControls on the UI thread.
        /// </summary>
        public delegate void InitUserControlsCallBack(int state);
        /// <summary>
        /// 解决子线程中操作主线程显示不全问题
        /// </summary>
        /// <param name="state"></param>
        private void InitUserControls(int state)
        {
            // On the UI thread, as in Load and the button click, SetDefaultView runs directly.
            // From another thread, it waits for a handle and then invokes.
            if (this.InvokeRequired)
            {
                while (!(this.Disposing || this.IsDisposed))
                {
                    if (this.IsHandleCreated)
                    {
                        InitUserControlsCallBack cb = new InitUserControlsCallBack(InitUserControls);
                        this.Invoke(cb, new object[] { state });
                        break;
                    }
                }
            }
            else
            {
                SetDefaultView(state);
            }
        }
        /// <summary>
        /// 获取检查项个数
        /// </summary>
        /// <returns></returns>
        public string GetCheckListCount()
        {

            // Sends a checkCount request with the user's unit name and the chosen format file
            // path. The string returned by QingBiao.dll becomes checkCount without parsing.
            ReflectionFunction f = new ReflectionFunction();
            AnBiaoJson ajs = new AnBiaoJson();
            ajs.MethodName = "checkCount";
            ajs.XiaQuCode = "";
            ajs.DQArea = "";
            ajs.DanWeiName = GlobalQingBiao.gPro.DWName;
            ajs.anbiaoFormatPath = ChooseFormatTxtPath();
            string json = JsonConvert.SerializeObject(ajs);
            string count = f.GetInvokeMethod(@GlobalStatic.CHECKDLLFUNCTIONPATH + "QingBiao.dll", "Aspose.ReflactDll.MainEntry", json);
            return count;
        }

        /// <summary>
        /// 获取检查的项目
        /// </summary>
        /// <returns></returns>
        public Dictionary<string,string> GetCheckList()
        {
            // A checkTags request. The returned dictionary drives the rows: each key is the tag
            // that results are matched against, and each value is the shown name.
            ReflectionFunction f = new ReflectionFunction();
            AnBiaoJson ajs = new AnBiaoJson();
            ajs.MethodName = "checkTags";
            ajs.XiaQuCode = "";
            ajs.DQArea = "";
            ajs.DanWeiName = GlobalQingBiao.gPro.DWName;
            ajs.anbiaoFormatPath = ChooseFormatTxtPath();
            string json = JsonConvert.SerializeObject(ajs);
            Dictionary<string, string> dict =  f.GetInvokeMethod_List(@GlobalStatic.CHECKDLLFUNCTIONPATH + "QingBiao.dll", "Aspose.ReflactDll.MainEntry", json);
            return dict;
        }
        /// <summary>
        /// 对校验项目的规则
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetCheckListRequirement()
        {
            // A checkTagShow request. The returned dictionary is handed to every CheckPoint row as
            // its requirement text.
            ReflectionFunction f = new ReflectionFunction();
            AnBiaoJson ajs = new AnBiaoJson();
            ajs.MethodName = "checkTagShow";
            ajs.XiaQuCode = "";
            ajs.DQArea = "";
            ajs.DanWeiName = GlobalQingBiao.gPro.DWName;
            ajs.anbiaoFormatPath = ChooseFormatTxtPath();
            string json = JsonConvert.SerializeObject(ajs);
            Dictionary<string, string> dict = f.GetInvokeMethod_List(@GlobalStatic.CHECKDLLFUNCTIONPATH + "QingBiao.dll", "Aspose.ReflactDll.MainEntry", json);
            return dict;

        }
        /// <summary>
        /// 获取检查项目结果
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetCheckListResult()
        {
            // A checkTagResult request that also carries filePath. It returns item names mapped to
            // result strings, which CheckFormat compares with FitTag.
            ReflectionFunction f = new ReflectionFunction();
            AnBiaoJson ajs = new AnBiaoJson();
            ajs.MethodName = "checkTagResult";
            ajs.XiaQuCode = "";
            ajs.DQArea = "";
            ajs.filePath = filePath;
            ajs.DanWeiName = GlobalQingBiao.gPro.DWName;
            ajs.anbiaoFormatPath = ChooseFormatTxtPath();
            string json = JsonConvert.SerializeObject(ajs);
            Dictionary<string, string> dict = f.GetInvokeMethod_List(@GlobalStatic.CHECKDLLFUNCTIONPATH + "QingBiao.dll", "Aspose.ReflactDll.MainEntry", json);
            return dict;
        }
        /// <summary>
        /// 格式化文件
        /// </summary>
        /// <param name="file">文件路径</param>
        /// <param name="checkedPointGroup">选中项</param>
        /// <returns></returns>
        public string YHWordFormat(string file, string[] checkedPointGroup = null)
        {
            // A YHWordFormat request for one file. The returned string is treated by CheckFormat
            // as the path of the formatted file.
            ReflectionFunction f = new ReflectionFunction();
            AnBiaoJson ajs = new AnBiaoJson();
            ajs.MethodName = "YHWordFormat";
            ajs.XiaQuCode = "";
            ajs.DQArea = "";
            ajs.file = file;
            ajs.DanWeiName = GlobalQingBiao.gPro.DWName;
            // An empty or null list of ticked items is sent as null, so the request never carries
            // an empty array.
            ajs.CheckedPoint = (checkedPointGroup == null || checkedPointGroup.Length == 0) ? null : checkedPointGroup;
            ajs.anbiaoFormatPath = ChooseFormatTxtPath();
            string json = JsonConvert.SerializeObject(ajs);
            string isSave = f.GetInvokeMethod(@GlobalStatic.CHECKDLLFUNCTIONPATH + "QingBiao.dll", "Aspose.ReflactDll.MainEntry", json);
            return isSave;
        }


        /// <summary>
        /// Every library request includes this path. A project of type 2002 always uses
        /// Config\govAnbiaoFormat.txt. Any other type uses the area code as a prefix, so area 4205
        /// gives Config\4205anbiaoFormat.txt under the startup folder.
        /// </summary>
        public string ChooseFormatTxtPath()
        {
            string currentAppCode = GlobalQingBiao.gPro.AreaCode;
            string txtPath;
            //如果为政府投资类则单独判断
            if (GlobalQingBiao.gPro.ABTypeCode == "2002")
            {
                txtPath = Application.StartupPath + @"\Config\govAnbiaoFormat.txt";
            }
            else
            {
                //选择不同地市的文件规则
                txtPath = Application.StartupPath + @"\Config\" + currentAppCode + @"anbiaoFormat.txt";
            }
            return txtPath;
        }

        /// <summary>
        /// 打开建发小区
        /// </summary>
        private void picKFXQ_MouseClick(object sender, MouseEventArgs e)
        {
            // Only left clicks open the link.
            if (e.Button == MouseButtons.Left)
            {
                CallWebBrowserRun(@"http://presale.example/");
            }
        }

        /// <summary>
        /// Tries three launch methods in order and stops at the first that starts without throwing:
        /// a browser by executable name, a browser executable under Program Files, and finally the
        /// URL itself through the shell.
        /// </summary>
        private void CallWebBrowserRun( string fileUrl)
        {
            try
            {
                new Process { StartInfo = { FileName = "IExplore", Arguments = fileUrl } }.Start();
                return;
            }
            catch
            {
            }
            try
            {
                string chromePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Google\Chrome\Application\chrome.exe");
                System.Diagnostics.Process.Start(chromePath, fileUrl);
                return;
            }
            catch
            {
            }
            try
            {
                new Process { StartInfo = { FileName = fileUrl } }.Start();
                return;
            }
            catch
            {
                // A message appears only when all three tries fail. It is shown without an owner
                // and without blocking.
                new MessageForm("未能使用系统预设浏览器打开链接", 2).Show();
                return;
            }
        }
    }
}
