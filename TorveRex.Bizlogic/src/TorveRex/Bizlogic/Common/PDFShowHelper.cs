/*
 * Starts a local Nancy host that serves PDF files, builds the JavaScript command strings that
 * drive an embedded epTools PDF viewer, and runs batch signing of PDFs through EpSignatureApi.
 * StartService runs ThreadProc on an STA thread: it starts the host at PDFBaseUrl, falling back to
 * another port, and then InitIWebNet either launches iWebNet.exe or sets up the viewer in-process
 * through WebNetBiz. The command builders read their settings from the BasicDB.Instance and
 * TBContext.Instance singletons, and SwitchPath maps local paths under ROOT_PATH to URLs under
 * PDFBaseUrl. SignByPos gets a signature value, picks stamp positions (keyword hits from
 * GetNeedSignPostion adjusted by a ResetSignPositionNew overload, or one fixed point on every
 * page), signs into a temporary file and copies it over the source PDF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nancy.Hosting.Self;
using System.Threading;
using System.Net.NetworkInformation;
using Nancy;
using System.Net;
using System.IO;
using System.Diagnostics;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Bizlogic.@global;
using iTextSharp.text.pdf;
using EpSignature.epsignature.api;
using EpSignature.epsignature.bean;
using EpSignature.epsignature.bean.exceptions;
using EpSignature.epsignature.utils;
using TorveRex.Bizlogic.Helper;
using EpSignature.epsignature.bean.req;
using log4net.Core;
using ElnoLia;
namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// Keeps one piece of per-call state, TotalSignCount. Every other value is read from the
    /// BasicDB.Instance and TBContext.Instance singletons, so results change whenever that shared
    /// configuration changes between calls.
    /// </summary>
    public  class PDFShowHelper
    {
        public int PDFViewMode;

        /// <summary>
        /// Open-type codes that IsCefPdfType treats as viewer (H5) types and that make GetSignMode
        /// return "4". The list is public and mutable, so changing it changes both checks.
        /// </summary>
        public List<string> H5PdfTypeList = new List<string>() { "65", "70", "200", "201", "204", "156" };

        #region 业务接口
        /// <summary>
        /// 启动Nancy服务
        /// </summary>
        public  void ThreadProc()
        {
            // The first start uses the configured PDFBaseUrl. On any exception the base URL is
            // reset with StartPort + 1000 (for example 8000 becomes 9000) and the start is tried
            // once more. A second failure is not caught and ends this thread.
            try
            {
                NancyHost host = new NancyHost(new Uri(TBContext.Instance.PDFBaseUrl));
                host.Start();
            }
            catch (Exception ex)
            {
                Golobal.Log.Info("Nancy start error, reset startport.", ex);
                TBContext.Instance.ResetPDFBaseUrl(TBContext.Instance.StartPort + 1000);
                NancyHost host1 = new NancyHost(new Uri(TBContext.Instance.PDFBaseUrl));
                host1.Start();
            }
           
            // Reached only after one of the two host starts has succeeded, so the viewer is set up
            // after the URL that PDFs are served from is final.
            InitIWebNet();
        }

        /// <summary>
        /// 初始化浏览模块和远程端口
        /// </summary>
        public  void StartService()
        {
            // StartService returns at once and the host start runs on this thread. The STA
            // apartment is set before Start, because it cannot be changed once the thread is
            // running.
            Thread thread = new Thread(ThreadProc);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

        }


        /// <summary>
        /// 启动那网服务
        /// </summary>
        public void InitIWebNet()
        {
            // Two ways to set up the viewer. If iWebNet.exe sits next to the application it is
            // started as a separate process with "-ca <CAType>". Otherwise the same CA type is put
            // into iWebContext's parameter dictionary and initialised in-process.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\iWebNet.exe"))
            {

                ProcessStartInfo pInfo = new ProcessStartInfo();
                pInfo.UseShellExecute = false;
                pInfo.RedirectStandardOutput = true;
                pInfo.FileName = Path.Combine(System.Windows.Forms.Application.StartupPath, "iWebNet.exe");
                pInfo.CreateNoWindow = true;
                pInfo.Verb = "RunAs";
                pInfo.Arguments = "-ca " + BasicDB.Instance.Bid_CAType.ToString();
                Process p = new Process();
                p.StartInfo = pInfo;
                p.Start();
            }
            else
            {
                // The dictionary is cleared before the Add calls. Without this, a second call
                // would throw on the duplicate "CAType" key.
                iWebContext.Instance.Dic_Param.Clear();
                iWebContext.Instance.Dic_Param.Add("CAType", BasicDB.Instance.Bid_CAType.ToString());
                // PDFType is passed only when IsSupportBatchSign is anything other than "0", null
                // included. A non-empty InitH5PdfOpenType takes precedence over PdfOpenType here,
                // as in GetInitCmd and SignByPos.
                if (BasicDB.Instance.IsSupportBatchSign != "0")
                {
                    iWebContext.Instance.Dic_Param.Add("PDFType", string.IsNullOrEmpty(BasicDB.Instance.InitH5PdfOpenType) ? BasicDB.Instance.PdfOpenType : BasicDB.Instance.InitH5PdfOpenType);
                }
                // The log configuration is set at Info level before InitCaType runs.
                WebNetBiz.InitLog4netCfg(log4net.Core.Level.Info);

                WebNetBiz.InitCaType();
            }

        }
        #endregion

        #region 工具方法
        /// <summary>
        /// 获取可用端口
        /// </summary>
        /// <param name="startPort">开始</param>
        /// <param name="endPort">结束</param>
        /// <returns>可用端口</returns>
        public  int getAvaliablePort(int startPort, int endPort)
        {
            // The list of active TCP listeners is read once, before the loop, so a port taken
            // while the loop runs is not seen. The range is inclusive of endPort. If startPort >
            // endPort the loop never runs and the exception is thrown.
            IPGlobalProperties iproperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] usedports = iproperties.GetActiveTcpListeners();
            for (int port = startPort; port <= endPort; port++)
            {
                //添加防火墙例外。
                INetFwManger.NetFwAddPorts("EpH5SignPageTCP" + port, port, "TCP");
                // A firewall exception is added for every port that is tried, including ones that
                // then turn out to be busy and are skipped.
                INetFwManger.NetFwAddPorts("EpH5SignPageUDP" + port, port, "");
                if (PortInUse(port, usedports))
                { continue; }

                return port;
            }
            // Reached only when every port in the range is listed as active.
            throw new Exception("未找到可用端口");
        }

        /// <summary>
        /// 判断端口是否被占用
        /// </summary>
        /// <param name="port">端口号</param>
        /// <param name="ipEndPoints">以使用端口号</param>
        /// <returns></returns>
        public  bool PortInUse(int port, IPEndPoint[] ipEndPoints)
        {
            // A linear scan that compares only the port number and ignores the address, so a
            // listener on any local address counts as in use. An empty array gives false.
            bool inUse = false;
            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == port)
                {
                    inUse = true;
                    break;
                }
            }
            return inUse;
        }

        /// <summary>
        /// 转换PDF地址
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public  string SwitchPath(string path, bool islocal)
        {
            if (islocal)
            {
                path = path.Replace("\\", "/");
                if (!path.StartsWith(TBContext.Instance.ROOT_PATH))
                {
                    return path;
                }
                else
                {
                    // Replace swaps every occurrence of ROOT_PATH in the path, not only the
                    // leading one that the StartsWith test checked.
                    return path.Replace(TBContext.Instance.ROOT_PATH, TBContext.Instance.PDFBaseUrl);
                }
            }
            else
            {
                return path.Replace(TBContext.Instance.PDFBaseUrl, TBContext.Instance.ROOT_PATH).Split('?')[0];
            }
        }
          
        /// <summary>
        /// 根据工作空间判断路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public  bool IsInWorkSpace(string path)
        {
            path = path.Replace("\\", "/");
            // A plain string prefix test with no trailing separator after PDF_SPACE, done on the
            // slash-normalised path.
            return path.StartsWith(TBContext.Instance.ROOT_PATH + "/" + TBContext.Instance.PDF_SPACE);
        }
       
        #endregion
        #region iWeb接口
        /// <summary>
        /// 获取初始化指令
        /// </summary>
        /// <returns></returns>
        public virtual  string GetInitCmd(string CerSN,string SignMode,string Name="",bool keySignCon=false,bool isSmartSign=false)
        {
            // The SignMode argument is resolved through GetSignMode first, so configuration can
            // override what the caller passed.
            SignMode = GetSignMode(SignMode); 
            string ActionUrl = TBContext.Instance.PDFBaseUrl + "/common/doAction";
            // When SwitchSignMode is set, the mixed multi-config from GetSwitchSignConfig is
            // returned instead. In that case keySignCon, isSmartSign and InitKeyWord have no
            // effect.
            if (!string.IsNullOrEmpty(BasicDB.Instance.SwitchSignMode))
            {
           return  GetSwitchSignConfig(ActionUrl,CerSN,Name);
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["iwebnetport"] = TBContext.Instance.PDFBasePort.ToString();
            dic["isCloseSignDiv"] = "false";
            dic["actionurl"] = ActionUrl;
            dic["signMode"] = SignMode;
            dic["catype"] = BasicDB.Instance.Bid_CAType.ToString();
            dic["PDFType"] = string.IsNullOrEmpty(BasicDB.Instance.InitH5PdfOpenType) ? BasicDB.Instance.PdfOpenType : BasicDB.Instance.InitH5PdfOpenType;
            dic["LicenseKey"] = BasicDB.Instance.PdfDisplayCode;
            // CerSN is lower-cased, so it must not be null.
            dic["dognum"] = CerSN.ToLower();
            if (!string.IsNullOrEmpty(Name)) dic["name"] = Name;
            if (keySignCon) dic["keySignCon"] = "true";
            if(!string.IsNullOrEmpty(BasicDB.Instance.InitKeyWord))dic["initkeyword"] = BasicDB.Instance.InitKeyWord;
            // Exactly one of the two keys is sent: isSmartSign when true, otherwise isNewSign
            // taken from configuration.
            if (isSmartSign)dic["isSmartSign"]="true";
            if (!isSmartSign)dic["isNewSign"] = BasicDB.Instance.isNewSign;

            // The result is a JavaScript statement for the viewer page, with the settings
            // serialized as one JSON object argument.
            return "epTools.config(" + JSONHelper.JsonSerializer(dic) + ");";
        }

  

        /// <summary>
        /// 打开文档
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public virtual  string  GetOpenFileCmd(string filePath)
        {

            // The URL form of the path is placed unescaped inside a single-quoted JavaScript
            // literal, so the path must not contain a single quote.
            return "epTools.openFile('" + SwitchPath(filePath,true) + "')";
        }

        /// <summary>
        /// 获取滚动条位置
        /// </summary>
        /// <returns></returns>
        public virtual  string GetVScrollLocationCmd()
        {
            return "epTools.getCurrentPageIndex()";
        }

        /// <summary>
        /// 跨页
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual  string GoToPagePosCmd(int  index)
        {
            // The page index is passed as a quoted string, for example goToPage('3').
            return "epTools.goToPage('" + index.ToString() + "')"; 

        }


        /// <summary>
        /// IWeb实现关闭Pdf
        /// </summary>
        /// <returns></returns>
        public virtual  string CloseFile()
        {
            return "epTools.closeFile()";
        }

        /// <summary>
        /// 获取切换印章配置
        /// </summary>
        /// <returns></returns>
        public virtual  string GetSwitchSignConfig(string actionurl, string CertSN, string name)
        {
            // The main map uses OrgPdfOpenType as its fallback PDF type, where GetInitCmd uses
            // PdfOpenType. It carries no dognum, which only the second-mode maps get.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["signMode"] = BasicDB.Instance.SignMode;
            dic["catype"] = BasicDB.Instance.Bid_CAType.ToString();
            dic["actionurl"] = actionurl;
            dic["LicenseKey"] = BasicDB.Instance.PdfDisplayCode;
            dic["PDFType"] = string.IsNullOrEmpty(BasicDB.Instance.InitH5PdfOpenType) ? BasicDB.Instance.OrgPdfOpenType : BasicDB.Instance.InitH5PdfOpenType;
            dic["iwebnetport"] = TBContext.Instance.PDFBasePort.ToString();

            Dictionary<string, string> bztdic = new Dictionary<string, string>();
            bztdic["signMode"] = BasicDB.Instance.BZT_SignMode;
            bztdic["actionurl"] = actionurl;
            bztdic["dognum"] = CertSN;
            bztdic["catype"] =BasicDB.Instance.BZT_CAType.ToString();
            bztdic["PDFType"] = BasicDB.Instance.BZT_PdfOpenType; 
            bztdic["userid"] = "";
            if (!string.IsNullOrEmpty(name)) bztdic["name"] = name;
            //长沙CA证书链配置
            Dictionary<string, string> csCADic = new Dictionary<string, string>();
            csCADic["signMode"] = BasicDB.Instance.BZT_SignMode;
            csCADic["actionurl"] = actionurl;
            csCADic["dognum"] = CertSN;
            csCADic["userid"] = "";
            // The extra map with changshachain is added only when SwitchSignMode is exactly "2".
            csCADic["changshachain"] = "true";

            // The order is main, then the optional chain map, then the BZT map. When IsScanCode is
            // true the whole list is reversed, so the BZT map comes first.
            List<Dictionary<string, string>> mixConfigMaps = new List<Dictionary<string, string>>();
            mixConfigMaps.Add(dic);
            if (BasicDB.Instance.SwitchSignMode == "2") mixConfigMaps.Add(csCADic);
            mixConfigMaps.Add(bztdic);
            if (TBContext.Instance.IsScanCode)
                mixConfigMaps.Reverse();
            Dictionary<string, object> configdic = new Dictionary<string, object>();//总的
            configdic["actionurl"] = actionurl;
            // The top-level signMode is fixed at "99" and the per-mode settings travel in
            // mixConfigMaps.
            configdic["signMode"] = "99";
            if (!string.IsNullOrEmpty(name)) configdic["name"] = name;
            configdic["mixConfigMaps"] = mixConfigMaps;
            return "epTools.config(" + JSONHelper.JsonSerializer(configdic) + ");";

        }
        /// <summary>
        /// 根据文件类型判断显示控件类型
        /// </summary>
        /// <param name="FileType"></param>
        /// <param name="ControlType"></param>
        /// <returns></returns>
        public virtual bool SetCtlType(string FileType, string ControlType = "")
        {
            // An empty ControlType falls back to the current PdfOpenType. The viewer view is
            // chosen only when the type counts as a viewer type (or ViewHtmlURL is set and the
            // type equals BZT_PdfOpenType) and FileType is "1". IsShowH5 is written on every path
            // and matches the return value.
            if (string.IsNullOrEmpty(ControlType)) ControlType = BasicDB.Instance.PdfOpenType;
            if (IsCefPdfType(ControlType) ||
                (!string.IsNullOrEmpty(BasicDB.Instance.ViewHtmlURL) && ControlType.Equals(BasicDB.Instance.BZT_PdfOpenType)))
            {
                if (FileType == "1")
                {
                    TBContext.Instance.IsShowH5 = true;
                    return true;
                }
                else
                {
                    //切换回原来的印章类型
                    BasicDB.Instance.PdfOpenType = BasicDB.Instance.OrgPdfOpenType;
                }
            }
            TBContext.Instance.IsShowH5 = false;
            return false;
        }
        public virtual bool IsCefPdfType(string currentPdfType)
        {
            // The tests short-circuit left to right. "156" matches through the list, and "250"
            // matches through the numeric range 200–299. A code that fails the equality and list
            // tests and is not numeric makes Int32.Parse throw FormatException, so the second
            // branch is never reached for it.
            if (currentPdfType == TBContext.Instance.EMPCAType || currentPdfType == TBContext.Instance.EMPPdfType || H5PdfTypeList.Contains(currentPdfType) || (Int32.Parse(currentPdfType) >= 200 && Int32.Parse(currentPdfType) < 300))
            {
                return true;
            }
            else if (currentPdfType.Equals(BasicDB.Instance.OrgPdfOpenType) && BasicDB.Instance.OrgIWebNetMode
                || (currentPdfType.Equals(BasicDB.Instance.BZT_PdfOpenType) && BasicDB.Instance.BZT_IWebNetMode))
            {
                return true;
            }
            else return false;
        }
        /// <summary>
        /// 获取签名数
        /// </summary>
        /// <param name="pdffilepath"></param>
        /// <returns></returns>
        public   virtual string GetSignCountJS(string pdffilepath)
        {
            // Returns a fixed command; the viewer itself does the counting.
            return "epTools.getSignCount()";
        }


        /// <summary>
        /// iWeb5.4指定坐标签章 
        /// </summary>
        /// <returns></returns>
        public virtual string PositionSign(int page, float x, float y, string pwd, string nSignatureIndex = "")
        {
            // The values are joined straight into the call. For example, page 2, x 100.5, y 200,
            // pwd "123" and index "1" give epTools.positionSign(2,100.5,200,'123',1). Only pwd is
            // quoted.
            return "epTools.positionSign(" + page + "," + x + "," + y + ",'" + pwd + "'," + nSignatureIndex + ")";
        }

        //隐藏签章按纽
        public virtual string HideSignButton()
        {
            // Uses a fixed button index with the literal false.
            return ShowToolBarButton("33", "false");
        }
        //显示隐藏工具栏中的按钮 
        public string ShowToolBarButton(string btnIndex, string isNeedSign)
        {
            // Both arguments are inserted raw, so callers must pass valid JavaScript literals.
            return "epTools.showToolBarButton(" + btnIndex + "," + isNeedSign + ")";
        }
        /// <summary>
        /// 设置IWebnet删除签章时隐藏签章容器
        /// </summary>
        /// <returns></returns>
        public string SetDeleteCombtainerHide()
        {
            return "epTools.setDeleteCombtainerHide(\"1\")";
        }
        /// <summary>
        /// 设置不验证签章
        /// </summary>
        /// <returns></returns>
        public virtual string SetNoVerifySign(bool IsSetNoVerifySign=true)
        {
            // The flag reaches the viewer as the quoted string 'true' or 'false', not as a
            // JavaScript boolean.
            string isSetNoVerifySignStr = IsSetNoVerifySign ? "true" : "false";
            return "epTools.setNoVerifySign('" + isSetNoVerifySignStr + "')";
        }
        public virtual string SetDeleteContainersHide()
        {
            return "epTools.setDeleteContainerHide('1')";
        }
        /// <summary>
        /// 隐藏印章
        /// </summary>
        /// <returns></returns>
        public virtual string HiddenSignContent()
        {
            return "epTools.hiddenSignContent(true)";
        }
        /// <summary>
        /// 隐藏Logo
        /// </summary>
        /// <returns></returns>
        public virtual string HideLogo()
        {
            return "epTools.hideLog(true)";
        }

        public virtual string GetViewHtmlParams(Dictionary<string, string> dic)
        {
            // The dictionary must contain "FilePath", or KeyNotFoundException is thrown. The value
            // is appended as it is, with only backslashes turned into slashes.
            return "?filepath="+dic["FilePath"].Replace("\\", "/");
        }

        public virtual bool IsOnInit()
        {
            return false;
        }
        /// <summary>
        /// 获得印章模式
        /// </summary>
        public virtual string GetSignMode(string signMode)
        {
            // Later lines override earlier ones. The caller's value becomes "4" for listed open
            // types, then BZT_SignMode (when scanning) or SignMode (when not) replaces it if set,
            // and an empty result becomes "1". For example, "" with PdfOpenType "65", not scanning
            // and SignMode "" gives "4". "2" with IsScanCode and BZT_SignMode "3" gives "3".
            if (H5PdfTypeList.Contains(BasicDB.Instance.PdfOpenType)) signMode = "4";
            if (!string.IsNullOrEmpty(BasicDB.Instance.BZT_SignMode) && TBContext.Instance.IsScanCode) signMode = BasicDB.Instance.BZT_SignMode;
            if (!string.IsNullOrEmpty(BasicDB.Instance.SignMode) && !TBContext.Instance.IsScanCode) signMode = BasicDB.Instance.SignMode;
            if (string.IsNullOrEmpty(signMode)) signMode = "1";
            return signMode;
        }
        #region 批量签章
        /// <summary>
        /// The number of stamps placed by the last SignByPos call. It is reset to 0 at the start,
        /// so it stays 0 when that call returns an error.
        /// </summary>
        public int TotalSignCount = 0;
         
        /// <summary>
        /// 批量明章-默认指定位置签章
        /// </summary>
        /// <returns></returns>
        public virtual string SignByPos(string pdfpath,string signData, List<BatchSignInfo> signInfoList, bool isSmartSign,bool needPageRange)
        {
            // Returns "" on success and an error text otherwise, so callers test for an empty
            // string. When no signature value is supplied, the file's SM3 digest is Base64-encoded
            // and signed through CAContext with an empty action.
            TotalSignCount = 0;      
            if (string.IsNullOrEmpty(signData))
            {
                byte[] data = ComFunction.ConvertFileToByte(pdfpath);
                string pdfid = Convert.ToBase64String(PDFMergeUtil.degist4PDFSign(data, "SM3"));
                signData = TBContext.Instance.CAContext.EpSignData(pdfid, "");
            }
            if (string.IsNullOrEmpty(signData))
            {
                return "获取签名值失败！";
            }
            // imgwidth and imgheight are added later, and only in the fixed-position branch with a
            // supplied list.
            Dictionary<string, object> options = new Dictionary<string, object>();
            options["signMode"] = GetSignMode("");
            options["PDFType"] = string.IsNullOrEmpty(BasicDB.Instance.InitH5PdfOpenType) ?  BasicDB.Instance.PdfOpenType : BasicDB.Instance.InitH5PdfOpenType;
            options["catype"] = BasicDB.Instance.Bid_CAType.ToString();

            string signImg = "";
            string keyWord = "";
            string context = TBContext.Instance.CAContext.GetCertConext();
            int pageCount = ComFunction.GetPDFPages(pdfpath);
            DirectoryOpi.Exists(TBContext.Instance.TemplateTmpPath, true);
            // TemplateTmpPath is joined to the GUID file name with no separator, so it must
            // already end with one.
            string signPdfFile = TBContext.Instance.TemplateTmpPath + Guid.NewGuid().ToString() + ".pdf";
            // 传了印章内容默认为全部签章按指定位置签章
            EpSignature.epsignature.bean.req.MultiPageSignReq.Position officalPos = null;
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> posList = null;
            List<BatchSignInfoWithPos> NewPosList = null;
            // Each keyword hit is paired with its BatchSignInfo, because the reset steps group
            // positions by SignType or KeyWord. The ResetSignPositionNew overloads change the same
            // Position objects in place and return the list that is finally signed.
            // IfZnSignSizeFixed picks the page-size-aware overload.
            if (isSmartSign)//智能签章
            {
                posList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
                NewPosList = new List<BatchSignInfoWithPos>();
                foreach (BatchSignInfo info in signInfoList)
                {
                    List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> needSignPos = GetNeedSignPostion(info, pdfpath, pageCount, needPageRange);
                    foreach (var Positions in needSignPos)
                    {
                        BatchSignInfoWithPos BatchInfoWithPos = new BatchSignInfoWithPos();
                        BatchInfoWithPos.signInfo = info;
                        BatchInfoWithPos.position = Positions;
                        NewPosList.Add(BatchInfoWithPos);
                    }
                    posList = posList.Concat(needSignPos).ToList();
                }
                if (BasicDB.Instance.IfZnSignSizeFixed)
                {
                    posList = ResetSignPositionNew(NewPosList, pdfpath);
                }
                else
                {
                    posList = ResetSignPositionNew(NewPosList);
                }
            }
            else
            {
                // With no list, the default point (450, 300) and the first image from GetSignImg
                // are used; if that dictionary is empty, signImg stays "". With a list, only its
                // first entry is used, so a non-null list needs at least one element.
                float x = 450;
                float y = 300;
                if (signInfoList == null)
                {
                     Dictionary<string, string> imgInfo = GetSignImg();
                     foreach (KeyValuePair<string, string> item in imgInfo)
                     {
                         signImg = item.Value;
                         keyWord = "";
                         break;
                     }
                }
                else
                {
                    signImg = signInfoList[0].SignImg;
                    x = signInfoList[0].PositionX;
                    y = signInfoList[0].PositionY;
                    keyWord = signInfoList[0].KeyWord;
                    options["imgwidth"] = signInfoList[0].ImgWidth;
                    options["imgheight"] = signInfoList[0].ImgHeight;
                }
                // The fixed point is applied to every page of the document.
                officalPos = GetDefaultPosition(x, y, pageCount);
            }
          
            FileStream file;
            try
            {
                // The order of checks decides the mode. Smart positions always win, even as an
                // empty list. A keyword is possible only when a list was supplied. Otherwise the
                // fixed point goes on all pages. TotalSignCount becomes the number of positions,
                // 1, or the page count.
                if (posList != null)      //签出指定位置章
                {
                    file = EpSignature.epsignature.api.EpSignatureApi.pdfSignInfoByPosWithFileStream(pdfpath, signData, context, posList, options);
                    TotalSignCount = posList.Count;
                }
                else if (!string.IsNullOrEmpty(keyWord))
                {
                    file = EpSignature.epsignature.api.EpSignatureApi.pdfSignByKeywordWithFileStream(pdfpath, signInfoList[0].SignImg, signData, context, signInfoList[0].KeyWord, options);
                    TotalSignCount = 1;
                }
                else
                {
                    file = EpSignature.epsignature.api.EpSignatureApi.pdfSignInfoByPosWithFileStream(pdfpath, signImg, signData, context, officalPos, options);
                    TotalSignCount = officalPos.pages.Length;
                }

            }
            catch (Exception ex)
            {
                // Any signing exception is turned into its message, and the source PDF is left
                // unchanged.
                return ex.Message;
            }
            if (file != null)
            {
                // The signed stream is written to the temporary GUID file first, and then copied
                // over the source with overwrite. If the API returns null, nothing is written and
                // "" is still returned.
                ComFunction.FileStreamToFile(file, signPdfFile);
                File.Copy(signPdfFile, pdfpath, true);
            }
            return "";


        }
        /// <summary>
        /// 根据传进来的x,y,pageCount 默认为全部页码
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="pageCount"></param>
        /// <returns></returns>
        public EpSignature.epsignature.bean.req.MultiPageSignReq.Position GetDefaultPosition(float x, float y,int pageCount)
        {
            // The page list is 1-based and covers the whole document: pageCount 3 gives [1, 2, 3],
            // and 0 gives an empty array.
            EpSignature.epsignature.bean.req.MultiPageSignReq.Position officalPos = new EpSignature.epsignature.bean.req.MultiPageSignReq.Position();
            int[] arr1 = new int[pageCount];
            for (int i = 0; i < pageCount; i++)
            {
                arr1[i] = i + 1;
            }
            officalPos.pages = arr1;
            officalPos.x = x;
            officalPos.y = y;
            return officalPos;
        }
        /// <summary>
        ///  智能章批量签章 根据关键字获取签章坐标
        /// </summary>
        public virtual List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> GetNeedSignPostion(BatchSignInfo signInfo, string pdfPath, int pageCount, bool needPageRange)
        {
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> posList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();

            // Keywords containing "公章" map to type 1 and "法人章" to type 2. Any other keyword gives
            // type 0, which GetKeyWordByType turns into an empty list, so no position comes back.
            int signType = GetSignTypeByKeyWord(signInfo.KeyWord);
            List<string> keyWords = GetKeyWordByType(GetSignTypeByKeyWord(signInfo.KeyWord));
            if (keyWords.Count == 0)
            {
                return posList;
            }
            string jsonString;
            if (needPageRange && (!string.IsNullOrEmpty(BasicDB.Instance.SmartSignPageRange)))
            { 
                 // SmartSignPageRange is read as "first-last". For example, "1-3" limits the
                 // keyword search to pages 1 to 3. It is used only when the caller asks for a page
                 // range.
                 List<string> pageRangeStr = ComFunction.GetSplitList(BasicDB.Instance.SmartSignPageRange, '-');
                 PageRange p = new PageRange(int.Parse(pageRangeStr[0]), int.Parse(pageRangeStr[1]));
                 List<PageRange> pageRanges = new List<PageRange>() { p };//用于指定要搜索的页数范围
                jsonString = EpSignature.epsignature.api.EpSignatureApi.getKeyWordPositions(pdfPath, keyWords, pageRanges);
            }
            else
            { 
                jsonString = EpSignature.epsignature.api.EpSignatureApi.getKeyWordPositions(pdfPath, keyWords);
            }
            if (string.IsNullOrEmpty(jsonString))
            {
                return posList;
            }
            // The search result is expected as {"data":[{"positions":[{page, x, y, pagewidth,
            // pageheight}]}]}. All values are parsed from strings, so a missing key or an
            // unparsable number throws.
            var dic = JSONHelper.DeserializeObject<Dictionary<string, object>>(jsonString);
            var data = JSONHelper.DeserializeObject<List<object>>(dic["data"].ToString());
            foreach (var d in data)
            {
                var d1 = JSONHelper.DeserializeObject<Dictionary<string, object>>(d.ToString());
                var posis = JSONHelper.DeserializeObject<List<Dictionary<string, string>>>(d1["positions"].ToString());
                foreach (var signPos in posis)
                {
                    EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position pos = new EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position();
                    pos.page = int.Parse(signPos["page"]);
                    pos.signimg = signInfo.SignImg;//印章固定
                     
                    pos.x = float.Parse(signPos["x"]);
                    pos.y = float.Parse(signPos["y"]);

                    pos.imgwidth = float.Parse(signInfo.ImgWidth);//如果为空而又使用智能章导入会报错
                    pos.imgheight = float.Parse(signInfo.ImgHeight);
                    float width = float.Parse(signPos["pagewidth"]);
                    float height = float.Parse(signPos["pageheight"]);
                    // When SmartSignType is "1", a hit is kept only if no kept position on its
                    // page already uses the same image and it lies inside the page size, which
                    // leaves at most one stamp per page and image. Any other SmartSignType keeps
                    // every hit.
                    if (
                         //去除重复的盖章坐标
                         (posList.Where(e => e.page.Equals(int.Parse(signPos["page"])) //如果页数相同
                         && e.signimg.Equals(signInfo.SignImg)).ToList().Count == 0//且章类型相同
                         //去除错误的盖章坐标
                         && pos.x >= 0 && pos.x <= width && pos.y >= 0 && pos.y <= height)
                         || BasicDB.Instance.SmartSignType != "1")
                    {
                        posList.Add(pos);
                    }
                }
            }

            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> notRepeatList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();

            // For type 1, every page from 1 to pageCount that has no hit gets a default stamp at
            // (100, 400). For example, with 3 pages and a hit only on page 2, pages 1 and 3 get
            // the default.
            if (signType == 1)
            {
                int index = 1;
                while (index <= pageCount)
                {
                    if (posList.Where(e => e.page == index).ToList().Count > 0)//如果该页码范围内已有
                    {
                    }
                    else//如果该页码范围内没有，默认指定位置签章
                    {
                        EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position pos = new EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position();
                        pos.page = index;
                        pos.signimg = signInfo.SignImg;//印章固定
                        pos.x = 100;
                        pos.y = 400;

                        pos.imgwidth = float.Parse(signInfo.ImgWidth);//如果为空而又使用智能章导入会报错
                        pos.imgheight = float.Parse(signInfo.ImgHeight);
                        posList.Add(pos);
                    }
                    index++;
                }
            }
            //处理-签章坐标成对
            var signInfoData = EpSignature.epsignature.api.EpSignatureApi.getSignInfoList(pdfPath);
            var signdata = JSONHelper.DeserializeObject<List<Dictionary<string, object>>>(signInfoData);
                
            foreach (var signPos in posList)
            {
                // A position clashes with an existing signature on the same page when both the x
                // and the y difference are under 80. Only the first clash is used, and it moves x
                // to that signature's x minus 110: an existing stamp at (300, 200) and a new one
                // at (340, 230) give x = 190. Every position is returned, moved or not.
                float difference = 80;
                List<Dictionary<string, object>> signImgPos= signdata.Where(e => 
                Math.Abs(float.Parse(JSONHelper.DeserializeObject<Dictionary<string, string>>(e["pos"].ToString())["x"]) - signPos.x) < difference 
                && Math.Abs(float.Parse(JSONHelper.DeserializeObject<Dictionary<string, string>>(e["pos"].ToString())["y"].ToString()) - signPos.y) < difference 
                && int.Parse(JSONHelper.DeserializeObject<Dictionary<string, string>>(e["pos"].ToString())["page"]) == signPos.page).ToList();
                if (signImgPos.Count>0)
                {
                    signPos.x = float.Parse(JSONHelper.DeserializeObject<Dictionary<string, string>>(signImgPos[0]["pos"].ToString())["x"])-110;//110是经验值
                }
                notRepeatList.Add(signPos);
            }
            return notRepeatList;
        
        }
        /// <summary>
        ///  智能章批量签章 iWeb坐标系转换为Itextsharp坐标系
        /// </summary>
        public virtual List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> ResetSignPosition(List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> posList)
        {
            // Positions with imgheight over 100 are treated as large stamps. Each one is compared
            // only with the first stamp of height 100 or less on its page. If the distance between
            // their points is less than the mean of the two heights, the large stamp is marked.
            // For example, large (200, 200) with h 120 and small (230, 240) with h 40 are 50
            // apart, which is under 80, so the large one is marked.
            List<int> pageCountList = new List<int>();
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> itextnotRepeatList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();

            #region 防止生成的手动签章和存储的印章重合的问题
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> officalList = posList.Where(e => e.imgheight > 100).ToList();
            foreach (var officalPos in officalList)
            {
                List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> signPosList = posList.Where(e => e.imgheight <= 100 && e.page == officalPos.page).ToList();
                if (signPosList.Count == 0)
                    continue;
                var signPos = signPosList[0];
                double length = Math.Sqrt(Math.Pow((officalPos.x - signPos.x), 2) + Math.Pow((officalPos.y - signPos.y), 2));
                double pingfangcha = (officalPos.imgheight + signPos.imgheight) / 2;
                if (length < (officalPos.imgheight + signPos.imgheight) / 2)
                {
                    pageCountList.Add(officalPos.page);
                    itextnotRepeatList.Add(officalPos);
                }
            }
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> notRepeatList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            foreach (var signPos in posList)
            {
                // A marked stamp moves left and down by half its height, so (200, 200) with h 120
                // becomes (140, 140). Any negative coordinate is then raised by twice the height.
                if(itextnotRepeatList.Contains(signPos)&& signPos.imgheight > 100)
                {
                    signPos.x -= (float)(signPos.imgheight) / 2;
                    signPos.y -= (float)(signPos.imgheight) / 2;
                }
                if(signPos.x<0)
                {
                    signPos.x +=(float) signPos.imgheight*2;
                }
                if(signPos.y<0)
                {
                    signPos.y +=(float) signPos.imgheight*2;
                }
                notRepeatList.Add(signPos);
            }
            #endregion
            return notRepeatList;
        }
        
        /// <summary>
        ///  智能章批量签章 iWeb坐标系转换为Itextsharp坐标系
        /// </summary>
        public virtual List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> ResetSignPositionNew(List<BatchSignInfoWithPos> NewPosList)
        {
            List<int> pageCountList = new List<int>();
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> itextnotRepeatList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            #region 防止生成的手动签章和存储的印章重合的问题
        
            #region 先处理矩形
            // SignType "1", or an empty SignType with imgheight over 100, puts a position in the
            // first group. SignType "2" or "3", or an empty SignType with height 100 or less, puts
            // it in the second group, which is matched on the same page. The overlap test is the
            // same distance-versus-mean-height rule as in ResetSignPosition.
            List<BatchSignInfoWithPos> officalList = NewPosList.Where(e=>(!string.IsNullOrEmpty(e.signInfo.SignType) && e.signInfo.SignType == "1")||
                (string.IsNullOrEmpty(e.signInfo.SignType) &&e.position.imgheight> 100)).ToList();
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> posList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            foreach (var Pos in officalList)
            {
                posList.Add(Pos.position);
            }
            #endregion
            if (officalList.Count > 0)
            {
                foreach (var officalPos in posList)
                {
                    List<BatchSignInfoWithPos> signInfoWithPos = NewPosList.Where(e => ((!string.IsNullOrEmpty(e.signInfo.SignType) && (e.signInfo.SignType == "2" || e.signInfo.SignType == "3"))|| (string.IsNullOrEmpty(e.signInfo.SignType) && e.position.imgheight <= 100))&& e.position.page == officalPos.page).ToList();
                    List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> signPosList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> ();
                    foreach (var Pos in signInfoWithPos)
                    {
                        signPosList.Add(Pos.position);
                    }
                    if (signPosList.Count == 0)
                        continue;
                    var signPos = signPosList[0];
                    double length = Math.Sqrt(Math.Pow((officalPos.x - signPos.x), 2) + Math.Pow((officalPos.y - signPos.y), 2));
                    double pingfangcha = (officalPos.imgheight + signPos.imgheight) / 2;
                    if (length < (officalPos.imgheight + signPos.imgheight) / 2)
                    {
                        pageCountList.Add(officalPos.page);
                        itextnotRepeatList.Add(officalPos);
                    }
                }
            }
            #endregion
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> notRepeatList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> posList1 = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            foreach (var Pos in NewPosList)
            {
                posList1.Add(Pos.position);
            }
            // Every position is kept, and the checks treat (x, y) as the centre of the image.
            // Marked ones move by half their height, as before. A negative x is raised by twice
            // the width and a negative y by twice the height. If half the image still crosses the
            // left or bottom edge, one more width or height is added: x = 10 with w 40 gives 10 −
            // 20 < 0, so x becomes 50.
            foreach (var signPos in posList1)
            {
                if (itextnotRepeatList.Contains(signPos))
                {
                    signPos.x -= (float)(signPos.imgheight) / 2;
                    signPos.y -= (float)(signPos.imgheight) / 2;
                }
                if (signPos.x < 0)
                {
                    signPos.x += (float)signPos.imgwidth * 2;
                }
                if (signPos.y < 0)
                {
                    signPos.y += (float)signPos.imgheight * 2;
                }
                if (signPos.x - (float)signPos.imgwidth / 2 < 0)
                {
                    signPos.x += (float)signPos.imgwidth;
                }
                if (signPos.y - (float)signPos.imgheight / 2 < 0)
                {
                    signPos.y += (float)signPos.imgheight;
                }
                notRepeatList.Add(signPos);
            }
            return notRepeatList;
        }
        /// <summary>
        ///  智能章批量签章 iWeb坐标系转换为Itextsharp坐标系
        /// </summary>
        private List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> ResetSignPositionNew(List<BatchSignInfoWithPos> NewPosList, string pdfPath)
        {
            // The PdfReader supplies the page sizes and is closed in both branches. Only entries
            // whose KeyWord is exactly "公章" or "法人章" can appear in the result; entries with any
            // other keyword are not returned.
            PdfReader reader = new PdfReader(pdfPath);
            iTextSharp.text.Rectangle pageSize = null;
            int nextPage=0;
            int firstPage = 0;
            int lastPage=0;
            #region 防止关键字印章和印章重合的问题
            List<BatchSignInfoWithPos> SmartSignList = NewPosList.Where(e => !string.IsNullOrEmpty(e.signInfo.KeyWord) && e.signInfo.KeyWord=="公章").ToList();
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> OfficalSignDistanceList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            foreach (var SmartPos in SmartSignList)
            {
                nextPage = SmartPos.position.page;
                pageSize = reader.GetPageSize(SmartPos.position.page);
                // The "公章" centres are kept at least 65.6 from each page edge; one that is too
                // close is set to 69.6 from that edge. For example, on a page 595 wide, x = 560
                // gives 560 + 65.6 ≥ 595, so x becomes 525.4.
                if (SmartPos.position.x - 65.6 <= 0)
                    SmartPos.position.x = (float)69.6;
                if (SmartPos.position.x + 65.6 >= pageSize.Width)
                    SmartPos.position.x = (float)(pageSize.Width - 69.6);
                if (SmartPos.position.y - 65.6 <= 0)
                    SmartPos.position.y = (float)69.6;
                if (SmartPos.position.y + 65.6 >= pageSize.Height)
                    SmartPos.position.y = (float)(pageSize.Height - 69.6);
                OfficalSignDistanceList.Add(SmartPos.position);
            }
            #endregion
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> NewPosition = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            if (OfficalSignDistanceList.Count == 0)
            {
                // When there is no "公章" entry, only the "法人章" entries are returned. Their x uses a
                // 40 margin and is set 44 from the edge. Their y uses a half-extent of (0.8h +
                // 4)/2 and is set to 0.4h + 6 from the edge: with h 50 the half-extent is 22, so y
                // = 15 becomes 26.
                List<BatchSignInfoWithPos> BankSignList = NewPosList.Where(e => !string.IsNullOrEmpty(e.signInfo.KeyWord) && e.signInfo.KeyWord == "法人章").ToList();
                foreach (var BankPos in BankSignList)
                {
                    firstPage = BankPos.position.page;
                    pageSize = reader.GetPageSize(BankPos.position.page);
                    if (BankPos.position.x - 40 <= 0)
                        BankPos.position.x = (float)44;
                    if (BankPos.position.x + 40 >= pageSize.Width)
                        BankPos.position.x = (float)(pageSize.Width - 44);
                    if (BankPos.position.y- ((BankPos.position.imgheight*0.8)+4)/2 <= 0)
                        BankPos.position.y = (float)(BankPos.position.imgheight*0.4+6);
                    if (BankPos.position.y + ((BankPos.position.imgheight * 0.8) + 4)/2 >= pageSize.Height)
                        BankPos.position.y = (float)(pageSize.Height - BankPos.position.imgheight * 0.4-6);
                    NewPosition.Add(BankPos.position);
                }
                reader.Close();
            }
            else
            {
                foreach (var officalPos in OfficalSignDistanceList)
                {
                    // Only the page of the previous entry is compared. The first entry always goes
                    // on because lastPage starts at 0, and an entry on the same page as the one
                    // before it is added as already clamped, without pairing.
                    if (officalPos.page == lastPage)
                    {
                        NewPosition.Add(officalPos);
                        continue;
                    }
                    lastPage = officalPos.page;
                    // Only "法人章" stamps on the same page as this "公章" entry are paired with it.
                    // They are clamped with the same margins as above, and only the first one
                    // moves the pair apart.
                    List<BatchSignInfoWithPos> signInfoWithPos = NewPosList.Where(e => !string.IsNullOrEmpty(e.signInfo.KeyWord) && e.signInfo.KeyWord == "法人章" && e.position.page == officalPos.page).ToList();
                    List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> signPosList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
                    foreach (var Pos in signInfoWithPos)
                    {
                        signPosList.Add(Pos.position);
                    }
                    if (signPosList.Count == 0)
                    {
                        NewPosition.Add(officalPos);
                        continue;
                    }
                    for (int i = 0; i < signPosList.Count; i++)
                    {
                        pageSize = reader.GetPageSize(officalPos.page);
                        if (signPosList[i].x - 40 <= 0)
                            signPosList[i].x = (float)44;
                        if (signPosList[i].x + 40 >= pageSize.Width)
                            signPosList[i].x = (float)(pageSize.Width - 44);
                        if (signPosList[i].y - ((signPosList[i].imgheight * 0.8) + 4) / 2 <= 0)
                            signPosList[i].y = (float)(signPosList[i].imgheight * 0.4 + 6);
                        if (signPosList[i].y + ((signPosList[i].imgheight * 0.8) + 4) / 2 >= pageSize.Height)
                            signPosList[i].y = (float)(pageSize.Height - signPosList[i].imgheight * 0.4 - 6);
                    }
                    var signPos = signPosList[0];
                    // If the first "法人章" lies left of the "公章" by up to 105.6 and their y values
                    // differ by at most 0.4h + 67.6, the "公章" is put 109.6 to its right. For
                    // example, "公章" x 300 and "法人章" x 250 at the same y with h 50 give x 359.6. If
                    // that reaches the right edge margin, both are pulled back 109.6 apart.
                    if (signPos.x < officalPos.x && signPos.x >= officalPos.x - 105.6 && Math.Abs(signPos.y - officalPos.y) <= (signPos.imgheight * 0.4) + 67.6)
                    {
                        officalPos.x = signPos.x + 109.6f;
                        if (officalPos.x + 65.6 >= pageSize.Width)
                        {
                            officalPos.x = (float)(pageSize.Width - 69.6);
                            signPosList[0].x = (float)(pageSize.Width - 69.6 - 109.6);
                        }
                    }
                    else if (signPos.x >= officalPos.x && signPos.x <= officalPos.x + 105.6 && Math.Abs(signPos.y - officalPos.y) <= (signPos.imgheight * 0.4) + 67.6)
                    {
                        officalPos.x = signPos.x - 109.6f;
                        if (officalPos.x - 65.6 <= 0)
                        {
                            officalPos.x = (float)(69.6);
                            signPosList[0].x = (float)(69.6 + 109.6);
                        }
                    }
                    else if (officalPos.y >= signPos.y && officalPos.y - signPos.y < signPos.imgheight * 0.4 + 67.6)
                    {
                        officalPos.y = signPos.y - 109.6f;
                        if (officalPos.y - 65.6 <= 0)
                        {
                            officalPos.y = (float)(69.6);
                            signPosList[0].y = (float)(69.6 + 109.6);
                        }
                    }
                    else if (signPos.y >= officalPos.y && signPos.y - officalPos.y < signPos.imgheight * 0.4 + 67.6)
                    {
                        officalPos.y = signPos.y + 109.6f;
                        if (officalPos.y + 65.6 >= pageSize.Height)
                        {
                            officalPos.y = (float)(pageSize.Height - 69.6);
                            signPosList[0].y = (float)(pageSize.Height - 69.6 - 109.6);
                        }
                    }
                    // The "公章" goes first, followed by every "法人章" stamp of its page.
                    NewPosition.Add(officalPos);
                    NewPosition.AddRange(signPosList);
                }
                reader.Close();
            }
            return NewPosition;
        }

        /// <summary>
        ///  智能章批量签章 iWeb坐标系转换为Itextsharp坐标系
        /// </summary>
        public virtual List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> ResetSignPositionNew(List<BatchSignInfoWithPos> NewPosList, string pdfPath,bool Type)
        {
            // The bool parameter only selects this overload; its value is not read. The grouping
            // and the low-edge corrections are those of the one-argument overload, with extra
            // clamps against each page's size.
            PdfReader reader = new PdfReader(pdfPath);
            iTextSharp.text.Rectangle pageSize = null;
            List<int> pageCountList = new List<int>();
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> itextnotRepeatList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            #region 防止生成的手动签章和存储的印章重合的问题

            #region 先处理矩形
            List<BatchSignInfoWithPos> officalList = NewPosList.Where(e => (!string.IsNullOrEmpty(e.signInfo.SignType) && e.signInfo.SignType == "1") ||
                (string.IsNullOrEmpty(e.signInfo.SignType) && e.position.imgheight > 100)).ToList();
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> posList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            foreach (var Pos in officalList)
            {
                posList.Add(Pos.position);
            }
            #endregion
            if (officalList.Count > 0)
            {
                foreach (var officalPos in posList)
                {
                    List<BatchSignInfoWithPos> signInfoWithPos = NewPosList.Where(e => ((!string.IsNullOrEmpty(e.signInfo.SignType) && (e.signInfo.SignType == "2" || e.signInfo.SignType == "3")) || (string.IsNullOrEmpty(e.signInfo.SignType) && e.position.imgheight <= 100)) && e.position.page == officalPos.page).ToList();
                    List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> signPosList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
                    foreach (var Pos in signInfoWithPos)
                    {
                        signPosList.Add(Pos.position);
                    }
                    if (signPosList.Count == 0)
                        continue;
                    var signPos = signPosList[0];
                    double length = Math.Sqrt(Math.Pow((officalPos.x - signPos.x), 2) + Math.Pow((officalPos.y - signPos.y), 2));
                    double pingfangcha = (officalPos.imgheight + signPos.imgheight) / 2;
                    if (length < (officalPos.imgheight + signPos.imgheight) / 2)
                    {
                        pageCountList.Add(officalPos.page);
                        itextnotRepeatList.Add(officalPos);
                    }
                }
            }
            #endregion
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> notRepeatList = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position> posList1 = new List<EpSignature.epsignature.bean.req.MultiPageWithUnfxiedPosSignReq.Position>();
            foreach (var Pos in NewPosList)
            {
                posList1.Add(Pos.position);
            }
             
            foreach (var signPos in posList1)
            {
                pageSize = reader.GetPageSize(signPos.page);
                if (itextnotRepeatList.Contains(signPos))
                {
                    signPos.x -= (float)(signPos.imgheight) / 2;
                    signPos.y -= (float)(signPos.imgheight) / 2;
                }
                if (signPos.x < 0)
                {
                    signPos.x += (float)signPos.imgwidth * 2;
                }
                if (signPos.y < 0)
                {
                    signPos.y += (float)signPos.imgheight * 2;
                }
                if (signPos.x-(float)signPos.imgwidth / 2 < 0)
                {
                    signPos.x += (float)signPos.imgwidth;
                }
                if (signPos.y -(float)signPos.imgheight / 2 < 0)
                {
                    signPos.y += (float)signPos.imgheight;
                }
                // If the image's full width runs past the page, x is set to page width minus twice
                // the width. Then, if half the width still overflows, one width is taken off. For
                // example, width 595, w 100 and x 520 give 620 > 595, so x = 395. The same is done
                // for y with the height.
                if (signPos.x + signPos.imgwidth > pageSize.Width)
                {
                    signPos.x = pageSize.Width - (float)signPos.imgwidth*2 ;
                }
                if (signPos.y + signPos.imgheight> pageSize.Height)
                {
                    signPos.y = pageSize.Height - (float)signPos.imgheight*2;
                }
                if (signPos.x + (float)signPos.imgwidth / 2 > pageSize.Width)
                {
                    signPos.x -= (float)signPos.imgwidth;
                }
                if (signPos.y + (float)signPos.imgheight / 2 > pageSize.Height)
                {
                    signPos.y -= (float)signPos.imgheight;
                }

                notRepeatList.Add(signPos);
            }
            reader.Close();
            return notRepeatList;
        }



        public List<string> GetKeyWordByType(int signType)
        {
            List<string> keyWords = new List<string>();
            // SmartSignKeyWord must contain ';', otherwise no keyword is returned, even for type
            // 1. Groups are chosen by the 1-based signType. Commas separate keywords inside a
            // group. For example, "x,y;z" with type 2 gives ["z"]. An out-of-range type gives an
            // empty list.
            if (!BasicDB.Instance.SmartSignKeyWord.Contains(";")) return keyWords;
            string[] signConfig = BasicDB.Instance.SmartSignKeyWord.Split(';');
            if (signType < 1 || signType > signConfig.Length) return keyWords;
            if (signConfig[signType - 1].Contains(","))
            {
                keyWords = signConfig[signType - 1].Split(',').ToList();
            }
            else
            {
                if (!string.IsNullOrEmpty(signConfig[signType - 1]))
                {
                    keyWords.Add(signConfig[signType-1]);
                }
             }
            // The filter is copied with ToList before the loop, so adding to keyWords does not
            // change the sequence being enumerated. For a word like "A(B)" the four added forms
            // are "A(B)", "A（B)", "A(B）" and "A（B）", covering every mix of ASCII and full-width
            // brackets. Distinct then removes repeats.
            foreach (var inputStr in keyWords.Where(e => e.Contains("(") || e.Contains(")") || e.Contains("（") || e.Contains("）")).ToList())
            {
                keyWords.Add(inputStr.Replace('（', '(').Replace('）', ')'));
                keyWords.Add(inputStr.Replace('(', '（').Replace('）', ')'));
                keyWords.Add(inputStr.Replace('（', '(').Replace(')', '）'));
                keyWords.Add(inputStr.Replace('(', '（').Replace(')', '）'));
            }
            return keyWords.Distinct().ToList();
        }
        /// <summary>
        /// 根据关键字判断印章类型
        /// </summary>
        /// <param name="keyWord"></param>
        public int GetSignTypeByKeyWord(string keyWord)
        {
            // "公章" is checked first, so a keyword containing both words gives 1. A null keyword
            // throws.
            if (keyWord.Contains("公章"))
                return 1;
            else if (keyWord.Contains("法人章"))
                return 2;
            else
                return 0;
        }

        /// <summary>
        /// 批量获取签名值
        /// </summary>
        public Dictionary<string, string> GetPDFSignData(List<string> pdfList, string CurrentAcion = "")
        {
            // An empty list returns at once, without calling the CA. Each file is read and
            // SM3-digested in list order, and all digests are signed in one batch call. Results
            // are matched to paths by index, so they must come back in the same order. A repeated
            // path makes Dictionary.Add throw ArgumentException.
            var signDataDic = new Dictionary<string, string>();
            if (pdfList.Count == 0)
                return signDataDic;
            List<string> PdfDigestStr = new List<string>();
            foreach (string pdffilepath in pdfList)
            {
                //执行签名值获取
                var data = ComFunction.ConvertFileToByte(pdffilepath);
                var dataDigest = Convert.ToBase64String(PDFMergeUtil.degist4PDFSign(data, "SM3"));
                PdfDigestStr.Add(dataDigest);
            }
            string[] signDatas = TBContext.Instance.CAContext.EpSignData(PdfDigestStr.ToArray(), CurrentAcion);
            int i = 0;
            if (signDatas.Length == 0)
                return signDataDic;
            else
            {
                foreach (string pdffilepath in pdfList)
                {
                    signDataDic.Add(pdffilepath, signDatas[i]);
                    i++;
                }
            }
            return signDataDic;
        }
        /// <summary>
        /// 获取印章IMG
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetSignImg()
        {
            Dictionary<string, string> ImgDic = new Dictionary<string, string>();
            try
            {
                // The image string is read on an STA thread. Entries are separated by "|||" and
                // each has the form "key@@@value". For example, "a@@@x|||b@@@y" gives {a: x, b:
                // y}.
                string ImgStr = WebNetBiz.RuninSTAThread<string>(() => iWebContext.Instance.PDFBase.GetImgStr(0, BasicDB.Instance.PdfDisplayCode));
                if (ImgStr.Contains("|||"))
                {
                    foreach (string eachImg in ImgStr.Split(new string[] { "|||" }, StringSplitOptions.None))
                    {
                        ImgDic.Add(eachImg.Split(new string[] { "@@@" }, StringSplitOptions.None)[0], eachImg.Split(new string[] { "@@@" }, StringSplitOptions.None)[1]);
                    }
                }
                else
                {
                    ImgDic.Add(ImgStr.Split(new string[] { "@@@" }, StringSplitOptions.None)[0], ImgStr.Split(new string[] { "@@@" }, StringSplitOptions.None)[1]);

                }
            }
            catch
            {

            }
            return ImgDic;
        }

        #endregion
        #endregion
        #region 企业印章相关接口
        /// <summary>
        /// 检测文档不同页签章个数。
        /// </summary>
        /// <param name="pdfPath">待验证的pdf文档路径。</param>
        public Dictionary<int, int> InspectSealCountByPage(string pdfPath)
        {
            // This method and the next two pass the path straight to EpSignatureApi and return its
            // result unchanged.
            return EpSignatureApi.inspectSealCountByPage(pdfPath);
        }
        /// <summary>
        /// 验证文档有效性
        /// </summary>
        /// <param name="pdfPath"></param>
        /// <returns></returns>
        public string VerifyValidOfPDFSeal(string pdfPath)
        {
            return EpSignatureApi.verifyValidOfPDFSeal(pdfPath);
        }

        /// <summary>
        /// 获取印章数量
        /// </summary>
        /// <param name="pdfPath"></param>
        /// <returns></returns>
        public string GetSignInfoList(string pdfPath)
        {
            return EpSignatureApi.getSignInfoList(pdfPath);
        }

        /// <summary>
        /// 获取实际的的签章后的pdf文件地址
        /// </summary>
        /// <param name="filePath">文件地址(本地文件或URL)</param>
        /// <returns></returns>
        public virtual string GetRealSignedPDFPath(string filePath)
        {
            if (!filePath.StartsWith("http"))
            { return ""; }
            else
            {
                try
                {
                    int start = filePath.LastIndexOf('/');
                    int length = filePath.IndexOf('?');
                    string path = filePath.Substring(start + 1, length - start - 1);
                    return path;
                }
                catch
                {
                    return "";
                }
            }
        }
        #endregion
    }
}
