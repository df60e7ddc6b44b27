/*
 * Emits browser JavaScript and object markup for two PDF viewer variants nested in EpDocShowCtl,
 * and runs server-side helpers that count, check and merge seals in PDF files. The host control
 * calls each variant's script methods (InitScript, FunctionScript, OpenScript, CloseScript, and
 * CreateObjScript for PDF45) and writes the returned text into the page. Every emitted function is
 * named and resolved through parent.ID and parent.ObjId, so the page must contain a matching
 * {ID}pdf frame with hidden fields such as hidCreateObject, hidMergePDF and hidSignIndex. The
 * server helpers each build a hidden off-screen WinForms Form, host an ActiveX wrapper on it, and
 * dispose or close the form in a finally block. GetImgCnt in both variants counts the
 * '|'-separated output of GetImgStr, and PDF45 keeps its only instance state in appSettingValue,
 * which InitScript writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using Alvorio.ZTB;
using Alvorio;
using System.Configuration;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// PDF文档显示控件
    /// </summary>
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// PDF4.4服务器版
        /// </summary>
        public partial class PDF44 : AbstractDoc, IPdf
        {

            #region 抽象方法
            /// <summary>
            /// 初始化js
            /// </summary>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                // The permission flags only decide how many empty lines come first, from zero up
                // to seven (5 + 1 + 1). Whatever their values, the returned text always ends by
                // loading the document into AtlSeal0 and showing its signature list.
                StringBuilder sb = new StringBuilder();
                if (!parent.CanOpenCloseFile)
                {
                    sb.AppendLine("");
                    sb.AppendLine("");
                    sb.AppendLine("");
                    sb.AppendLine("");
                    sb.AppendLine("");
                }
                if (!parent.CanPrintFile)
                {
                    sb.AppendLine("");
                }
                if (!parent.CanSignFile)
                {
                    sb.AppendLine("");
                }
                // These two calls use the page-level document.all rather than the {ID}pdf frame.
                // This differs from the functions built in FunctionScript, so the AtlSeal0 element
                // must be reachable from the page that runs this init script.
                sb.AppendLine("document.all('AtlSeal0').LoadDocument();");
                sb.AppendLine("document.all('AtlSeal0').ShowSignList();");
                return sb.ToString();
            }

            /// <summary>
            /// PDF44 contributes no open-time script, so the host receives an empty string.
            /// </summary>
            public override string OpenScript()
            {
                return "";
            }
            /// <summary>
            /// java封装右键和工具栏部分
            /// </summary>
            /// <returns></returns>
            public override string CloseScript()
            {
                return "";
            }

            /// <summary>
            /// 脚本方法封装
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each appended chunk ends with the text "function ", and the next chunk supplies
                // the name that follows it; the first call emits the keyword alone. The line break
                // AppendLine inserts between keyword and name is legal JavaScript whitespace. For
                // parent.ID "doc1", the first function becomes doc1OpenFile and works on
                // doc1pdf.all('AtlSeal0'). The prefix keeps two controls on the same page from
                // clashing.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("function ");
                // OpenFile returns without doing anything while the hidden field hidCreateObject
                // in the {ID}pdf frame is empty. Otherwise it loads the document and shows its
                // signature list.
                sb.AppendLine(parent.ID + "OpenFile(){\r\n" +
                    "if(!" + parent.ID + "pdf.all('hidCreateObject').value) return ;\r\n" +
                    parent.ID + "pdf.all('AtlSeal0').LoadDocument();\r\n" +
                    parent.ID + "pdf.all('AtlSeal0').ShowSignList();\r\n" +
                    "}\r\nfunction ");

                // MergeOpenFile acts only when hidMergePDF holds text, meaning the ';'-joined list
                // of paths that SaveServer has accumulated. It hands that list to MarkFita and
                // then refreshes the signature list.
                sb.AppendLine(parent.ID + "MergeOpenFile(){\r\n" +
                    "var para ,parasign\r\n" +
                    " if (" + parent.ID + "pdf.document.all('hidMergePDF').value!=\"\"){\r\n" +
                    "parasign=" + parent.ID + "pdf.document.all('hidSignIndex').value.toString();\r\n" +
                    "para=" + parent.ID + "pdf.document.all('hidMergePDF').value.toString();\r\n" +
                    parent.ID + "pdf.all('AtlSeal0').MarkFita(para);\r\n" +
                    parent.ID + "pdf.all('AtlSeal0').ShowSignList();\r\n" +
                    "}\r\n" +
                    "}\r\nfunction ");

                // GetSelectSealInfo gives "" for index -1 and the control's seal info for any
                // other index. When LoadDocument does not return 0, str is never assigned, so the
                // function returns undefined.
                sb.AppendLine(parent.ID + "GetSelectSealInfo(index){\r\n" +
                    "var str;\r\n" +
                    "if(" + parent.ID + "pdf.all(\"AtlSeal0\").LoadDocument()==0){\r\n" +
                    "if (index==-1)\r\n" +
                    "str=\"\";\r\n" +
                    "else\r\n" +
                    "str=" + parent.ID + "pdf.all(\"AtlSeal0\").GetSealInfo(index);\r\n" +
                    "}\r\n" +
                    "return str;}\r\nfunction ");

                // Close2, Close3 and Close each call the matching CloseDocument method on AtlSeal0
                // and return an empty string.
                sb.AppendLine(parent.ID + "Close2(fileName){\r\n" +
                    parent.ID + "pdf.all('AtlSeal0').CloseDocument2();\r\n" +
                    "return \"\";\r}\r\nfunction ");

                sb.AppendLine(parent.ID + "Close3(fileName){\r\n" +
                    parent.ID + "pdf.all('AtlSeal0').CloseDocument3();\r\n" +
                    "return \"\";\r}\r\nfunction ");

                sb.AppendLine(parent.ID + "Close(){\r\n" +
                    parent.ID + "pdf.all('AtlSeal0').CloseDocument();\r\n" +
                    "return \"\";\r}\r\nfunction ");

                // SetFont, SetAlign and Print are emitted as bodies that only return "". PDF45
                // emits the same function names, so page code can call them on either variant.
                sb.AppendLine(parent.ID + "SetFont(_fontname,_fontsize){\r\n" +
                    "return \"\";}\r\nfunction ");

                sb.AppendLine(parent.ID + "SetAlign(_align){\r\n" +
                    "return \"\";}\r\nfunction ");

                sb.AppendLine(parent.ID + "Print(){\r\n" +
                    "return \"\";}\r\nfunction ");

                // PrintEx passes the page set and the start and end pages to PrintDocEx with a
                // fixed true as the fourth argument. Append adds no line break, which is harmless
                // because the previous chunk already ends with "function ".
                sb.Append(parent.ID + "PrintEx(pageSet,startPage,endPage){\r\n" +
                    parent.ID + "pdf.all('AtlSeal0').PrintDocEx(pageSet,startPage,endPage,true);\r\n" +
                    "return \"\";}\r\nfunction ");

                // AddImgSeal and AddDocSeal only raise an alert saying this control does not
                // implement the method, then return true.
                sb.Append(parent.ID + "AddImgSeal(strLicenseKey, x, y, pageindex,isCordinate,strSealValue,strSealValue2,strSealValue3){\r\n" +
                    "alert(\"该控件没有实现此方法\");\r\n" +
                    "return true;" + "}\r\nfunction ");

                sb.AppendLine(parent.ID + "AddDocSeal(strLicenseKey, x, y , xx, yy, pageindex,isCordinate, strSealValue,strSealValue2,strSealValue3){\r\n" +
                    "alert(\"该控件没有实现此方法\");\r\n" +
                    "return true;}\r\nfunction ");

                // DeleteImgSeal likewise only alerts. The SaveServer function that follows runs
                // only when LoadDocument returns 0 and releasesealid is non-empty. It splits
                // ReqXML on '*' and FileName on ';' and pairs the entries by index, so "a>u1*b>u2"
                // with "f1;f2" yields (a>u1, f1) and (b>u2, f2). When Key is set, it takes the
                // service URL after the last '>' ("u1"), fetches a random string, appends "&&" and
                // the Unix seconds, signs it with the XML signing component, and passes the
                // Signature and CertChain text to AddSeal. Each success appends the path to
                // hidMergePDF and "1" to hidSignIndex.
                sb.AppendLine(parent.ID + "DeleteImgSeal(strLicenseKey) {\r\n" +
                    "alert(\"该控件没有实现此方法\");});\r\nfunction ");

                //OutFileName:输出文件名,不输出文件为""
                sb.AppendLine(parent.ID + "SaveServer(releasesealid,FileName,flag,Key,barFileName,OutFileName,ReqUrl,ReqXML){\r\n" +
                    "var strKey=\"\";\r\n" +
                    "var strRand=\"\";\r\n" +
                    "var strReqXML=\"\";\r\n" +
                    "var signPath=ReqXML;\r\n" +
                    "var qz=false;\r\n" +
                    "var filePath=FileName;\r\n" +
                    "if(" + parent.ID + "pdf.all('AtlSeal0').LoadDocument()==0){\r\n" +
                    "if (releasesealid==\"\"){\r\n" +
                    "return \"\";\r\n" +
                    "}\r\n" +
                    "var ReqXMLArry = new Array(); \r\n" +
                    "var filePathArry = new Array(); \r\n" +
                    "ReqXMLArry=(ReqXML.split(\"*\"));\r\n" +
                    "filePathArry=(filePath.split(\";\"));\r\n" +
                    "var curXML=\"\";\r\n" +
                    "var curFilePath=\"\";\r\n" +
                    "var signPaths=\"\";\r\n" +
                    "for(var i=0;i<ReqXMLArry.length;i++){\r\n" +
                    "curXML=(ReqXMLArry[i]);\r\n" +
                    "curFilePath=filePathArry[i];\r\n" +
                    "if(Key!=\"\")\r\n" +
                    "{\r\n" +
                    "strReqXML=curXML.replace(\"<quzhisignxml>\",\"\");\r\n" +
                    "var portTemp=curXML.substr(curXML.lastIndexOf('>')+1, curXML.length - curXML.lastIndexOf('>') - 1);\r\n" +
                    "SealServiceClientLib.SealServiceClass sealClient=new SealServiceClientLib.SealServiceClass();\r\n" +
                    "sealClient.Url=portTemp;\r\n" +
                    "try{\r\n" +
                    "strRand=sealClient.CreateRandom();\r\n" +
                    "}catch(e){\r\n" +
                    "alert(\"无法连接电子印章服务器，请检查后再重试！\");return;}\r\n" +
                    "if(strRand.indexOf(\"errcode\")==0){\r\n" +
                    "alert(\"PDF文档控件：获取随机串失败，请检查印章平台是否正常启动！\");\r\n" +
                    "return \"\";\r\n" +
                    "}\r\n" +
                    "var datestart=new Date();\r\n" +
                    "var timestamp=Date.parse(datestart)/1000;\r\n" +
                    "strRand=strRand+\"&&\"+timestamp;\r\n" +
                    "strKey=strRand;\r\n" +
                    "var ss=HebcaSvsClient.ss;\r\n" +
                    "if (ss==null){\r\n" +
                    "alert(\"加载XML签名组件失败，请联系管理员\");\r\n" +
                    "return \"\";\r\n" +
                    "}\r\n" +
                    "var szXML = \"<UniTrust>\"+\r\n" +
                    "\"<Type>551</Type>\"+\r\n" +
                    "\"<Random>\"+\r\n" +
                    "strRand+\"</Random>\"+\r\n" +
                    "\"</UniTrust>\";\r\n" +
                    "// 创建XML签名结果\r\n" +
                    "var szSignXML;\r\n" +
                    "szSignXML = ss.NewXMLSignObj();\r\n" +
                    "if (ss.m_lastErrorCode != 0) {\r\n" +
                    "alert((\"hebsignPDFico SignXML: NewXMLSignObj: failed with error code : 0x\" + ss.m_lastErrorCode.toString(16)));\r\n" +
                    "return \"\";\r\n" +
                    "}\r\n" +
                    "ss.put_XMLRequestStr(szXML);\r\n" +
                    "//执行信套签名\r\n" +
                    "if(ss.envlopeSign(szSignXML) !=0 ){\r\n" +
                    "alert((\"hebsignPDFico SignXML: : failed with error code : 0x\" + ss.m_lastErrorCode.toString(16)));\r\n" +
                    "return \"\";\r\n" +
                    "};\r\n" +
                    "var szResultt=ss.get_XMLResultStr();\r\n" +
                    "ss.m_xmlDoc.loadXML(szResultt);\r\n" +
                    "//获得签名结果字符串和证书链字符串\r\n" +
                    "var retVal=ss.m_xmlDoc.getElementsByTagName(\"Signature\");\r\n" +
                    "var certVal=ss.m_xmlDoc.getElementsByTagName(\"CertChain\");\r\n" +
                    "//显示结果\r\n" +
                    "var retCert=\"\";\r\n" +
                    "var retCertChain=\"\";\r\n" +
                    "if(retVal[0]==undefined){\r\n" +
                    "retCert=\"\";\r\n" +
                    "}else{\r\n" +
                    "retCert=retVal[0].text;\r\n" +
                    "}\r\n" +
                    "if(certVal[0]==undefined){\r\n" +
                    "retCertChain=\"\";\r\n" +
                    "}else{\r\n" +
                    "retCertChain=certVal[0].text;\r\n" +
                    "}\r\n" +
                    "sealClient.Url=portTemp;\r\n" +
                    "qz=sealClient.AddSeal(releasesealid,curFilePath,1,0,0,Key,strRand,signPath,curXML,OutFileName,50,retCert,retCertChain);\r\n" +
                    "}else{\r\n" +
                    "strReqXML=curXML.replace(\"<quzhisignxml>\",\"\");\r\n" +
                    "sealClient.Url=sealClient.CertDown;\r\n" +
                    "//申请公钥证书？\r\n" +
                    "qz=sealClient.AddSeal(releasesealid,curFilePath,1,0,0,Key,\"\",signPath,curXML,OutFileName,50,\"\",\"\");\r\n" +
                    "}\r\n" +
                    "if(qz==true){\r\n" +
                    " if (" + parent.ID + "pdf.document.all('hidMergePDF').value == \"\"){ \r\n" +
                    parent.ID + "pdf.document.all('hidMergePDF').value=(partArry[i].toString() + \";\").toString();\r\n" +
                    parent.ID + "pdf.document.all('hidSignIndex').value=\"1\"; \r\n" +
                    "}else{\r\n" +
                    parent.ID + "pdf.document.all('hidMergePDF').value = " + parent.ID + "pdf.document.all('hidMergePDF').value + curFilePath.toString() + \";\";\r\n" +
                    parent.ID + "pdf.document.all('hidSignIndex').value = " + parent.ID + "pdf.document.all('hidSignIndex').value +\";\"+ \"1\";\r\n" +
                    "}\r\n" +
                    "}\r\n" +
                    "}\r\n" +
                    "}\r\n" +
                    "if(qz==true) return \"成功\"; return \"失败\";\r\n" +
                    "}\r\nfunction ");

                // One call emits LimitOper, BlockOper and UnBlockOper. Each of them alerts that it
                // is not implemented and returns "".
                sb.AppendLine(parent.ID + "LimitOper(){\r\n" +
                    "alert(\"该控件没有实现此方法\");\r\n" +
                    "return \"\";\r\n" +
                    "}\r\nfunction " +
                    parent.ID + "BlockOper(){\r\n" +
                    "alert(\"该控件没有实现此方法\");\r\n" +
                    "return \"\";\r\n" +
                    "}\r\nfunction " +
                    parent.ID + "UnBlockOper()  { \r\n" +
                    "alert(\"该控件没有实现此方法\");\r\n" +
                    "return \"\";\r\n" +
                    "}\r\nfunction ");

                // BatchSignByXGL is an alert-only stub. Its trailing "function " supplies the
                // keyword for ShowSignProperties.
                sb.AppendLine(parent.ID + "BatchSignByXGL(strPin,strLicenseKey,releasesealid,strValueArray,strTimeArray){\r\n" +
                    "alert(\"该控件没有实现该方法\");\r\n" +
                    "}\r\nfunction ");

                // The last function ends with a bare "}" and no trailing keyword, so the script
                // closes on a complete function.
                sb.AppendLine(parent.ID + "ShowSignProperties(){\r\n" +
                    "return \"\";\r\n" +
                    "}");
                return sb.ToString();
            }

            /// <summary>
            /// PDF44 needs no separate JavaScript object, so callers get an empty builder.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            /// <summary>
            /// 签名事件
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public string SignEvent(EpDocShowCtl parent)
            {
                // The returned statement reaches the {ObjId}pdf frame through the
                // {ObjId}OperateControl element and resets hidsignEvent to "0". It uses ObjId
                // where FunctionScript uses ID.
                return "document.all('" + parent.ObjId + "OperateControl')." + parent.ObjId + "pdf.document.all('hidsignEvent').value = \"0\";";
            }
            #endregion

            /// <summary>
            /// PDF文件签名章个数检测
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {
                // Returns 1 for every path without opening the file. GetImgStr's summary says this
                // method should be overridden before GetImgStr is called.
                return 1;
            }

            #region 省级印章图片部分内容
            /// <summary>
            /// 检查pdf文档内是否包含印章
            /// </summary>
            /// <param name="PDFPath">pdf文档路径</param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Scans the file as text, line by line, for the marker "alvorioZWFWPDF" and stops
                // at the first hit. The marker is found only if its bytes appear uncompressed
                // within a single decoded line.
                bool isFlag = false;
                StreamReader PDFFile = null;
                try
                {
                    PDFFile = new StreamReader(PDFPath);
                    string temp;
                    while ((temp = PDFFile.ReadLine()) != null)
                    {
                        if (temp.Contains("alvorioZWFWPDF"))
                        {
                            isFlag = true;
                            break;
                        }
                    }
                    return isFlag;
                }
                catch
                {
                    // Any failure, such as a missing file or denied access, is reported as "no
                    // seal" rather than thrown.
                    return false;
                }
                finally
                {
                    // The reader is closed on every exit, including the early return from inside
                    // the try block.
                    if (PDFFile != null)
                    {
                        PDFFile.Close();
                    }
                    PDFFile = null;
                }
            }
            /// <summary>
            /// 获取图片印章字符串，调用该方法前需重写GetSealCnt方法
            /// </summary>
            /// <param name="idx"></param>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // ActiveX wrappers need a parent container before they can be created. The
                // borderless form is made visible at (-22000, -22000) with no taskbar entry, which
                // keeps it out of sight while the control is hosted.
                Form f = new Form();
                f.FormBorderStyle = FormBorderStyle.None;
                f.AutoSize = true;
                f.Location = new Point(-22000, -22000);
                f.StartPosition = FormStartPosition.Manual;
                f.ShowInTaskbar = false;
                f.Visible = true;
                try
                {
                    // The result is the control's "Name" value for the key "pdfmark_n", converted
                    // to a string. GetImgCnt treats this value as a '|'-separated list.
                    AxHWPOSTILLib.AxHWPostil pdf = new AxHWPOSTILLib.AxHWPostil();
                    f.Controls.Add(pdf);
                    return pdf.GetValueEx("pdfmark_n", 0, "Name", 0, "").ToString();
                }
                catch (Exception)
                {
                    // Any failure, including an unregistered control, becomes a generic exception
                    // asking the caller to confirm the PDF control is installed. The original
                    // exception is not attached.
                    throw new Exception("请确定是否已安装PDF控件");
                }
                finally
                {
                    // Disposing the form also disposes the hosted control added to its Controls
                    // collection.
                    f.Dispose();
                }
            }
            /// <summary>
            /// 获取图片印章数量，该方法需重写GetImgStr方法
            /// </summary>
            /// <param name="strLicenseKey">签章授权码</param>
            /// <returns></returns>
            public int GetImgCnt(string strLicenseKey)
            {
                // An empty result counts as 0; otherwise the count is the number of '|'-separated
                // parts, so "a|b|c" gives 3. Any exception, including the one GetImgStr throws,
                // yields 1 rather than 0.
                try
                {
                    string pdfmarkN = GetImgStr(0, strLicenseKey);
                    if (string.IsNullOrEmpty(pdfmarkN))
                    {
                        return 0;
                    }

                    return Regex.Split(pdfmarkN, "\\|").Length;
                }
                catch
                {
                    return 1;
                }
            }
            #endregion
            //验签方法,有印章返回true
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Seal check: the file must load (LoadFile returns 1), then AddQifengSeal(0, "",
                // "", "") must return 1. After that, the result is true only if GetNoteNum(251)
                // reports at least one note. Every failed step or exception gives false, and the
                // form is disposed on every exit.
                Form f = new Form();

                f.FormBorderStyle = FormBorderStyle.None;
                f.AutoSize = true;
                f.Location = new Point(-22000, -22000);
                f.StartPosition = FormStartPosition.Manual;
                f.ShowInTaskbar = false;
                f.Visible = true;
                try
                {
                    AxHWPOSTILLib.AxHWPostil pdfObj = new AxHWPOSTILLib.AxHWPostil();
                    f.Controls.Add(pdfObj);
                    if (pdfObj.LoadFile(pdfPath) == 1)
                    {
                        int psign = pdfObj.AddQifengSeal(0, "", "", "");
                        if (psign != 1)
                        {
                            return false;
                        }
                        if (pdfObj.GetNoteNum(251) > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    f.Dispose();
                }
            }
            //pdf文件印章信息
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Returns a fresh dictionary with the keys signatureList and strSignatureStamp,
                // both mapped to empty strings.
                Dictionary<string, string> signInfo = new Dictionary<string, string>();
                signInfo.Add("signatureList", "");
                signInfo.Add("strSignatureStamp", "");
                return signInfo;
            }
            public bool MergePdfFilesOverloadXML(string outputPath, string xmlstring)
            {
                // Strips the text "quzhisignxml", splits on '*', drops the last element (the empty
                // part after a trailing '*'), and reverses the rest. It merges each file path,
                // found after the last '>', in that order. For "<x>A*<y>B*" the nodes are "<x>A"
                // and "<y>B", so B is merged before A, and the result is then saved to outputPath.
                Form f = new Form();
                f.FormBorderStyle = FormBorderStyle.None;
                f.AutoSize = true;
                f.Location = new Point(-22000, -22000);
                f.StartPosition = FormStartPosition.Manual;
                f.ShowInTaskbar = false;
                f.Visible = true;
                try
                {
                    AxHWPOSTILLib.AxHWPostil pdf = new AxHWPOSTILLib.AxHWPostil();
                    f.Controls.Add(pdf);

                    xmlstring = xmlstring.Replace("quzhisignxml", "");
                    //let's split xml string into arry
                    string[] nodes = xmlstring.Split('*');
                    // Split always returns at least one element, so the length never goes below
                    // zero. Input with no '*' leaves nothing to merge, and only SaveTo runs.
                    string[] trimmedNodes = new string[nodes.Length - 1];
                    Array.Copy(nodes, trimmedNodes, nodes.Length - 1);
                    nodes = trimmedNodes;
                    Array.Reverse(nodes);
                    foreach (string node in nodes)
                    {
                        //解析pdf文件路径
                        string fileName = node.Substring(node.LastIndexOf('>') + 1, (node.Length - node.LastIndexOf('>') - 1));
                        // Login runs with fixed arguments before every MergeFile call. Any merge
                        // that does not return 1 stops the loop and returns false.
                        pdf.Login("", 4, 65535, "", "");
                        int mrOK = pdf.MergeFile(0, fileName);
                        if (mrOK != 1)
                        {
                            return false;
                        }
                    }

                    if (pdf.SaveTo(outputPath, "", 0) != 1)
                    {
                        return false;
                    }
                    return true;
                }
                catch (Exception)
                {
                    // Every exception, whatever its cause, is replaced by a message saying this
                    // region's version does not yet support the method.
                    throw new Exception("错误:该地区的版本暂不支持此方法");
                }
                finally
                {
                    // The hidden form is closed on every exit path, including the early false
                    // returns.
                    if (f != null)
                    {
                        f.Close();
                    }
                }
            }
        }

        /// <summary>
        /// PDF4.5客户端版
        /// </summary>
        public partial class PDF45 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Holds the "Pin" app setting that InitScript last read. It is empty or null when the
            /// setting is absent.
            /// </summary>
            private string appSettingValue;

            #region 抽象方法
            /// <summary>
            /// 创建js对象
            /// </summary>
            /// <param name="parent"></param>
            /// <param name="Width"></param>
            /// <param name="Height"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The object id {ObjId}pdfocx must match the id that InitScript and FunctionScript
                // address. Width and Height are written with Unit.ToString, so 600 pixels becomes
                // "600px". The classid comes from parent.PDFTip, and every param value is fixed.
                return @"<div style=""width:100%;text-align:center;"">
		            <object id=""" + parent.ObjId + @"pdfocx"" style=""LEFT: 0px; WIDTH:" + Width.ToString() + @"; TOP: 0px; HEIGHT:" + Height.ToString() + @""" classid=""" + parent.PDFTip + @"""  viewastext>
		            <param name=""_Version"" value=""196610"">
		            <param name=""_ExtentX"" value=""20426"">
                    <param name=""_ExtentY"" value=""15240"">
		            <param name=""_StockProps"" value=""0"">
		            <param name=""AllowPrintDoc"" value=""-1"">
		            <param name=""ShowToolBar"" value=""-1"">
		            <param name=""DispPageCtlBar"" value=""-1"">
		            <param name=""DispSignBarType"" value=""-1"">
		            <param name=""DispSignFrame"" value=""-1"">
		            <param name=""ItemSelectedSealPos"" value=""-1"">
		            <param name=""SelectedAreaExactly"" value=""-1"">
		            <param name=""BorderFixType"" value=""-1"">
		            <param name=""InflateProductRidType"" value=""-1"">
		            <param name=""AutoSealAxis"" value=""-1"">
		            <param name=""SignBarType"" value=""-1"">
		            <param name=""CodeType"" value=""-1"">
		            <param name=""SignBarCodeBianma"" value=""-1"">
		            <param name=""ChangeFontsColor"" value=""-1"">
		            <param name=""PageCoordinateType"" value=""-1"">
		            <param name=""GetAMarkCount"" value=""-1"">
		            <param name=""DelMarkMethod"" value=""-1"">
		            <param name=""ShowSignList"" value=""0"">
		            <param name=""ShowFileName"" value=""-1"">
		            <param name=""SignMsgType"" value=""-1"">
		            <param name=""SignInfoSendType"" value=""-1"">
		            <param name=""CurrentPageNumber"" value=""2"">
		            <param name=""ApplicationType"" value=""-1"">
		            <param name=""ApplicationVersion"" value=""-1"">
	                </object>
	            </div>";
            }
            /// <summary>
            /// 初始化js
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string InitScript(EpDocShowCtl parent)
            {
                // Each permission flag becomes a true/false assignment on the control. For
                // example, CanPrintFile = false emits "AllowPrintDoc=false;". CanRemarkFile
                // decides DispSignBarType in the same way.
                StringBuilder sb = new StringBuilder();
                sb.Append("document.all('" + parent.ObjId + "pdfocx').ShowToolBar=" + (parent.CanOpenCloseFile ? "true" : "false") + ";");
                sb.Append("document.all('" + parent.ObjId + "pdfocx').AllowPrintDoc=" + (parent.CanPrintFile ? "true" : "false") + ";");
                sb.Append("document.all('" + parent.ObjId + "pdfocx').SignSeal=" + (parent.CanSignFile ? "true" : "false") + ";");
                if (!parent.CanRemarkFile)
                {
                    sb.Append("document.all('" + parent.ObjId + "pdfocx').DispSignBarType=false;");
                }
                else
                {
                    sb.Append("document.all('" + parent.ObjId + "pdfocx').DispSignBarType=true;");
                }
                // When the "Pin" setting is non-empty, the script calls LOGIN with it only if
                // ReqLogin() is truthy. The value is written into the script as a double-quoted
                // literal.
                appSettingValue = System.Configuration.ConfigurationManager.AppSettings["Pin"];
                if (!string.IsNullOrEmpty(appSettingValue))
                {
                    sb.Append(" if(document.all('" + parent.ObjId + "pdfocx').ReqLogin()){");
                    sb.Append("  document.all('" + parent.ObjId + "pdfocx').LOGIN(\"" + appSettingValue + "\");");
                    sb.Append("  }");
                }
                // This last statement has no trailing semicolon, so any script the host appends
                // after it must start on its own statement.
                sb.Append("document.all('" + parent.ObjId + "pdfocx').Setting(\"DownloadTipInfo\",\"\")");
                // Escaping lets the script sit inside a single-quoted JavaScript string:
                // document.all('x') becomes document.all(\'x\'). Backslashes must be doubled
                // first; otherwise the backslashes added before quotes would be doubled again.
                return sb.ToString().Replace(@"\", @"\\").Replace("'", "\\'");
            }

            /// <summary>
            /// 脚本方法封装
            /// </summary>
            /// <param name="parent"></param>
            /// <returns></returns>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Every function here works on {ID}pdf.all('{ObjId}pdfocx'), so both ID and ObjId
                // must match the rendered page. The function names mirror those PDF44 emits.
                StringBuilder sb = new StringBuilder();
                // OpenFile requires hidCreateObject to be non-empty, takes the file name from
                // hidFileName, and sets CpuTickEnable to 0 before LoadFile. The open tip window is
                // turned off only after loading.
                sb.AppendLine(parent.ID + "OpenFile(){\r\n" +
                    "if(!" + parent.ID + "pdf.all('hidCreateObject').value) return ;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').FileName=" + parent.ID + "pdf.all('hidFileName').value;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CpuTickEnable=0;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').LoadFile();\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').OpenTipWnd = false;\r\n" +
                    "}");

                // MergeOpenFile loads the hidMergePDF value as the file name when it holds text.
                // Otherwise it reloads whatever FileName the control already has.
                sb.AppendLine(parent.ID + "MergeOpenFile(){\r\n" +
                    "var para;\r\n" +
                    "if (" + parent.ID + "pdf.document.all('hidMergePDF').value != \"\"){\r\n" +
                    "para=" + parent.ID + "pdf.document.all('hidMergePDF').value.toString();\r\n" +
                    "//加载合成的pdf文档\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').FileName = para;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').LoadFile();\r\n" +
                    "} else {\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').LoadFile();\r\n" +
                    "}\r\n" +
                    "}");

                // Seal info is not available in this variant, so GetSelectSealInfo always returns
                // "".
                sb.AppendLine(parent.ID + "GetSelectSealInfo(index){\r\n" +
                    "return \"\";\r\n" +
                    "}");

                // Close2, Close3 and Close map to CloseDoc with modes 2, 3 and 1.
                sb.AppendLine(parent.ID + "Close2(fileName){\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CloseDoc(2);\r\n" +
                    "return \"\";\r\n" +
                    "}");

                sb.AppendLine(parent.ID + "Close3(fileName){\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CloseDoc(3);\r\n" +
                    "return \"\";\r\n" +
                    "}");

                sb.AppendLine(parent.ID + "Close(){\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CloseDoc(1);\r\n" +
                    "return \"\";\r\n" +
                    "}");

                // SetFont, SetAlign, Print and PrintEx only return "" in this variant.
                sb.AppendLine(parent.ID + "SetFont(_fontname,_fontsize){\r\n" +
                    "return \"\";\r\n" +
                    "}");

                sb.AppendLine(parent.ID + "SetAlign(_align){\r\n" +
                    "return \"\";\r\n" +
                    "}");

                sb.AppendLine(parent.ID + "Print(){\r\n" +
                    "return \"\";\r\n" +
                    "}");

                sb.AppendLine(parent.ID + "PrintEx(printSet,startPage,endPage){\r\n" +
                    "return \"\";\r\n" +
                    "}");

                // AddImgSeal takes the page from hidCurPageNumber rather than from pageindex, sets
                // the position, seal value and password, then calls SealImageEx. It returns true
                // whatever the control did.
                sb.AppendLine(parent.ID + "AddImgSeal(strLicenseKey, x, y, pageindex,isCordinate,strSealValue,strSealValue2,strSealValue3){\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').PageNumber=parseInt(" + parent.ID + "pdf.all('hidCurPageNumber').value);\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').SetPosition(parseInt(x),parseInt(y));\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').Seal = strSealValue;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').Password = strLicenseKey;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').SealImageEx();\r\n" +
                    "return true;\r\n" +
                    "}");

                // Unlike AddImgSeal, AddDocSeal parses coordinates with radix 10, so "08" gives 8.
                // Tip windows are suppressed during sealing and turned back on afterwards.
                sb.AppendLine(parent.ID + "AddDocSeal(strLicenseKey, x, y , xx, yy, pageindex,isCordinate, strSealValue,strSealValue2,strSealValue3){\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').PageNumber=parseInt(" + parent.ID + "pdf.all('hidCurPageNumber').value);\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').SetPosition(parseInt(x,10),parseInt(y,10));\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').OpenTipWnd = false;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').Password = strLicenseKey;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').Seal = strSealValue;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').SealDocumentEx(strSealValue);\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').OpenTipWnd = true;\r\n" +
                    "return true;\r\n" +
                    "}");

                // DeleteImgSeal alerts "please add a seal first" when mark 0 is undefined;
                // otherwise it deletes that first mark with tips suppressed. The SaveServer
                // function that follows needs LoadFile() to return 1 and a non-empty
                // releasesealid. With Key set, it cleans each '*' entry through ReplaceSqlStr,
                // takes the entry minus its last 25 characters as the service URL, and calls
                // sealSDK. It then appends "*" plus the entry to ReqXml and calls AddSeal with a
                // "tempfile"+GUID name; that GUID is generated once, when the server builds the
                // script. Without Key, it posts to CertDown with accid set to releasesealid.
                sb.AppendLine(parent.ID + "DeleteImgSeal(strLicenseKey) {\r\n" +
                    "if(undefined==" + parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').Document.GetMarkObj(0)){ alert(\"请先加盖印章！\");return;}\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').Password = strLicenseKey;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').OpenTipWnd = false;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').Document.GetMarkObj(0).Delete();\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').OpenTipWnd = true;\r\n" +
                    "}");

                //OutFileName:输出文件名,不输出文件为""
                sb.AppendLine(parent.ID + "SaveServer(releasesealid,FileName,flag,Key,barFileName,OutFileName,ReqUrl,ReqXML){\r\n" +
                    "var strKey=\"\";\r\n" +
                    "var strRand=\"\";\r\n" +
                    "var signPath=ReqXML;\r\n" +
                    "var qz=false;\r\n" +
                    "var filePath=FileName;\r\n" +
                    "if(" + parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').LoadFile() == 1){\r\n" +
                    "if (releasesealid==\"\"){\r\n" +
                    "return \"\";\r\n" +
                    "}\r\n" +
                    "var ReqXMLArry = new Array();\r\n" +
                    "var filePathArry = new Array();\r\n" +
                    "ReqXMLArry=(ReqXML.split(\"*\"));\r\n" +
                    "filePathArry=(filePath.split(\";\"));\r\n" +
                    "var curXML=\"\";\r\n" +
                    "var curFilePath=\"\";\r\n" +
                    "var signPaths=\"\";\r\n" +
                    "for(var i=0;i<ReqXMLArry.length;i++){\r\n" +
                    "curXML=(ReqXMLArry[i]);\r\n" +
                    "curFilePath=filePathArry[i];\r\n" +
                    "if(Key!=\"\"){\r\n" +
                    "curXML = ReplaceSqlStr(curXML);\r\n" +
                    "var portTemp=curXML.substr(0, curXML.length - 25);\r\n" +
                    "signPaths=sealSDK(releasesealid,curFilePath,1,0,0,Key,signPath,curXML,OutFileName,50,0);\r\n" +
                    "var curSign=document.all('" + parent.ObjId + "pdfocx').ReqXml;\r\n" +
                    "document.all('" + parent.ObjId + "pdfocx').ReqXml=curSign + \"*\"+curXML;\r\n" +
                    "//临时修补印章那一块，印章上没有时间水印的情况。调用标准印章接口；\r\n" +
                    "var sealClient=new SealServiceClientLib.SealServiceClass();\r\n" +
                    "sealClient.Url=portTemp;\r\n" +
                    "sealClient.AddSeal(releasesealid,signPaths,1,0,0,Key,strRand,signPath,curXML,\"tempfile" + Guid.NewGuid().ToString() + "\",50,\"\",\"\");\r\n" +
                    "if(undefined!=signPaths && \"\"!=signPaths){curFilePath=signPaths;}\r\n" +
                    "}else{\r\n" +
                    "document.all('" + parent.ObjId + "pdfocx').ReqXml=portTemp+ReqXML;\r\n" +
                    "document.all('" + parent.ObjId + "pdfocx').ReqUrl=document.all('" + parent.ObjId + "pdfocx').CertDown + '?accid=' + releasesealid;\r\n" +
                    "document.all('" + parent.ObjId + "pdfocx').ReqType=1;\r\n" +
                    "document.all('" + parent.ObjId + "pdfocx').sendRequest();\r\n" +
                    "}\r\n" +
                    "if(qz==true){\r\n" +
                    "if (" + parent.ID + "pdf.document.all('hidMergePDF').value == \"\"){ \r\n" +
                    parent.ID + "pdf.document.all('hidMergePDF').value=(curFilePath.toString() + \";\");\r\n" +
                    parent.ID + "pdf.document.all('hidSignIndex').value=\"1\"; \r\n" +
                    "}else{\r\n" +
                    parent.ID + "pdf.document.all('hidMergePDF').value = " + parent.ID + "pdf.document.all('hidMergePDF').value + curFilePath.toString() + \";\";\r\n" +
                    parent.ID + "pdf.document.all('hidSignIndex').value = " + parent.ID + "pdf.document.all('hidSignIndex').value +\";\"+ \"1\";\r\n" +
                    "}\r\n" +
                    "}\r\n" +
                    "}\r\n" +
                    "}\r\n" +
                    "if(qz==true) return \"成功\"; return \"失败\";\r\n" +
                    "}");

                // LimitOper only turns off text selection and leaves the other permissions as they
                // are.
                sb.AppendLine(parent.ID + "LimitOper(){\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanSelectText=false;\r\n" +
                    "return \"\";\r\n" +
                    "}");

                // BlockOper assigns No to seventeen Can* permissions covering bookmarks, seals,
                // stamps, copying, notes, pages, printing and text selection.
                sb.AppendLine(parent.ID + "BlockOper(){\r\n" +
                    "//封闭文档不能添加印章和图章，不能选择和拷贝文本，不能删除和修改批注，不能修改文档内容（如删除页、重排页、添加页等。\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanAddBookmark=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanAddSeal=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanAddStamp=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanCopy=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanDelSeal=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanDelStamp=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanEditNote=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanExtractPages=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanInputText=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanModifyBookmark=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanModifyContents=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanModifySeal=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanModifyStamp=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanPrintDoc=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanReorderPages=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanSelectText=No;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanUsePagingTools=No;\r\n" +
                    "}");

                // UnBlockOper assigns Yes to the same seventeen properties. Both lists must be
                // kept in step so that unblocking restores everything blocking removed.
                sb.AppendLine(parent.ID + "UnBlockOper()  { \r\n" +
                    "//解开封闭\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanAddBookmark=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanAddSeal=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanAddStamp=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanCopy=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanDelSeal=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanDelStamp=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanEditNote=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanExtractPages=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanInputText=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanModifyBookmark=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanModifyContents=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanModifySeal=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanModifyStamp=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanPrintDoc=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanReorderPages=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanSelectText=Yes;\r\n" +
                    parent.ID + "pdf.all('" + parent.ObjId + "pdfocx').CanUsePagingTools=Yes;\r\n" +
                    "}");

                // BatchSignByXGL is an alert-only stub. Its trailing "function " gives
                // ShowSignProperties its keyword.
                sb.AppendLine(parent.ID + "BatchSignByXGL(strPin,strLicenseKey,releasesealid,strValueArray,strTimeArray){\r\n" +
                    "alert(\"该控件没有实现该方法\");\r\n" +
                    "}\r\nfunction ");

                sb.AppendLine(parent.ID + "ShowSignProperties(){\r\n" +
                    "return \"\";\r\n" +
                    "}");
                // The output ends with the ShowSignProperties body and no trailing keyword.
                return sb.ToString();
            }

            /// <summary>
            /// No open-time script is needed for this variant.
            /// </summary>
            public override string OpenScript()
            {
                return "";
            }

            /// <summary>
            /// No close-time script is needed for this variant.
            /// </summary>
            public override string CloseScript()
            {
                return "";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // Same statement as PDF44: it resets hidsignEvent to "0" in the frame named after
                // ObjId.
                return "document.all('" + parent.ObjId + "OperateControl')." + parent.ObjId + "pdf.document.all('hidsignEvent').value = \"0\";";
            }


            public StringBuilder CreateJSObject()
            {
                // This variant needs no separate JavaScript object, so callers get an empty
                // builder.
                return new StringBuilder();
            }
            #endregion

            #region 3.4
            /// <summary>
            /// 获取pdf印章数目
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <returns></returns>
            public int GetSealCnt(string pdfPath)
            {
                // The signature library is loaded by reflection from the folder containing this
                // assembly; "C:\app\bin\X.dll" gives "C:\app\bin". The static
                // GetInitSignPDFObj(pdfPath, null, true) opens the file, and the count is the
                // length of the X509Certificate list that SignCertList returns.
                object signatureManage = null;
                int cnt = 0;
                try
                {
                    string dllPath = this.GetType().Assembly.Location;
                    dllPath = dllPath.Substring(0, dllPath.LastIndexOf(@"\"));
                    // Application.StartupPath is used only when the text before the last backslash
                    // is empty.
                    if (string.IsNullOrEmpty(dllPath))
                    {
                        dllPath = Application.StartupPath;
                    }
                    signatureManage = Assembly.LoadFile(dllPath + @"\iSignatureHTML4.dll").GetType("iSignatureHTML4.CertList.SignPDFLibList").GetMethod("GetInitSignPDFObj", new Type[] { typeof(string), typeof(byte[]), typeof(bool) }).Invoke(null, new object[] { pdfPath, null, true });
                    cnt = ((List<X509Certificate>)signatureManage.GetType().InvokeMember("SignCertList", BindingFlags.InvokeMethod, null, signatureManage, null)).Count;
                }
                catch (Exception ex)
                {
                    // Exceptions go to the caller, but the finally block still runs first.
                    throw ex;
                }
                finally
                {
                    // The library object is disposed through reflection because its type is known
                    // only at run time.
                    if (signatureManage != null)
                    {
                        signatureManage.GetType().InvokeMember("Dispose", BindingFlags.InvokeMethod, null, signatureManage, null);
                    }
                }
                return cnt;
            }
            #endregion

            #region 省级印章图片部分内容
            /// <summary>
            /// 检查pdf文档内是否包含印章
            /// </summary>
            /// <param name="PDFPath">pdf文档路径</param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Same marker scan as PDF44: true at the first line containing "alvorioZWFWPDF",
                // and false on any error.
                bool isFlag = false;
                StreamReader PDFFile = null;
                try
                {
                    PDFFile = new StreamReader(PDFPath);
                    string temp;
                    while ((temp = PDFFile.ReadLine()) != null)
                    {
                        if (temp.Contains("alvorioZWFWPDF"))
                        {
                            isFlag = true;
                            break;
                        }
                    }
                    return isFlag;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (PDFFile != null)
                    {
                        PDFFile.Close();
                    }
                    PDFFile = null;
                }
            }
            /// <summary>
            /// 获取图片印章字符串，调用该方法前需重写GetSealCnt方法
            /// </summary>
            /// <param name="idx"></param>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {

                // Hosts the signature-management control on a hidden off-screen form. Text is
                // returned only when LoadSignature(true) returns 0; any other result returns "".
                Form f = new Form();
                f.FormBorderStyle = FormBorderStyle.None;
                f.AutoSize = true;
                f.Location = new Point(-22000, -22000);
                f.StartPosition = FormStartPosition.Manual;
                f.ShowInTaskbar = false;
                f.Visible = true;
                try
                {
                    AxiSignatureManage.AxSignatureManageCtrl pdf = new AxiSignatureManage.AxSignatureManageCtrl();
                    f.Controls.Add(pdf);
                    if (pdf.LoadSignature(true) == 0)
                    {
                        string phtoto_str = "";
                        string signed_imgbae64 = "";
                        //获取印章数目
                        string photosStr = "";
                        // Each seal adds "n.印章名称：name<br/>" (印章名称 means seal name), then its image
                        // text, then '|'. For two seals the result is
                        // "1.…<br/>img1|2.…<br/>img2|".
                        for (int i = 0; i < pdf.SignCount; i++)
                        {
                            var header = pdf.get_HeadInformations(i);
                            phtoto_str = header.SignName;
                            photosStr += (i + 1).ToString() + ".印章名称：" + phtoto_str + "<br/>";
                            signed_imgbae64 = header.ImgValue;
                            // The first 65 characters of ImgValue are dropped. An ImgValue shorter
                            // than 65 characters gives a negative length, so Substring throws and
                            // the catch below rethrows it.
                            int capaitylen = signed_imgbae64.Length - 65;//小印章需要减去65或者81字节，防止伪造，题目需要
                            signed_imgbae64 = signed_imgbae64.Substring(65, capaitylen);
                            if (header.SerialNumber != null)
                            {
                                // When the header has a serial number, the image text is decoded
                                // with it and then re-encoded with "gb2312".
                                signed_imgbae64 = pdf.WebBase64Decode(header.SerialNumber, signed_imgbae64).ToString();
                                signed_imgbae64 = pdf.WebBase64Encode("gb2312", signed_imgbae64).ToString();
                            }

                            photosStr += signed_imgbae64 + "|";
                        }
                        return photosStr;
                    }
                    return "";
                }
                catch (Exception)
                {
                    // Every failure becomes one message asking whether the PDF control is
                    // installed or whether the file path contains spaces.
                    throw new Exception("请确定是否已安装PDF控件或文件路径中是否含有空格");
                }
                finally
                {
                    f.Dispose();
                }
            }
            /// <summary>
            /// 获取图片印章数量，该方法需重写GetImgStr方法
            /// </summary>
            /// <param name="strLicenseKey">签章授权码</param>
            /// <returns></returns>
            public int GetImgCnt(string strLicenseKey)
            {
                // The final '|' leaves an empty last part, so one is subtracted: "a|b|" splits
                // into 3 parts and gives 2. Results of ten characters or fewer count as 0. Unlike
                // PDF44, exceptions from GetImgStr reach the caller.
                string pdfmarkN = GetImgStr(0, strLicenseKey);
                if (pdfmarkN.Length > 10)
                {
                    return Regex.Split(pdfmarkN, "\\|").Length - 1;//最后一个是空串
                }
                else
                {
                    return 0;
                }
            }
            #endregion
        }
    }
}
