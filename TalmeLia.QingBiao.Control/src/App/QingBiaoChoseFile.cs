/*
 * Lets the user pick up to three files, checks them, and starts the processing run. On load, the
 * area's entry in the global configuration list becomes qbInfo, and its suffix fields drive the
 * file-dialog filters built by GetFilterName. Each browse handler stores the chosen path in a
 * field and shows it in a label. The start handler checks those fields, compares the dongle's unit
 * name with the unit names inside the tbFilePath file, hides the form, prepares the files and
 * opens QingBiaoProcess modally with this form as owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DSkin.Forms;
using Alvorio.CommonUI.Forms;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.QB.AnBiaoBizlogic;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using ElnoLia;
using System.Configuration;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.ZLGLSenDog5;

namespace TalmeLia.QingBiao.Control.App
{
    public partial class QingBiaoChoseFile : DSkinForm
    {
        /// <summary>
        /// Used as a URL prefix: the mismatch path appends "type=dwerror" to it and opens the
        /// result.
        /// </summary>
        private string _mainUrl = ConfigurationManager.AppSettings["QMain"];

        /// <summary>
        /// Matched against each configuration entry's AreaCode on load, and also passed on to
        /// QingBiaoProcess.
        /// </summary>
        string areaCode = ConfigurationManager.AppSettings["AreaCode"];
        /// <summary>
        /// The start handler expects the tbFilePath extension to equal "." + this value + "x",
        /// compared case-insensitively, before it splits the file into parts.
        /// </summary>
        string fileFilter = ConfigurationManager.AppSettings["ZBFilter"];

        /// <summary>
        /// Nothing here assigns this field; it is passed unchanged to QingBiaoProcess.
        /// </summary>
        public DSkinForm baseForm;

        /// <summary>
        /// An empty string means the file is not chosen yet; the start handler rejects empty zb and
        /// tb paths, but the kzj path may stay empty.
        /// </summary>
        string zbFilePath = "";
        string tbFilePath = "";
        string kzjFilePath = "";
        public QingBiaoInfo qbInfo;

        public QingBiaoChoseFile()
        {
            InitializeComponent();
            // Gives the browse handlers a non-null object even when the load handler finds the
            // configuration list empty and keeps this default.
            qbInfo = new QingBiaoInfo();
        }

        /// <summary>
        /// The dongle key is set up first. The first entry whose AreaCode matches is taken; if none
        /// matches, the form closes. If the list is empty, only a message is shown and the form
        /// stays open with the default qbInfo.
        /// </summary>
        private void QingBiaoChoseFile_Load(object sender, EventArgs e)
        {
            //初始化加密锁
            Sense5.GetSense5Key(null);

            //取值条件赋予
            if (GlobalQingBiao.gInfo.listQingBiaoInfo.Count > 0)
            {
                qbInfo = GlobalQingBiao.gInfo.listQingBiaoInfo.Where(s => s.AreaCode == areaCode)
                    .FirstOrDefault();
                if (qbInfo == null)
                {
                    new MessageForm("该地区该业务对应的清标配置信息为空！", 2).ShowDialog();
                    this.Close();
                    return;
                }
                // Runs only after a matching entry was found.
                GlobalQingBiao.InitQBProInfo(qbInfo);
            }
            else
            {
                new MessageForm("全局配置对象中的清标配置信息为空！", 2).ShowDialog();
            }
        }

        private void btnZBScan_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Both suffix lists become one filter; for example ZBSuffix "a,b" and ZBFileSuffix
                // "c" give "*.a;*.b;*.c". An empty ZBFileSuffix adds nothing.
                string filterStr = GetFilterName(qbInfo.ZBSuffix) +
                    (string.IsNullOrEmpty(qbInfo.ZBFileSuffix) ? "" : (";" + GetFilterName(qbInfo.ZBFileSuffix)));
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Multiselect = false;
                fileDialog.Title = "请选择投标文件";
                // WinForms filters take "description|patterns", so the pattern list appears twice,
                // once visible in the description.
                fileDialog.Filter = "标书(" + filterStr + ")|" + filterStr;
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    zbFilePath = fileDialog.FileName;
                    txtZBFilePath.Text = fileDialog.FileName;

                    // The path label truncates with an ellipsis, so the tooltip shows the full
                    // path.
                    dSkinToolTip.SetToolTip(txtZBFilePath, txtZBFilePath.Text);
                }
            }
        }

        private void btnTBScan_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The two lists are joined with a comma before one call, so a suffix that appears
                // in both lists is kept once.
                string filterStr = GetFilterName(qbInfo.TBSuffix + "," + qbInfo.UnencryptedTBFileSuffix);
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Multiselect = false;
                fileDialog.Title = "请选择招标文件";
                fileDialog.Filter = "标书(" + filterStr + ")|" + filterStr;
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    tbFilePath = fileDialog.FileName;
                    txtTBFilePath.Text = fileDialog.FileName;
                    dSkinToolTip.SetToolTip(txtTBFilePath, txtTBFilePath.Text);
                }
            }

        }

        private void btnKZJScan_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                string filterStr = GetFilterName(qbInfo.KZJSuffix);
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Multiselect = false;
                fileDialog.Title = "请选择控制价文件";
                fileDialog.Filter = "标书(" + filterStr + ")|" + filterStr;
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    kzjFilePath = fileDialog.FileName;
                    txtKZJFilePath.Text = fileDialog.FileName;

                    dSkinToolTip.SetToolTip(txtKZJFilePath, txtKZJFilePath.Text);
                }
            }

        }

        /// <summary>
        /// Checks run in order and stop at the first failure: both paths set, both files exist,
        /// dongle unit name readable, unit names match. Only then does any file processing start.
        /// </summary>
        private void btnQB_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                try
                {
                    //校验投标文件,判断投标文件是否均存在并符合规范
                    if (string.IsNullOrEmpty(zbFilePath))
                    {
                        new MessageForm("投标文件不能为空！", 2).ShowDialog();
                        return;
                    }
                    if (string.IsNullOrEmpty(tbFilePath))
                    {
                        new MessageForm("招标文件不能为空！", 2).ShowDialog();
                        return;
                    }
                    if (!System.IO.File.Exists(zbFilePath))
                    {
                        new MessageForm("投标文件不存在！", 2).ShowDialog();
                        return;
                    }
                    //校验招标文件:判断招标文件文件是否均存在并符合规范
                    if (string.IsNullOrEmpty(tbFilePath) || !System.IO.File.Exists(tbFilePath))
                    {
                        new MessageForm("招标文件不存在！", 2).ShowDialog();
                        return;
                    }
                    //读取加密狗中的单位名称
                    string tbdw = ReadDWName();
                    if (string.IsNullOrEmpty(tbdw))
                    {
                        return;
                    }

                    //校验加密锁单位名称与招标文件中的单位名称是否一致
                    Alvorio.QB.AnBiaoBizlogic.Common common = new Alvorio.QB.AnBiaoBizlogic.Common();
                    string qddw = "";
                    string bzdw = "";
                    bool isSameDW = true;
                    string tbExtension = System.IO.Path.GetExtension(tbFilePath);
                    // For the split format, both the unit names inside the file must match the
                    // dongle name once each is passed through FormatDanWeiName. For ".xml", only
                    // the list's unit name is checked. Any other extension leaves isSameDW true,
                    // so no check is made.
                    if (tbExtension.ToLower().Equals("." + fileFilter.ToLower() + "x"))
                    {
                        dynamic separateInfo = new QBFileDecompressHelper().SeparateTB(tbFilePath, AppDomain.CurrentDomain.BaseDirectory + "Tmp\\SeparateTB\\");
                        bzdw = common.GetTBBZDW(separateInfo.BZFilePath);
                        qddw = common.GetTBQDDW(separateInfo.QDFilePath);
                        isSameDW = QingBiaoCommonHelper.FormatDanWeiName(bzdw).Equals(QingBiaoCommonHelper.FormatDanWeiName(tbdw))
                            && QingBiaoCommonHelper.FormatDanWeiName(qddw).Equals(QingBiaoCommonHelper.FormatDanWeiName(tbdw));
                    }
                    else if (tbExtension.ToLower().Equals(".xml"))
                    {
                        qddw = common.GetTBQDDW(tbFilePath);
                        isSameDW = QingBiaoCommonHelper.FormatDanWeiName(qddw).Equals(QingBiaoCommonHelper.FormatDanWeiName(tbdw));
                    }
                    if (!isSameDW)
                    {
                        // bzdw stays empty for ".xml" files, so it shows as blank in this log
                        // line.
                        Log.Write2LogFiles("单位名称不一致，加密锁单位：" + tbdw + "，编制单位：" + bzdw + "，清单单位：" + qddw);
                        new MessageForm("加密锁单位与招标文件单位不一致，无法清标！", 2).ShowDialog(this);
                        QingBiaoCommonHelper.CallWebBrowserRun(_mainUrl + "type=dwerror");
                        return;
                    }
                    // The form stays hidden while QingBiaoProcess runs; the catch block shows it
                    // again if anything throws.
                    this.Hide();

                    //校验投标文件：投标书是否由工程业务系统生成
                    ZBFileInfo zbFileInfo = new ZBFileInfo();
                    // Each run gets its own temporary folder under the startup path, named with a
                    // new GUID.
                    zbFileInfo.tmpPath = Application.StartupPath + "/Tmp/" + Guid.NewGuid();
                    DirectoryOpi.Exists(zbFileInfo.tmpPath, true);
                    string zbFileUncryptPath = zbFilePath;
                    // ".ecoxml" files are replaced by the file GetEcoXml returns, which must have
                    // a "BidDocument" root element. Any other extension is passed on with its
                    // original path.
                    if (zbFilePath.ToLower().EndsWith(".ecoxml"))//ecoxml文件
                    {
                        zbFileUncryptPath = zbFileInfo.GetEcoXml(zbFilePath);
                        byte[] buffer = System.IO.File.ReadAllBytes(zbFileUncryptPath);
                        System.IO.MemoryStream dataStream = new System.IO.MemoryStream(buffer);
                        System.Xml.XmlDocument _doc = new System.Xml.XmlDocument();
                        // With no resolver, the loader does not fetch external resources the
                        // document refers to.
                        _doc.XmlResolver = null;
                        _doc.Load(dataStream);
                        System.Xml.XmlNode eleRoot = _doc.SelectSingleNode("BidDocument");
                        dataStream.Close();
                        if (eleRoot == null)
                        {
                            new MessageForm("投标文件解析失败！不支持的投标文件", 2).ShowDialog();
                            return;
                        }
                    }

                    //校验控制价文件：判断控制价文件文件是否均存在并符合规范
                    if (!string.IsNullOrEmpty(kzjFilePath) && kzjFilePath.ToLower().EndsWith(".kzj"))
                    {
                        kzjFilePath = new KzjOperate().SeparateBDFile(kzjFilePath, "提交控制价工程.gcz");
                    }

                    QingBiaoProcess qb = new QingBiaoProcess(tbFilePath, zbFileUncryptPath, areaCode, this, baseForm, "0", kzjFilePath);
                    qb.ShowDialog(this);
                }
                catch (Exception ex)
                {
                    // Failures are written to the log, the form is shown again and the user sees a message.
                    Log.Write2LogFiles("异常错误:" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                    this.Show();
                    new MessageForm("异常错误:" + ex.Message, 2).ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// 获取文件选择框的文件类型过滤器字符串
        /// </summary>
        /// <param name="suffixStr"></param>
        /// <returns></returns>
        private string GetFilterName(string suffixStr)
        {
            List<string> suffixes = new List<string>();
            // Union against an empty list drops repeated entries and keeps the order in which each
            // first appears. A null suffixStr throws at Split.
            suffixes = suffixes.Union(suffixStr.Split(',')).ToList<string>();
            // Duplicate suffixes are merged and each one becomes a "*." pattern. For example,
            // "a,b,a" gives "*.a;*.b". A lone empty suffix gives an empty filter instead of "*.".
            string filterName = suffixes.Count == 1 && suffixes.Single() == "" ? "" : string.Join(";", suffixes.Select(d => "*." + d));
            return filterName;
        }

        private void lblClose_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Global processing state is reset before the form closes.
                GlobalQingBiao.InitQB();
                this.Close();
            }
        }

        private string ReadDWName()
        {
            string dwName = "";
            // Any nonzero result counts as failure; the code is logged and an empty name is
            // returned, which the caller treats as the signal to abort.
            uint result = Sense5.GetDWName(ref dwName);
            if (result != 0)
            {
                Log.Write2LogFiles("获取加密锁单位名称发生错误，错误码：" + result);
                new MessageForm("获取加密锁单位名称发生错误，请检查是否插入加密锁！", 2).ShowDialog((IWin32Window)this);
                return "";
            }
            return dwName;
        }
    }
}
