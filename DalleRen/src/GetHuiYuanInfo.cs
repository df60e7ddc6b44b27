/*
 * Lets the user pick an identity type, then downloads a company's credential data as XML from a
 * web service and rewrites the matching rows of the local project database section by section.
 * OnPrepareOpen and the Load handler first read a certificate serial, hardware key ID or dongle
 * number into CertSN or BiaoShuDogNum. Load then asks the service which identity codes apply and
 * shows one radio button per code in panUserList. The OK button runs Do, which hashes the
 * credentials into a token, fetches the XML and calls one Qy*Info method per section. Each section
 * method, when its section is present, deletes and reinserts its table's rows for the current unit
 * while carrying over the user's earlier IsChoose selections. Progress is reported through
 * TBContext_DoProcess, and reaching 100 closes the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Data;
using System.Diagnostics;
using TorveRex;
using TorveRex.Bizlogic;
using ZaldaLio.Common;
using Alvorio.Data;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.@global;



namespace DalleRen
{
    public partial class GetHuiYuanInfo : BaseForm
    {
        /// <summary>
        /// Checked in FormClosing: when it holds a thread that is still running, that thread is
        /// aborted before the form closes.
        /// </summary>
        private Thread thd;
        /// <summary>
        /// Key reader created in the Load handler only when the epass1000 reader returns no serial.
        /// </summary>
        private SoftKeyPWD ytsoftkey;
        /// <summary>
        /// FindPort fills this through ref with the location of the key it found, and GetID then
        /// reads from that location; being static, the value is shared by every instance of this
        /// form.
        /// </summary>
        public static string KeyPath;

        /// <summary>
        /// Identity codes exchanged with the web service. Load casts each returned code to this
        /// enum and uses the member name as the radio-button label, while the button's Tag keeps
        /// the raw code string that Do sends back to the service and stores in danwetype.
        /// </summary>
        public enum Sys_DanWeiType
        {
            自然人 = 7,
            建设单位 = 11,
            采购单位 = 12,

            施工单位 = 13,
            监理单位 = 14,
            勘察单位 = 15,
            设计单位 = 16,
            供应商 = 17,
            招标代理 = 18,
            项目管理 = 19,
            园林单位 = 20,
            政府采购代理 = 21,
            拍卖代理 = 33,
            咨询 = 42,
            单位A = 51, 
            单位B = 52,
            土地拍卖 = 44,
            房建及市政施工单位 = 131,
            交通施工单位 = 132,
            水利施工单位 = 133,
            专家 = 59,
            投标人 = 81,
        }

        /// <summary>
        /// Credential values shared by OnPrepareOpen, Load, Do and GetExtProjectInfor: they are
        /// concatenated into the MD5 token and also passed as separate web-service arguments. An
        /// empty value adds nothing to the token text.
        /// </summary>
        protected string CertSN = "";
        protected string LoginID = "";
        protected string BiaoShuDogNum = "";
        
        /// <summary>
        /// The default skin style is applied after InitializeComponent because the two buttons are
        /// only created there.
        /// </summary>
        public GetHuiYuanInfo()
        {
            InitializeComponent();
            btnOk.SetDefaultStyle();
            btnClose.SetDefaultStyle();
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal built by string
        /// concatenation, e.g. a'b becomes a''b. A null input comes back as null, which
        /// concatenates as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs the pre-open checks and returns false to keep the form from opening. It first asks
        /// before overwriting existing QyXinYongList data, then validates credentials according to
        /// the IsNeedCADogNum setting.
        /// </summary>
        public override bool OnPrepareOpen()
        {
            try
            {


                // Any row in QyXinYongList means an earlier download exists; declining the
                // question cancels the open.
                if (this.TBContext.ProjectFileInfo.ExecuteToInt("select count(*) from QyXinYongList") > 0)
                {
                    if (!MsgBox.ShowQuestionYesNo("企业信息已经获取，是否重新获取？"))
                    {
                        return false;
                    }
                }

                // IsNeedCADogNum selects the credential source: "1" reads a CA certificate serial
                // into CertSN and "3" reads a dongle number into BiaoShuDogNum, while "0", "2",
                // "4" and any other value pass without a check here.
                if (TBContext.BasicDB.IsNeedCADogNum != "0")
                {
                    if (TBContext.BasicDB.IsNeedCADogNum == "1")
                    {
                        // The proxy reports failure through ErrorInfo, so that field is tested
                        // before CertSN is read.
                        CaCerInfo caCerInfo = new ZtbCaExternalProxy().GetCertInfo(TBContext.BasicDB.Bid_CAType,
                            TBContext.BasicDB.Bid_KeyType, "GetCertSN", (Dictionary<string, string>)null);
                        if (!string.IsNullOrEmpty(caCerInfo.ErrorInfo))
                        {
                            MsgBox.ShowError(caCerInfo.ErrorInfo);
                            return false;
                        }
                        CertSN = caCerInfo.CertSN;

                        // A call without an error text can still return an empty serial, which is
                        // treated as no certificate present.
                        if (string.IsNullOrEmpty(CertSN))
                        {
                            MsgBox.ShowWarning("请确认插入CA数字证书，如再不行，请重新插拔一下！");
                            return false;
                        }
                    }
                    else if (TBContext.BasicDB.IsNeedCADogNum == "2")
                    {
                    }
                    else if (TBContext.BasicDB.IsNeedCADogNum == "3")
                    {
                        // This number later selects the download endpoint in Do, where
                        // IsNeedCADogNum "3" calls GetAllQyInfoByBiaoShuDogNum with it instead of
                        // sending CertSN.
                        BiaoShuDogNum = Sense4.GetDogNum();
                        if (string.IsNullOrEmpty(BiaoShuDogNum))
                        {
                            MsgBox.ShowWarning("请插上白锁");
                            return false;
                        }
                    }
                    else if (TBContext.BasicDB.IsNeedCADogNum == "4")
                    {

                       
                    }
                }
            }
            catch (Exception e1)
            {
                throw e1;
            }
            // Only reached when every check for the selected mode passed; the base class then
            // decides the final result.
            return base.OnPrepareOpen();
        }

        
        /// <summary>
        /// Identifies the hardware key, asks the service which identity codes apply and builds one
        /// radio button per code. Each failure path before the buttons are built shows a message
        /// and closes the form, so the user never gets to choose an identity without a key serial
        /// in CertSN.
        /// </summary>
        public virtual void GetHuiYuanInfo_Load(object sender, EventArgs e)
        {
            try
            {
                // Same existing-data question as in OnPrepareOpen; answering no closes the form
                // instead of returning false.
                if (this.TBContext.ProjectFileInfo.ExecuteToInt("select count(*) from QyXinYongList") > 0)
                {
                    if (!MsgBox.ShowQuestionYesNo("企业信息已经获取，是否重新获取？"))
                    {
                        this.Close();
                        return;
                    }
                }

                // The epass1000 reader is tried first; a non-empty serial from it becomes CertSN,
                // overwriting any value already held, and the second key type is then skipped
                // entirely.
                epass1000 mykey = new epass1000();
                CertSN = mykey.GetSerialNumber();
                if (string.IsNullOrEmpty(CertSN))
                {
                    ytsoftkey = new SoftKeyPWD();
                    // A non-zero result from FindPort means no key was found; zero means KeyPath
                    // now holds the location that GetID reads from.
                    if (ytsoftkey.FindPort(0, ref KeyPath) != 0)
                    {
                        System.Windows.Forms.MessageBox.Show("未找到加密锁,请插入加密锁后，再进行操作。");
                        this.Close();
                        return;
                    }

                    int softkeyHid = 0, softkeyLid = 0;
                    ytsoftkey.GetID(ref softkeyHid, ref softkeyLid, KeyPath);

                    // A serial is built only when both IDs are non-zero.
                    if (softkeyHid != 0 && softkeyLid != 0 && !string.IsNullOrEmpty(softkeyHid.ToString()) &&
                        !string.IsNullOrEmpty(softkeyLid.ToString()))
                    {
                        // Each ID becomes eight upper-case hex digits and the joined text is then
                        // lower-cased: Hid 6699 and Lid 255 give 00001A2B000000FF, stored as
                        // 00001a2b000000ff.
                        CertSN = softkeyHid.ToString("X8") + softkeyLid.ToString("X8");
                        CertSN = CertSN.ToLower();
                    }
                    // Reached with CertSN still empty when either ID was zero.
                    if (string.IsNullOrEmpty(CertSN))
                    {
                        MsgBox.ShowInformation("请检测是否插入了企业锁！");
                        this.Close();
                        return;
                    }
                }
            }
            catch
            {
                // Any exception thrown while reading either key type ends here and closes the
                // form.
                MsgBox.ShowInformation("请检测企业锁驱动是否安装完整！");
                this.Close();
                return;
            }
            // Resets the bar to a 0 to 100 scale, the same range Do reports through
            // TBContext_DoProcess.
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.Value = 0;

            string[] UserTypeLst = { };

            // Token sent with every service call: the MD5 of CertSN, LoginID and BiaoShuDogNum
            // joined between a fixed prefix and suffix. Do rebuilds it from the same fields, so
            // the service sees the same token only while those fields keep their values.
            string strVolidata = ComFunction.GetMD5("**ALVORIO" + CertSN +LoginID +BiaoShuDogNum + "##");

            try
            {
                string reminddateStr ="";

                // The service answers with semicolon-separated identity codes, e.g. 13;14 splits
                // into the two entries 13 and 14. A null answer throws on ToString and is handled
                // by the catch below.
                reminddateStr =ComFunction.InvokeWebService(TBContext.BasicDB.WebServiceIP , "WebService", "GetUserTypeList", new object[] { strVolidata, "ALVORIO","",CertSN ,LoginID,BiaoShuDogNum }).ToString();
                
                UserTypeLst = reminddateStr.Trim().Split(';');

                // An empty answer still splits into one empty entry, so index 0 exists and is set
                // to 13, the 施工单位 code, as the only choice.
                if (string.IsNullOrEmpty(reminddateStr))
                    UserTypeLst[0] = "13";
            }
            catch (Exception err)
            {
                // Without the list no identity can be chosen, so the error is logged and the form
                // closes.
                MsgBox.ShowError("获取身份类型出错,请联系系统管理员！");
                Golobal.Log.Error("获取身份类型出错", err);
                this.Close();
                return;
            }
            // Index i counts every entry, including empty ones that are skipped, so an empty entry
            // leaves its grid position unused.
            for (int i = 0; i < UserTypeLst.Length; i++)
            {
                if (!string.IsNullOrEmpty(UserTypeLst[i]))
                {
                    // int.Parse expects a numeric code; the enum member name becomes the label,
                    // and a code not defined in Sys_DanWeiType prints as its number.
                    string tagDWType = ((Sys_DanWeiType)int.Parse(UserTypeLst[i])).ToString();


                    RadioButton rbUserSel = new RadioButton();
                    rbUserSel.AutoSize = true;
                    rbUserSel.Size = new Size(75, 20);
                    // Six buttons per row, 75 pixels apart, with rows 20 pixels apart starting 13
                    // pixels down: entry 7 sits at (75, 33).
                    rbUserSel.Location = new Point((i % 6) * 75, i / 6 * 20 + 13);
                    rbUserSel.Text = tagDWType;
                    // The raw code in Tag is what Do reads back from the checked button and saves
                    // as the project's identity.
                    rbUserSel.Tag = UserTypeLst[i];
                    rbUserSel.Name = "radioButton" + i;
                    rbUserSel.ForeColor = Color.Black;

                    panUserList.Controls.Add(rbUserSel);

                    // With no stored identity the first entry is preselected; otherwise only the
                    // button whose code equals the stored DanWeType is checked, and none is
                    // checked when the stored code is not in the returned list.
                    if (string.IsNullOrEmpty(TBContext.ProjectFileInfo.CurrentProject.DanWeType))
                    {
                        if (i == 0)
                            rbUserSel.Checked = true;
                    }
                    else if (TBContext.ProjectFileInfo.CurrentProject.DanWeType.Equals(UserTypeLst[i]))
                        rbUserSel.Checked = true;
                }
            }
        }

        /// <summary>
        /// Aborts a still-running thread held in thd and then refreshes the current base form so it
        /// shows what Do wrote.
        /// </summary>
        private void GetHuiYuanInfo_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (thd != null && thd.ThreadState == System.Threading.ThreadState.Running)
            {
                try
                {
                    thd.Abort();
                }
                catch (Exception err)
                {
                    Golobal.Log.Error("关闭获取会员资料窗休", err);
                }
            }
            // Runs on every close, including the closes from Load's failure paths and from
            // progress reaching 100.
            if (TBContext.CurrentBaseForm != null)
                TBContext.CurrentBaseForm.RefreshPage();
        }

        /// <summary>
        /// Progress entry point used by Do after each section: it pumps pending window messages,
        /// shows the percent in lbInfo (blank at 0) and forwards to the overload that moves the
        /// bar. Exceptions are logged and not rethrown, so a failure in progress display does not
        /// stop the download.
        /// </summary>
        protected void TBContext_DoProcess(string Message, int min, int max, int current)
        {
            try
            {
                // Do runs on the UI thread, so this call is what lets the window repaint and
                // respond between sections.
                Application.DoEvents();
                ProcessEventArgs ProcessEvent = new ProcessEventArgs();
                ProcessEvent.Message = Message;
                ProcessEvent.minVal = min;
                ProcessEvent.MaxVal = max;
                ProcessEvent.CurrentVal = current;
                lbInfo.Text = current == 0 ? "" : ("已加载" + current+"%");
                TBContext_DoProcess(ProcessEvent);
            }
            catch(Exception err)
            {
                
                Golobal.Log.Error("下载会员库进度",err);
            }
        }

        /// <summary>
        /// Moves the progress bar and closes the form once the value reaches the bar's Maximum,
        /// which Load sets to 100.
        /// </summary>
        protected void TBContext_DoProcess(ProcessEventArgs e)
        {
            //如果控件只读属性为真，说明不在UI线程的控件，则通过调用delagate重新调用该方法
            if (this.InvokeRequired)
            {
                // Re-enters this same method on the UI thread and returns, because the bar must
                // only be changed on the thread that created it.
                TBContext.ProcessHandler tem = new TBContext.ProcessHandler(TBContext_DoProcess);
                this.Invoke(tem, new object[] { e });
                return;
            }
            
            // CurrentVal must lie inside the 0 to 100 range set in Load.
            progressBar.Value = e.CurrentVal;

            // Reaching 100 ends the dialog; the half-second pause leaves the full bar visible
            // before the close. Do also sends 100 when the unit guid is missing, which closes the
            // form on that path as well.
            if (e.CurrentVal == progressBar.Maximum)
            {
                Thread.Sleep(500);
                this.Close();
            }
        }

        /// <summary>
        /// Performs the download for the identity chosen in panUserList: saves the identity,
        /// fetches the XML, rewrites each section table in a fixed order with progress from 25 to
        /// 100, then deletes generated PDFs. The controls stay disabled while it works and are
        /// re-enabled only on the failure paths that keep the form open; ProjectDB is closed in
        /// finally on every exit.
        /// </summary>
        protected virtual void Do()
        {
            
            string DanWeiType = "";
            // Load adds only radio buttons to this panel, so the cast holds for every control
            // found.
            foreach (object ctl in panUserList.Controls)
            {
                RadioButton rb = (RadioButton) ctl;
                if (rb.Checked)
                {
                    DanWeiType = rb.Tag.ToString();
                    break;
                }
            }
            // No checked button, for example when the stored code matched none of the returned
            // codes, stops here before anything is written.
            if (string.IsNullOrEmpty(DanWeiType))
            {
                MsgBox.ShowWarning("选择身份类型后开始同步诚信库信息！");
                return;
            }
            // Disabled before the first write so a second run cannot start and the form cannot be
            // closed by button while the tables are being rewritten.
            btnOk.Enabled = false;
            btnClose.Enabled = false;
            panUserList.Enabled = false;
            DB ProjectDB = TBContext.ProjectFileInfo.GetProjectDB();
            try
            {
                // Same token as in Load, rebuilt from the current credential fields.
                string strVolidata = ComFunction.GetMD5("**ALVORIO" + CertSN + LoginID + BiaoShuDogNum  + "##");

                Application.DoEvents();
                // The chosen code is written to the project row and to CurrentProject first,
                // because the section methods read CurrentProject.DanWeType when building the unit
                // key and the QyXinYongList rows.
                ProjectDB.ExecuteNonQuery("update ProjectInfor set danwetype = '" + EscapeSql(DanWeiType) + "'");
                TBContext.ProjectFileInfo.CurrentProject.DanWeType = DanWeiType;
                object strData = "";
                    
                
                  //判断是走哪个接口
                if (TBContext.BasicDB.IsNeedCADogNum =="3")
                {
                     strData = ComFunction.InvokeWebService(TBContext.BasicDB.WebServiceIP, "WebService", "GetAllQyInfoByBiaoShuDogNum",
                   new object[] { strVolidata, "ALVORIO", "", BiaoShuDogNum, DanWeiType});
                }
                else
                {
                       strData = ComFunction.InvokeWebService(TBContext.BasicDB.WebServiceIP, "WebService", "GetAllQyInfo3",
                   new object[] { strVolidata, "ALVORIO", "", CertSN,LoginID, DanWeiType});
                }
              
                string strXML = "";
                // A null response leaves strXML empty, and LoadXml below then throws, ending in
                // the general catch.
                if (strData != null)
                {
                    strXML = strData.ToString();
                }
                Golobal.Log.Info("WebServiceIP:"+TBContext.BasicDB.WebServiceIP + ";CertSN:" + CertSN + ";DanWeiType:" + DanWeiType);
                // Only when ShowZhiLiaoIP contains mirror, in any letter case, is the server time
                // fetched and stored as FetchHuiYuanInfoDate, formatted with invariant culture as
                // yyyy-MM-dd HH:mm:ss.
                if (TBContext.BasicDB.ShowZhiLiaoIP.ToLower().Contains("mirror"))
                {
                    try
                    {
                        //时间同步
                        //如果是请求错误镜像，则取服务器时间
                        string reminddateStr = ComFunction.InvokeWebService(TBContext.BasicDB.WebServiceIP, "WebService", "GetSysDate", new object[] {}).ToString();

                        // DateTime.Parse reads the server text with the current culture; text it
                        // cannot read throws into the catch below.
                        DateTime remindTime = DateTime.Parse(reminddateStr);

                        TBContext.ProjectFileInfo.CurrentProject.FetchHuiYuanInfoDate =
                            remindTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                        TBContext.ProjectFileInfo.ExecuteNonQuery("update  ProjectInfor set FetchHuiYuanInfoDate='" + TBContext.ProjectFileInfo.CurrentProject.FetchHuiYuanInfoDate + "'");
                    }
                    catch (Exception err)
                    {
                        MsgBox.ShowError("获取服务器时间出错！");
                        Golobal.Log.Error("获取服务器时间出错!" + err);
                        // This failure keeps the form open, so the controls are re-enabled; the
                        // return inside try still runs finally, which closes ProjectDB.
                        btnOk.Enabled = true;
                        btnClose.Enabled = true;
                        panUserList.Enabled = true;
                        return;
                    }
                }
                XmlDocument xd = new XmlDocument();
                // The response is parsed once and the same document is passed to every section
                // method; malformed XML throws into the general catch.
                xd.LoadXml(strXML);

                TBContext_DoProcess("", 0, 100, 25);
                // The unit guid is the text before the first ★ in DanWeiGuid of the first A0
                // child, so abc★x gives abc. If the A0 section is missing, SelectSingleNode
                // returns null and this line throws into the general catch.
                string strCurrDWGuid = GetNodeValue(xd.SelectSingleNode("/ZhengType/Main[@Type='A0']").ChildNodes[0],"DanWeiGuid").Split('★')[0];
                string strCurrDWName = GetNodeValue(xd.SelectSingleNode("/ZhengType/Main[@Type='A0']").ChildNodes[0],"DanWeiName");
                // An empty guid means the service returned no unit: a tip is shown, progress 100
                // closes the form, and no section table is touched.
                if (string.IsNullOrEmpty(strCurrDWGuid))
                {
                    new MsgTips("HY001").ShowDialog();
                    TBContext_DoProcess("", 0, 100, 100);
                    this.HideOpaqueLayer();
                        return;
                }
                

                // Every section row is keyed by the bare guid plus ★ and the identity code, e.g.
                // abc★13, so data fetched for different identities of one unit stay apart. The
                // section deletes also match the bare guid, so rows stored under it are replaced
                // too.
                strCurrDWGuid = strCurrDWGuid + "★" + TBContext.ProjectFileInfo.CurrentProject.DanWeType;
                //企业信誉
                QyXinYongInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB); ;
                TBContext_DoProcess("", 0, 100, 30);
                //项目经理
                QyPMListInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 35);
                //三类人员
                QyAQSCInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 40);
                //项目管理
                QyRyListInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 45);
                //重要资质设备
                QyZCZJSInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 50);
                //业绩
                QyYeJiInfo(xd, strCurrDWGuid, strCurrDWName, "0", ProjectDB);
                QyYeJiInfo(xd, strCurrDWGuid, strCurrDWName, "1", ProjectDB);
                QyYeJiInfo(xd, strCurrDWGuid, strCurrDWName, "2", ProjectDB);
                TBContext_DoProcess("", 0, 100, 55);
                //财务
                QyCaiWuInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 60);
                //企业荣誉信誉
                QyXinYuInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 65);
                //诉讼纠纷
                QySuSongInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 70);
                //在建工
                QyZaiJianXMInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 75);
                //其它承诺
                QyQiTaInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 80);
                //自建人员
                QyZJLZGInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 85);
                //其它承诺证明
                QyQiTaZhengMingInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 90);

                //其它类型证明
                QyOtherInfo(xd, strCurrDWGuid, strCurrDWName, ProjectDB);
                TBContext_DoProcess("", 0, 100, 95);
                //把获取信息做为工程的默认信息传过来
                if (TBContext.BasicDB.TBFileUploadIP.ToLower().Contains(".asmx"))
                {
                    GetExtProjectInfor(strVolidata);
                }

                // After the new data is written, the PDFs of every TBFileForm entry with one of
                // these DisplayType values are deleted through DeletePDF.
                foreach (System.Data.DataRowView row in TBContext.ProjectFileInfo.ExecuteDataView("select FileName,FileCatalog from TBFileForm where DisplayType in (5,6,7,14,23)"))
                {
                    TBContext.ProjectFileInfo.DeletePDF(row["FileName"].ToString(),row["FileCatalog"].ToString());
                }
                xd = null;
                // Sending 100 closes the form inside TBContext_DoProcess; the flag reset and
                // success message below still run afterwards, within this same call.
                TBContext_DoProcess("", 0, 100, 100);
                // Clears IsQianZhang and IsPdfMarked on TBFiles whose catalog belongs to
                // DisplayType 5, 6, 7 or 23; unlike the PDF deletion above, DisplayType 14 is not
                // part of this set.
                TBContext.ProjectFileInfo.ExecuteNonQuery("update TBFiles set IsQianZhang=0,IsPdfMarked=0 where FileCatalog in (select FileCatalog from TBFileForm  where  (DisplayType =23 or DisplayType=5 or DisplayType=6 or DisplayType=7))");
                MsgBox.ShowInformation("获取成功!");
            }
            catch (ThreadAbortException ex)
            {
                // An aborted thread lands here: the failure is logged and shown, and the controls
                // stay disabled.
                Golobal.Log.Error("获取失败!出错信息", ex);
                MsgBox.ShowError("获取失败,请尝试重新同步!");
                return;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and shown, progress is reset to 0, which also blanks
                // lbInfo, and the controls are re-enabled so the user can try again.
                Golobal.Log.Error("获取失败!出错信息", ex);
                MsgBox.ShowError("获取失败,请尝试重新同步!");
                TBContext_DoProcess("", 0, 100, 0);
                btnOk.Enabled = true;
                btnClose.Enabled = true;
                panUserList.Enabled = true;
                return;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns above.
                ProjectDB.CloseConn();
            }
        }
        /// <summary>
        /// 获取工程其它属性
        /// </summary>
        public virtual void GetExtProjectInfor(string strVolidata)
        {
                // Fetches extra project values for the file guid in CurrentProject.UseZBFileGuid
                // and saves each one as a name and value pair. The response is read as Value
                // elements under a Values root, each with a name attribute and the value as its
                // text. Any failure, including a null response that leaves the XML empty, is
                // logged at debug level and swallowed.
                try
                {
                    object strData = ComFunction.InvokeWebService(TBContext.BasicDB.WebServiceIP, "WebService", "GetTBBMExternInfo",
                  new object[] { strVolidata, "ALVORIO", "", CertSN, LoginID,
                             TBContext.ProjectFileInfo.CurrentProject.UseZBFileGuid });
                    string strXML = "";
                    if (strData != null)
                    {
                        strXML = strData.ToString();
                    }
                    XmlDocument xd = new XmlDocument();
                    xd.LoadXml(strXML);

                    foreach (XmlNode xn in xd.SelectNodes("/Values/Value"))
                    {
                        // A Value element without a name attribute throws here, which ends the
                        // loop through the catch with the earlier pairs already saved.
                        TBContext.ProjectFileInfo.SaveProjectExInfor(xn.Attributes["name"].Value, xn.InnerText);
                    }
                }
                catch (Exception err)
                {
                    Golobal.Log.Debug("获取工程扩展信息失败",err);
                }

        }

        public ArrayList GetIsChooseGuidlst(string Table, string Filed, string where,DB db)
        {
            // Returns one string per row of Table that has IsChoose=true and matches where,
            // joining the columns named in Filed with commas. For Filed Guid,MC and a row with
            // Guid p1 and MC X the entry is p1,X. The section methods build the same joined text
            // from each new row to tell whether it was chosen before.
            ArrayList tem = new ArrayList();
            // Filed, Table and where go into the SQL unchanged, so where must already be escaped
            // and Filed must be a comma list of real column names with no spaces.
            foreach (DataRowView dr in db.ExecuteDataView("select " + Filed + " from " + Table + " where  IsChoose=true and " + where))
            {
                string data = "";

                foreach (string filedname in Filed.Split(','))
                {
                    // A null or DBNull value adds an empty field, so each entry always has one
                    // field per column name.
                    data += dr[filedname]?.ToString() + ",";
                }
                // Drops the trailing comma; data always holds at least one comma here because
                // Filed.Split yields at least one name.
                if (!string.IsNullOrEmpty(data))
                {
                    data = data.Substring(0, data.Length - 1);
                }
                    tem.Add(data);
            }
            return tem;
        }

        /// <summary>
        /// 企业信誉
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyXinYongInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName,DB db)
        {
            // Rebuilds the QyXinYongList rows for the unit from section A0. Each child of A0
            // becomes a level 0 row, each DetailZheng under it a level 1 row, and each child of
            // that a level 2 row carrying FileId and FileGuid. Level 0 rows chosen before are
            // marked chosen again and get their empty fields filled from the old row; level 1 and
            // 2 rows are always marked chosen.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A0']");
            // A response without this section leaves the table untouched, since the delete below
            // is not reached.
            if (xnl == null)
                return;

            // Previous choices are keyed here by unit name and section name, e.g. name,mc,
            // counting only level 0 rows stored under the suffixed guid.
            ArrayList IsChooseLst =GetIsChooseGuidlst("QyXinYongList","DWName,MC", "guid = '" + EscapeSql(strCurrDWGuid) + "' and IsNode=0",db);

            // Old chosen level 0 rows under either guid form are kept in memory for GetDBValue;
            // both this read and the one above must happen before the delete below removes those
            // rows.
            DataView dv = db.ExecuteDataView("select * from QyXinYongList where (guid = '" + EscapeSql(strCurrDWGuid) + "' or guid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");

            // Removes every row of the unit under both the suffixed and the bare guid, so the
            // insert at the end fully replaces it.
            db.ExecuteNonQuery("delete from QyXinYongList where guid = '" + EscapeSql(strCurrDWGuid) + "' or guid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");

            // The always-false condition returns no rows but yields an empty table with the
            // table's exact columns, so NewRow builds rows InsertBatch can store.
            DataTable dt = db.ExecuteDataView("select * from QyXinYongList where 1<>1 ").Table;
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                // mc and Type of level 0 rows come from the A0 section element, not from the
                // child, so all level 0 rows here share them.
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = strCurrDWGuid;
                dr["DWName"] = GetNodeValue(xn,"DanWeiName");
                dr["ZhuCeAddress"] = GetNodeValue(xn,"AreaName");
                dr["LianXiRen"] = GetNodeValue(xn,"LocalLianXiRen");
                dr["TelPhone"] = GetNodeValue(xn,"LocalTel");
                dr["ChuanZhen"] = GetNodeValue(xn,"LocalFax");
                dr["NetAddress"] = GetNodeValue(xn,"WebAddress");
                dr["FaDingDBR"] = GetNodeValue(xn,"FaRen");
                dr["FaDingDBRZhiChen"] = GetNodeValue(xn,"FaRenZhiCheng");
                dr["JiShuFuZeRen"] = GetNodeValue(xn,"JiShuFuZheRenName");
                dr["JiShuFuZeRenZhiCheng"] = GetNodeValue(xn,"JiShuFuZheRenZhiCheng");
                dr["ChengLiDate"] = GetNodeValue(xn,"ChenLiTime");
                dr["ZiZhilevel"] = GetNodeValue(xn,"MainZiZhiDengJi");
                dr["YingYeZhiZhaoHao"] = GetNodeValue(xn,"LiCenCeNum");
                dr["ShenChanHao"] = GetNodeValue(xn,"AnQuanXuKeZhenNum");
                dr["KaiHuBank"] = GetNodeValue(xn,"BaoZhengJinBank");
                dr["ZhangHao"] = GetNodeValue(xn,"BaoZhengJinAccount");
                dr["ZhuCeZiBen"] = GetNodeValue(xn, "ZhuCeZiBen");
                dr["JinYingFanWei"] = GetNodeValue(xn, "JinYingFanWei");
                dr["QYZiZhi"] = GetNodeValue(xn, "QYZiZhi");
                dr["ZuZhiJiGou"] = GetNodeValue(xn, "UnitOrgNum");
                // The identity code saved by Do before the download started.
                dr["DanWeiType"] = TBContext.ProjectFileInfo.CurrentProject.DanWeType;
                dr["IsNode"] = 0;
                // DataRow lookup by name falls back to a case-insensitive match, so MC reads the
                // mc value set above; the key must keep the DWName,MC order used in
                // GetIsChooseGuidlst.
                dr["IsChoose"] = IsChooseLst.Contains(dr["DWName"]?.ToString() + "," + dr["MC"]?.ToString());
                if (IsChooseLst.Contains(dr["DWName"]?.ToString() + "," + dr["MC"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                // Only DetailZheng children produce certificate rows; the other children of xn are
                // the field elements already read through GetNodeValue.
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng" )
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["DWName"] = GetNodeValue(xn, "DanWeiName");
                        dr1["Guid"] = strCurrDWGuid;
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["DWName"] = GetNodeValue(xn, "DanWeiName");
                            dr2["Guid"] = strCurrDWGuid;
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            // A file element without FileID or FileGuid throws here, which ends
                            // the whole download through the catch in Do.
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }


            //存数据至DB
            db.InsertBatch("QyXinYongList", dt);
        }

        /// <summary>
        /// 项目经理
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        public virtual void QyPMListInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName, DB db, string myType = "")
        {
            // Rebuilds project-manager rows in QyPMList from section A1, in the same three-level
            // layout as QyXinYongInfo, with PMGuid as the Guid of all three levels. A non-empty
            // myType limits the delete to rows of that MyType and tags every new row with it; an
            // empty one replaces all rows of the unit and leaves MyType unset.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A1']");
            if (xnl == null)
                return;

            // Previous choices are keyed by person guid and section name, e.g. p1,mc.
            ArrayList IsChooseLst = GetIsChooseGuidlst("QyPMList", "Guid,MC", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "'",db);
            DataView dv = db.ExecuteDataView("select * from QyPMList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            if (string.IsNullOrEmpty(myType))
            {

                db.ExecuteNonQuery("delete from QyPMList where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");

            }
            else
            {
                // myType is appended without quotes, so it must be a numeric literal such as 1.
                db.ExecuteNonQuery("delete from QyPMList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and MyType=" + myType);
            }
            DataTable dt = db.ExecuteDataView("select * from QyPMList where 1<>1 ").Table;
            
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                // PMGuid links the three levels of one person, because the level 1 and 2 rows
                // below copy it as their Guid.
                dr["Guid"] = GetNodeValue(xn,"PMGuid");
                dr["Pmname"] = GetNodeValue(xn,"PMName");
                dr["PmAge"] = GetNodeValue(xn, "PMAge");
                dr["PmSFZH"] = GetNodeValue(xn,"PMIDCardNo");
                dr["PmZhiChen"] = GetNodeValue(xn, "ZhiCheng");
                dr["PmZhiWu"] = GetNodeValue(xn, "ZhiWu");
                dr["PmJZSlevel"] = GetNodeValue(xn, "PMZheng");
                dr["PmXueLi"] = GetNodeValue(xn, "XueLi");
                dr["PmZhuanYe"] = GetNodeValue(xn, "StudyZy");
                dr["IsNode"] = 0;
                if (!string.IsNullOrEmpty(myType))
                    dr["myType"] = myType;
                // A row stays chosen only when both the person guid and the section's mc match an
                // old chosen row.
                dr["IsChoose"] = IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString());
                if (IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng" )
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"PMGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        if (!string.IsNullOrEmpty(myType))
                            dr1["myType"] = myType;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn,"PMGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            if (!string.IsNullOrEmpty(myType))
                                dr2["myType"] = myType;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyPMList", dt);
        }
        /// <summary>
        /// 三类人员
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyAQSCInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName,DB db)
        {
            // Rebuilds QyAQSCList from section A2 with one person per child identified by RYGuid.
            // Previous choices are keyed by guid, section name and certificate type, so one person
            // can stay chosen for one certificate type and not for another.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A2']");
            if (xnl == null)
                return;

            ArrayList IsChooseLst = GetIsChooseGuidlst("QyAQSCList", "Guid,MC,HeGeZhengType", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "'",db);
            DataView dv = db.ExecuteDataView("select * from QyAQSCList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            // Reading the empty schema before the delete gives the same result as after it,
            // because the always-false condition returns no rows either way.
            DataTable dt = db.ExecuteDataView("select * from QyAQSCList where 1<>1 ").Table;
            db.ExecuteNonQuery("delete from QyAQSCList where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"RYGuid");
                dr["RYName"] = GetNodeValue(xn, "RYName");
                dr["RYAge"] = GetNodeValue(xn, "RYAge");
              
                dr["RYSFZH"] = GetNodeValue(xn, "RYIDCardNo");
                dr["RYZhiChen"] = GetNodeValue(xn, "ZhiCheng");
                dr["RYZhiWu"] = GetNodeValue(xn, "ZhiWu");
                // SafeType fills HeGeZhengType, the third part of the choice key built below.
                dr["HeGeZhengType"] = GetNodeValue(xn, "SafeType");
                dr["ZhengShuBM"] = GetNodeValue(xn, "ZhengShuBianHao");
                dr["FaZhengJiGuan"] = GetNodeValue(xn, "FaZhengJiGuan");
                dr["FaZhengDate"] = GetNodeValue(xn, "FaZhengDate");
                dr["YouXiaoDate"] = GetNodeValue(xn, "YouXiaoQi");
                
                dr["IsNode"] = 0;
                // For example, guid p1, section name X and certificate type T give p1,X,T, which
                // must equal the joined Guid,MC,HeGeZhengType text of an old chosen row.
                dr["IsChoose"] = IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString() + "," + dr["HeGeZhengType"]?.ToString());
                if (IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString() + "," + dr["HeGeZhengType"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng")
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"RYGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn,"RYGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyAQSCList", dt);
        }

        /// <summary>
        /// 项目管理
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        /// <param name="strCurrDWName"></param>
        protected virtual void QyRyListInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName,DB db, string myType = "")
        {
            // Rebuilds QyXMManageList from section A3 with one person per child identified by
            // XMGLPMGuid, keeping choices by Guid and MC. A non-empty myType limits the delete to
            // that MyType and tags new rows with it, the same way as QyPMListInfo.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A3']");
            if (xnl == null)
                return;

            ArrayList IsChooseLst = GetIsChooseGuidlst("QyXMManageList", "Guid,MC", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "'", db);
            DataTable dt = db.ExecuteDataView("select * from QyXMManageList where 1<>1 ").Table;
            DataView dv = db.ExecuteDataView("select * from QyXMManageList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            if (string.IsNullOrEmpty(myType))
            {
                db.ExecuteNonQuery("delete from QyXMManageList where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");
            }
            else
            {
                db.ExecuteNonQuery("delete from QyXMManageList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and MyType=" + myType);
            }
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"XMGLPMGuid");
                dr["Name"] = GetNodeValue(xn,"XMGLPMName");
                dr["ZhiChen"] = GetNodeValue(xn, "ZhiCheng");
                dr["ZhiWu"] = GetNodeValue(xn, "ZhiWu");
                dr["IsNode"] = 0;
                dr["IsChoose"] = IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString());
                if (!string.IsNullOrEmpty(myType))
                    dr["myType"] = myType;
                if (IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng")
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"XMGLPMGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        if (!string.IsNullOrEmpty(myType))
                            dr1["myType"] = myType;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn,"XMGLPMGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            if (!string.IsNullOrEmpty(myType))
                                dr2["myType"] = myType;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyXMManageList", dt);
        }
        /// <summary>
        /// 重要资质设备
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        /// <param name="strCurrDWName"></param>
        protected virtual void QyZCZJSInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName, DB db)
        {
            // Rebuilds QyZCZJSList from section A4 with one person per child identified by ZJGuid,
            // holding qualification, issuing body and validity fields, in the same three-level
            // layout; choices are keyed by Guid and MC.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A4']");
            if (xnl == null)
                return;

            ArrayList IsChooseLst = GetIsChooseGuidlst("QyZCZJSList", "Guid,MC", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "'", db);
            DataView dv = db.ExecuteDataView("select * from QyZCZJSList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            DataTable dt = db.ExecuteDataView("select * from QyZCZJSList where 1<>1 ").Table;
            db.ExecuteNonQuery("delete from QyZCZJSList  where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");

            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"ZJGuid");
                dr["Name"] = GetNodeValue(xn,"ZJGuidName");
                dr["ZhiYeZiGe"] = GetNodeValue(xn, "ZhiYeZiZhi");
                dr["ZhiYeJiGou"] = GetNodeValue(xn, "ZhiYeJiGou");
                dr["ZhiYeZhengHao"] = GetNodeValue(xn, "ZhiYeZhengNo");
                dr["FaZhengJiGuan"] = GetNodeValue(xn, "FaZhengJiGuan");
                dr["FaZhengDate"] = GetNodeValue(xn, "FaZhengDate");
                dr["YouXiaoDate"] = GetNodeValue(xn, "YouXiaoQi");

                dr["IsNode"] = 0;
                dr["IsChoose"] = IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString());
                if (IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng")
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"ZJGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn,"ZJGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyZCZJSList", dt);
        }
        /// <summary>
        /// 业绩
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyYeJiInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName, string MyType, DB db)
        {
            // Rebuilds the QyYeJiList rows of one MyType from section A5. The choice list and the
            // delete are limited to that MyType, so each of the three calls from Do with 0, 1 and
            // 2 rebuilds only its own copy, and every row of every level carries MyType.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A5']");
            if (xnl == null)
                return;

            DataTable dt = db.ExecuteDataView("select * from QyYeJiList where 1<>1 ").Table;


            // MyType is inserted unquoted and must be numeric; Do passes 0, 1 or 2.
            ArrayList IsChooseLst = GetIsChooseGuidlst("QyYeJiList", "Guid,MC", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "' and IsNode=0 and myType=" + MyType, db);
            DataView OldIschooseDataRow =
                db.ExecuteDataView("select XMname,Guid from QyYeJiList where  IsChoose=true and IsNode=0 and MyType=0 and danweiguid = '" + EscapeSql(strCurrDWGuid) + "'");

            // This lookup has no MyType filter, so GetDBValue can fill blanks from an old chosen
            // row of any MyType that has the same Guid.
            DataView dv = db.ExecuteDataView("select * from QyYeJiList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            // The delete goes through TBContext.ProjectFileInfo instead of db and removes only
            // rows of the given MyType.
            TBContext.ProjectFileInfo.ExecuteNonQuery("delete from QyYeJiList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and MyType=" + MyType);

            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"YJGuid");
                dr["XMname"] = GetNodeValue(xn,"YJName");
                dr["JianSheDW"] = GetNodeValue(xn,"JianSheDanWei");
                // PGuid and PName tie the record to a project manager by guid and name.
                dr["PGuid"] = GetNodeValue(xn,"PMGuid");
                dr["PName"] = GetNodeValue(xn,"PMName");
                if (!string.IsNullOrEmpty(GetNodeValue(xn, "ZhongBiaoPriceDW")))
                    dr["ZhongBiaoJia"] = GetNodeValue(xn, "ZhongBiaoPrice") + GetNodeValue(xn, "ZhongBiaoPriceDW");
                else
                {
                    if (string.IsNullOrEmpty(GetNodeValue(xn, "ZhongBiaoPrice")))
                    {
                        dr["ZhongBiaoJia"] = GetNodeValue(xn, "ZhongBiaoPrice");
                    }
                    else
                    {
                        dr["ZhongBiaoJia"] = Convert.ToString(Convert.ToDouble(GetNodeValue(xn, "ZhongBiaoPrice").ToString()) * 10000);
                    }

                }
                dr["ZhongBiaoFL"] = GetNodeValue(xn,"ZhongBiaoFeiLv");
                dr["ZhongBiaoDate"] = GetNodeValue(xn,"ZhongBiaoDate");
                dr["kaigongdate"] = GetNodeValue(xn,"KaiGongDate");
                dr["jungongdate"] = GetNodeValue(xn,"JunGongDate");
                dr["MyType"] = MyType;
                dr["IsNode"] = 0;
                dr["IsChoose"] = IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString());
                if (IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng")
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"YJGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["MyType"] = MyType;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn,"YJGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["MyType"] = MyType;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyYeJiList", dt);
        }
        /// <summary>
        /// 财务
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyCaiWuInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName,DB db)
        {
            // Rebuilds QyCaiWuList from section A6 with one row per financial year identified by
            // CWGuid; previous choices are keyed by unit name and guid, e.g. name,g1, counting
            // only level 0 rows.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A6']");
            if (xnl == null)
                return;

            ArrayList IsChooseLst =GetIsChooseGuidlst("QyCaiWuList","danweiname,Guid", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "' and IsNode=0", db);
            DataView dv = db.ExecuteDataView("select * from QyCaiWuList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            db.ExecuteNonQuery("delete from QyCaiWuList where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");
            DataTable dt = db.ExecuteDataView("select * from QyCaiWuList where 1<>1 ").Table;
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"CWGuid");
                dr["Year"] = (GetNodeValue(xn, "CWYear"));
                dr["ReMark"] = GetNodeValue(xn,"BeiZhu");
                dr["IsNode"] = 0;
                // danweiname is the strCurrDWName passed in, so a unit name that differs from the
                // stored one keeps earlier choices from matching.
                dr["IsChoose"] = IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["Guid"]?.ToString());
                if (IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["Guid"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng")
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"CWGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn,"CWGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyCaiWuList", dt);
        }
        /// <summary>
        /// 企业荣誉信誉
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyXinYuInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName,DB db)
        {
            // Rebuilds QyXinYuList from section A7, where each child is either an award or a
            // certificate. Type is fixed to A7 and iszhengshu to 0 on every row, and choices are
            // keyed by unit name and MC.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A7']");
            if (xnl == null)
                return;

            ArrayList IsChooseLst = GetIsChooseGuidlst("QyXinYuList", "danweiname,MC", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "' and IsNode=0", db);
            DataView dv = db.ExecuteDataView("select * from QyXinYuList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            db.ExecuteNonQuery("delete from QyXinYuList where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");
            DataTable dt = db.ExecuteDataView("select * from QyXinYuList where 1<>1 ").Table;
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                // HJItem children read guid and name from HJGuid and HJName; any other child reads
                // ZhengGuid and ZhengShuName, and the name read becomes MC and so part of the
                // choice key.
                if (xn.Name == "HJItem")
                {
                    dr["Guid"] = GetNodeValue(xn,"HJGuid");
                    dr["MC"] = GetNodeValue(xn,"HJName");
                }
                else
                {
                    dr["Guid"] = GetNodeValue(xn,"ZhengGuid");
                    dr["MC"] = GetNodeValue(xn,"ZhengShuName");
                }

                dr["BanJiangBuMen"] = GetNodeValue(xn,"AwardDepartment");
                dr["HuoJiangDate"] = GetNodeValue(xn,"AwardDate");
                dr["BanJiangBuMen"] = GetNodeValue(xn,"AwardGrade");
                dr["AwardProject"] = GetNodeValue(xn, "AwardProject");
                dr["Type"] = "A7";
                dr["iszhengshu"] = 0;
                dr["IsNode"] = 0;
                dr["IsChoose"] = IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["MC"]?.ToString());
                if (IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["MC"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng")
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        // Levels 1 and 2 copy the Guid set above for this child, so both child
                        // kinds link their certificate rows the same way.
                        dr1["Guid"] = dr["Guid"];
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["iszhengshu"] = 0;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = dr["Guid"];
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["iszhengshu"] = 0;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyXinYuList", dt);
        }
        /// <summary>
        /// 诉讼纠纷
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QySuSongInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName,DB db)
        {
            // Rebuilds QySuSongList from section A8 with one row per record identified by SSGuid
            // plus its remark; choices are keyed by unit name and guid.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A8']");
            if (xnl == null)
                return;

            DataTable dt = db.ExecuteDataView("select * from QySuSongList where 1<>1 ").Table;


            ArrayList IsChooseLst =GetIsChooseGuidlst("QySuSongList","danweiname,Guid", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "' and IsNode=0",db);
            DataView dv = db.ExecuteDataView("select * from QySuSongList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            db.ExecuteNonQuery("delete from QySuSongList where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"SSGuid");
                dr["ReMark"] = GetNodeValue(xn,"BeiZhu");
                dr["IsNode"] = 0;
                dr["IsChoose"] = IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["Guid"]?.ToString());
                if (IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["Guid"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng"  )
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"SSGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn, "SSGuid");

                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QySuSongList", dt);
        }
        /// <summary>
        /// 在建工
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyZaiJianXMInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName,DB db)
        {
            // Rebuilds QyZaiJianXMList from section A9 with one project per child identified by
            // YJGuid, taking the contract price from the same price fields as QyYeJiInfo. Choices
            // are keyed by unit name, guid, node level and Type, and the choice list is not
            // limited to level 0 rows.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A9']");
            if (xnl == null)
                return;

            ArrayList IsChooseLst =GetIsChooseGuidlst("QyZaiJianXMList","danweiname,Guid,isnode,Type", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "'",db);
            DataView dv = db.ExecuteDataView("select * from QyZaiJianXMList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            DataTable dt = db.ExecuteDataView("select * from QyZaiJianXMList where 1<>1 ").Table;
            db.ExecuteNonQuery("delete from QyZaiJianXMList where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");

            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"YJGuid");
                dr["XMMC"] = GetNodeValue(xn,"YJName");
                dr["pname"] = GetNodeValue(xn,"PMName");
                dr["fabaorenmingcheng"] = GetNodeValue(xn,"JianSheDanWei");
                // Same price rule as QyYeJiInfo: with a unit the texts are joined, otherwise a
                // non-empty price is multiplied by 10000.
                if (!string.IsNullOrEmpty(GetNodeValue(xn, "ZhongBiaoPriceDW")))
                    dr["hetongjia"] = GetNodeValue(xn, "ZhongBiaoPrice") + GetNodeValue(xn, "ZhongBiaoPriceDW");
                else
                {
                    if (string.IsNullOrEmpty(GetNodeValue(xn, "ZhongBiaoPrice")))
                    {
                        dr["hetongjia"] = GetNodeValue(xn, "ZhongBiaoPrice");
                    }
                    else
                    {
                        dr["hetongjia"] = Convert.ToString(Convert.ToDouble(GetNodeValue(xn, "ZhongBiaoPrice").ToString()) * 10000);
                    }

                }
                dr["IsNode"] = 0;
                // The key uses the level value just set to 0 and the section Type, in the same
                // column order as the list read above.
                dr["IsChoose"] = IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["Guid"]?.ToString() + "," + dr["isnode"]?.ToString() + "," + dr["Type"]?.ToString());
                if (IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["Guid"]?.ToString() + "," + dr["isnode"]?.ToString() + "," + dr["Type"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng")
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"YJGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn,"YJGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyZaiJianXMList", dt);
        }
        /// <summary>
        /// 其它承诺
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyQiTaInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName,DB db)
        {
            // Rebuilds QyQiTaList from section A10 with one row per document identified by
            // ZhengGuid plus its name; choices are keyed by unit name and guid.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A10']");
            if (xnl == null)
                return;

            DataTable dt = db.ExecuteDataView("select * from QyQiTaList where 1<>1 ").Table;


            ArrayList IsChooseLst = GetIsChooseGuidlst("QyQiTaList", "danweiname,Guid", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "' and IsNode=0",db);
            DataView dv = db.ExecuteDataView("select * from QyQiTaList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            db.ExecuteNonQuery("delete from QyQiTaList where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"ZhengGuid");
                dr["ZhengName"] = GetNodeValue(xn,"ZhengShuName");
                dr["IsNode"] = 0;
                dr["IsChoose"] = IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["Guid"]?.ToString());
                if (IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["Guid"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng")
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"ZhengGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn, "ZhengGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyQiTaList", dt);
        }
        /// <summary>
        /// 自建人员
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyZJLZGInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName,DB db)
        {
            // Rebuilds QyZJLGCSList from section A11 with one person per child identified by
            // ZJGuid, holding age, ID number, title, post, major and education; choices are keyed
            // by Guid and MC.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A11']");
            if (xnl == null)
                return;

            DataTable dt = db.ExecuteDataView("select * from QyZJLGCSList where 1<>1 ").Table;


            ArrayList IsChooseLst =GetIsChooseGuidlst("QyZJLGCSList","Guid,MC", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "'",db);
            DataView dv = db.ExecuteDataView("select * from QyZJLGCSList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            db.ExecuteNonQuery("delete from QyZJLGCSList where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = xnl.Attributes["mc"].Value;
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"ZJGuid");
                dr["Name"] = GetNodeValue(xn,"ZJName");
                dr["Age"] = GetNodeValue(xn, "ZJAge");
                dr["SFZH"] = GetNodeValue(xn, "ZJIDCardNo");
                dr["ZhiChen"] = GetNodeValue(xn, "ZhiCheng");
                dr["ZhiWu"] = GetNodeValue(xn, "ZhiWu");
                dr["ZhuanYe"] = GetNodeValue(xn, "ZJZhuanYe");
                dr["XueLi"] = GetNodeValue(xn, "XueLi");
                dr["IsNode"] = 0;
                dr["IsChoose"] = IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString());
                if (IsChooseLst.Contains(dr["Guid"]?.ToString() + "," + dr["MC"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    // A DetailZheng element without an mc attribute is skipped here, along with
                    // its file elements.
                    if (xi.Name == "DetailZheng" && xi.Attributes["mc"]!=null)
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"ZJGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn, "ZJGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyZJLGCSList", dt);
        }
        /// <summary>
        /// 其它承诺证明
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyQiTaZhengMingInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName, DB db)
        {
            // Rebuilds QyQtTBCLZMList from section A12. Here the mc of a level 0 row comes from
            // each child's ZhengMingName rather than from the section element, so the choice key
            // of unit name and mc follows the document name.
            XmlNode xnl = xdoc.SelectSingleNode("/ZhengType/Main[@Type='A12']");
            if (xnl == null)
                return;

            DataTable dt = db.ExecuteDataView("select * from QyQtTBCLZMList where 1<>1 ").Table;
            ArrayList IsChooseLst = GetIsChooseGuidlst("QyQtTBCLZMList", "danweiname,MC", "danweiguid = '" + EscapeSql(strCurrDWGuid) + "'",db);
            DataView dv = db.ExecuteDataView("select * from QyQtTBCLZMList where (danweiguid = '" + EscapeSql(strCurrDWGuid) + "' or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "') and IsChoose=true and IsNode=0");
            db.ExecuteNonQuery("delete from QyQtTBCLZMList  where danweiguid = '" + EscapeSql(strCurrDWGuid) + "'or danweiguid ='" + EscapeSql(strCurrDWGuid.Split('★')[0]) + "'");
            foreach (XmlNode xn in xnl.ChildNodes)
            {
                DataRow dr = dt.NewRow();
                dr["danweiguid"] = strCurrDWGuid;
                dr["danweiname"] = strCurrDWName;
                dr["mc"] = GetNodeValue(xn,"ZhengMingName");
                dr["Type"] = xnl.Attributes["Type"].Value;
                dr["Guid"] = GetNodeValue(xn,"ZMGuid");
                dr["ReMark"] = GetNodeValue(xn,"BeiZhu");
                dr["IsNode"] = 0;
                dr["IsChoose"] = IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["MC"]?.ToString());
                if (IsChooseLst.Contains(dr["danweiname"]?.ToString() + "," + dr["MC"]?.ToString()))
                    GetDBValue(dv, "Guid", dr);
                dt.Rows.Add(dr);
                foreach (XmlNode xi in xn.ChildNodes)
                {
                    if (xi.Name == "DetailZheng" )
                    {
                        DataRow dr1 = dt.NewRow();
                        dr1["danweiguid"] = strCurrDWGuid;
                        dr1["danweiname"] = strCurrDWName;
                        dr1["Guid"] = GetNodeValue(xn,"ZMGuid");
                        dr1["mc"] = xi.Attributes["mc"].Value;
                        dr1["Type"] = xi.Attributes["Type"].Value;
                        dr1["IsNode"] = 1;
                        dr1["IsChoose"] = true;
                        dt.Rows.Add(dr1);
                        foreach (XmlNode xii in xi.ChildNodes)
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["danweiguid"] = strCurrDWGuid;
                            dr2["danweiname"] = strCurrDWName;
                            dr2["Guid"] = GetNodeValue(xn,"ZMGuid");
                            dr2["Type"] = xi.Attributes["Type"].Value;
                            dr2["mc"] = xi.Attributes["mc"].Value;
                            dr2["FileId"] = xii.Attributes["FileID"].Value;
                            dr2["FileGuid"] = xii.Attributes["FileGuid"].Value;
                            dr2["IsNode"] = 2;
                            dr2["IsChoose"] = true;
                            dt.Rows.Add(dr2);
                        }
                    }
                }
            }
            db.InsertBatch("QyQtTBCLZMList", dt);
        }
        /// <summary>
        /// 其它
        /// </summary>
        /// <param name="xdoc"></param>
        /// <param name="strCurrDWGuid"></param>
        protected virtual void QyOtherInfo(XmlDocument xdoc, string strCurrDWGuid, string strCurrDWName, DB db)
        {
           
        }

        /// <summary>
        /// Datatable类型专用，回写数据视图选择情况
        /// </summary>
        public void GetDBValue(DataView dv, string ChooseColumns, DataRow oRow)
        {
            // Copies into oRow every column except ID from each old row in dv with the same Guid,
            // but only where oRow is still empty, so server values are kept and the first match
            // wins. DBNull reads as empty: a blank remark takes the old remark while a new name
            // stays. The filter is reset on each call, replacing the one set for the previous row.
            dv.RowFilter = ChooseColumns + "='" + EscapeSql(oRow[ChooseColumns]?.ToString()) + "'";
            foreach (DataRowView view in dv)
            {
                for (int j = 0; j < view.Row.ItemArray.Length; j++)
                {
                    string columnName = view.Row.Table.Columns[j].ColumnName;

                    // ID is skipped, so the old row's ID is never copied into the new row.
                    if (columnName != "ID")
                    {
                        if (string.IsNullOrEmpty(oRow[columnName].ToString()))
                        {
                            oRow[columnName] = view[columnName];
                        }
                    }

                }
            }
        }
        public string GetNodeValue(XmlNode node, string NodeName)
        {
            // Returns the text of the first direct child whose name equals NodeName ignoring case,
            // or an empty string when node is null or nothing matches; for an Item element holding
            // a PMName child with text A, a call with pmname returns A. The empty string leaves
            // fields blank for GetDBValue to fill.
            if (node == null)
                return "";

            foreach (XmlNode xn in node.ChildNodes)
            {

                // Only direct children are searched, so values nested inside DetailZheng elements
                // are not reached.
                if (xn.Name.ToLower().Equals(NodeName.ToLower()))
                {
                    return xn.InnerText;
                }
            }
            return "";
        }


        protected virtual void btnOk_Click(object sender, EventArgs e)
        {
            // The new thread at once hands Do back to the UI thread through mainPanel.Invoke and
            // waits until it returns, so Do, its message boxes and all control changes run on the
            // UI thread, and the DoEvents calls in progress reporting keep the window responsive.
            Thread thdPrint = new Thread(() =>
            {
                mainPanel.Invoke(new MethodInvoker(() =>
                {
                    Do();
                }));
            });
            // The apartment state has to be set before Start.
            thdPrint.SetApartmentState(ApartmentState.STA);
            thdPrint.Start();
        }

        protected virtual void btnClose_Click(object sender, EventArgs e)
        {
            // Closing triggers GetHuiYuanInfo_FormClosing, which refreshes the current base form.
            this.Close();
        }
    }
}
