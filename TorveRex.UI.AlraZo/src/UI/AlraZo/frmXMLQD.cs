/*
 * Imports a list file chosen by the user, lists its JingJiBiao/Dxgcxx entries in a grid, and
 * converts the file to PDF. Import tries to decompress the chosen file, copies the result to a
 * temp file named after OpenNodeName, shows it through InitDataGrid and saves it to the project.
 * Conversion reads the shared filePath field, which import or the Excel panel sets. It then runs
 * XSDCheckQD, ConvertXML2PDF and SaveXMLPDFFile in that order, and opens the PDF. ConvertXML2PDF
 * either calls ZtbQingBiaoProxy or loads a conversion DLL by reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Reflection;

using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;

namespace TorveRex.UI.AlraZo
{
    [TBUIAttribute("3",true)]
    public class frmXMLQD : TorveRex_UI.QDManage.frmXMLQD
    {

        protected override void toolAdd_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // The handler is attached before the dialog is shown; as a CancelEventHandler it can
            // veto the OK.
            dlg.FileOk += new System.ComponentModel.CancelEventHandler(ComFunction.FileDialog_FileOk);
            dlg.Title = "导入工程量清单";
            String strFilter = "";
            // The extension comes from the project's "TBQDFile" entry; "xml" would give the filter
            // "清单文件(*.xml)|*.xml".
            strFilter = TBContext.ProjectFileInfo.GetProjectInforEx("TBQDFile");

            dlg.Filter = "清单文件(*." + strFilter + ")|*." + strFilter;
            dlg.Multiselect = false;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                filePath = dlg.FileName;

                try
                {
                    string sano = TBContext.TemplateTmpPath + "解密清单.xml";
                    try
                    {
                        // Decompression is tried on every file and any failure is swallowed, so
                        // plain files keep their own path. On success filePath points at the
                        // decompressed temp file, and that path is saved below as 投标原始清单.
                        DelSole.DotZLibCompressor.DotZLib.Decompress(filePath, sano);
                        filePath = sano;
                    }
                    catch { }

                    String xmlPath = TBContext.TemplateTmpPath + OpenNodeName + ".xml";
                    if (File.Exists(filePath))
                    {
                        // Overwrite is on, so a repeated import replaces the node's working copy.
                        File.Copy(filePath, xmlPath, true);
                    }
                    // A rejected file stops here, before the grid is filled or anything is saved
                    // to the project.
                    if (!CheckRealName(xmlPath))
                    {
                        return;
                    }
                    InitDataGrid(xmlPath);

                    TBContext.ProjectFileInfo.SaveFile(OpenNodeName, FileCatalog, xmlPath, "0", "");
                    TBContext.ProjectFileInfo.SaveFile("投标原始清单", FileCatalog, filePath, "330", "");
                    ClearGenPDF();
                                                                         
                }
                catch (Exception ex)
                {
                    // With filePath cleared, a later conversion click stops at its File.Exists
                    // check.
                    filePath = "";


                    Golobal.Log.Error("接受清单出错", ex);
                    MsgBoxA.ShowError("请导入正确清单:" + ex.Message);
                }
            }
        }


        protected override void InitDataGrid(string filePath)
        {
            // A missing file, including the empty path left by a failed import, clears the grid
            // instead of throwing.
            if (!System.IO.File.Exists(filePath))
            {
                dgvList.DataSource = null;
                dgvList.ClearSelection();
                return;
            }
            try
            {
                // The table is built with its three columns once and only emptied afterwards, so
                // the grid stays bound to the same table across imports.
                if (dt == null)
                {
                    dt = new DataTable("List");
                    dt.Columns.Add(new DataColumn("XH"));
                    dt.Columns.Add(new DataColumn("BH"));
                    dt.Columns.Add(new DataColumn("Name"));
                }
                else
                {
                    dt.Clear();
                }

                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external DTDs or entities that
                // the file references.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);
                int count = 0;
                // The path is relative to the document, so only Dxgcxx children of a JingJiBiao
                // root are listed; any other root gives an empty grid.
                foreach (XmlNode node in xmlDoc.SelectNodes("JingJiBiao/Dxgcxx"))
                {
                    count += 1;
                    DataRow dr = dt.NewRow();
                    // XH is the 1-based position, so three nodes get "1", "2" and "3".
                    dr["XH"] = count.ToString();
                    // A node without these attributes throws, and the catch passes it on to the
                    // caller, leaving the grid's data source as it was.
                    dr["BH"] = node.Attributes["Dxgcbh"].Value;
                    dr["Name"] = node.Attributes["Dxgcmc"].Value;

                    dt.Rows.Add(dr);
                }

                // With auto-generation off, the grid shows data only in its own predefined
                // columns.
                dgvList.AutoGenerateColumns = false;
                dgvList.DataSource = dt;
                dgvList.ClearSelection();
            }
            catch
            {
                throw;
            }
        }

        protected override void toolBtnSCQD_Click(object sender, EventArgs e)
        {
            // The button stays disabled for the whole conversion; each early exit re-enables it,
            // and so does the finally block.
            toolBtnSCQD.Enabled = false;

            //清单转换dll是否存在
            string dllPath = System.Windows.Forms.Application.StartupPath + "\\" + TBContext.Area + "\\清单\\QDPDFWriterDlg.dll";
            // This check runs before either conversion route, so the DLL must exist even when
            // ConvertXML2PDF uses the proxy.
            if (!File.Exists(dllPath))
            {
                MsgBoxA.ShowError("转换PDF处理程序不存在!");
                toolBtnSCQD.Enabled = true;
                return;
            }


            //考虑excel转换问题
            if (excelQDImportPanel != null && excelQDImportPanel.IsUsed)
            {
                // When the Excel panel is in use, its XML replaces filePath and is saved under the
                // node name, taking precedence over an imported file.
                filePath = excelQDImportPanel.ConvertToXML();
                TBContext.ProjectFileInfo.SaveFile(OpenNodeName, FileCatalog, filePath, "0", "");
            }



            if (!File.Exists(filePath))
            {
                MsgBoxA.ShowWarning("未传入清单文件，无法生成!");
                toolBtnSCQD.Enabled = true;
                return;
            }
            TBContext.FireInitProcessBar("转换工程量清单", 0, 100, ProcessEventArgs.SowType.Left, false);
            try
            {
                string SFilePath = TBContext.TemplateTmpPath + OpenNodeName + ".pdf"; //目标文件
                string timeInfo = "";
                long start = ComFunction.GetStartTick();
                TBContext.FireDoProcess("清单校验", 20);
                // Returning inside the try still runs finally, which ends the progress bar and
                // re-enables the button; XSDCheckQD has already shown the error.
                if (!XSDCheckQD(filePath)) return;



                // start is reset after each step, so each timing entry measures one step only.
                timeInfo += "XSDCheck用时:" + ComFunction.GetSpanSecond(start) + "\r\n"; start = ComFunction.GetStartTick();

                TBContext.FireDoProcess("开始转PDF", 30);

                ConvertXML2PDF(filePath, SFilePath);

                timeInfo += "转PDF用时:" + ComFunction.GetSpanSecond(start) + "\r\n"; start = ComFunction.GetStartTick();

                // Both values are passed by ref, so SaveXMLPDFFile can append its own timings and
                // restart the clock.
                SaveXMLPDFFile(filePath, SFilePath, ref timeInfo, ref start);

                string tempDbPath;
                tempDbPath = TBContext.TemplateTmpPath + "123.mdb";
                // The temp database files 123.mdb and 123.db3 are removed after the save step.
                FileOpi.Delete(tempDbPath);
                tempDbPath = TBContext.TemplateTmpPath + "123.db3";
                FileOpi.Delete(tempDbPath);

                //打开文件
                TBContext.FireDoProcess("打开PDF", 95); start = ComFunction.GetStartTick();
                this.basePdf2.ShowFile(SFilePath, true);
                timeInfo += "打开PDF:" + ComFunction.GetSpanSecond(start) + "\r\n"; start = ComFunction.GetStartTick();
                MsgBoxA.ShowInformation("转换成功!");

                Golobal.Log.Debug("转换清单完成，用时情况如下：" + timeInfo);
            }
            catch (Exception ex)
            {
                TBContext.FireDoProcess("", 100);
                Golobal.Log.Error("工程量清单转换失败:", ex);
                // MethodInfo.Invoke wraps exceptions thrown inside the DLL in a
                // TargetInvocationException, so the inner message is the one that describes the
                // failure.
                if (ex.InnerException != null)
                {
                    MsgBoxA.ShowError("转换失败:" + ex.InnerException.Message);
                }
                else
                {
                    MsgBoxA.ShowError("转换失败:" + ex.Message);
                }
            }
            finally
            {
                TBContext.FireProcessEnd();
                toolBtnSCQD.Enabled = true;
            }
        }

        /// <summary>
        /// 转换为PDF文件
        /// </summary>
        protected override void ConvertXML2PDF(string XMLPath, string OutPDF)
        {
            // A non-empty QDHandAreaPath selects the proxy route; otherwise the DLL is loaded by
            // reflection.
            if (!String.IsNullOrEmpty(TBContext.QDHandAreaPath))
            {
                ZtbQingBiaoProxy zqhandler = new ZtbQingBiaoProxy();
                QingBiaoInfo qdinfo = zqhandler.ConvertQDPDF(TBContext.QDHandAreaPath,
                                XMLPath, SMPDFFile, CoverPDFFile, OutPDF,
                                TBContext.ProjectFileInfo.CurrentProject.XMType,
                                TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType,
                                TBContext.BasicDB.XSDCheckArea, "TB", "", "", 12000);

                // The proxy reports failure through ErrorInfo rather than throwing; raising it
                // here lets toolBtnSCQD_Click's catch show it.
                if (!String.IsNullOrEmpty(qdinfo.ErrorInfo))
                {
                    Golobal.Log.Error(qdinfo.ErrorInfo);
                    throw new Exception(qdinfo.ErrorInfo);
                }
                
            }
            else
            {

                string dllPath = System.Windows.Forms.Application.StartupPath + "\\" + TBContext.Area + "\\清单\\QDPDFWriterDlg.dll";
                Assembly gdrdll = Assembly.LoadFile(dllPath);
                Type oDocType = gdrdll.GetType("QDPDFWriterDlg.QDPDFCreate");

                object oDoc = Activator.CreateInstance(oDocType);
                EventInfo ei = oDocType.GetEvent("convertProcess");
                // GetMethod searches the runtime type for a public QDConvertProcess, and
                // CreateDelegate throws if its signature doesn't match the event's handler type.
                MethodInfo invokeMethod = this.GetType().GetMethod("QDConvertProcess");

                Delegate d = Delegate.CreateDelegate(ei.EventHandlerType, this, invokeMethod);
                ei.AddEventHandler(oDoc, d);


                TBContext.FireDoProcess("准备转PDF", 10);
                startPos = 20;
                Percent = 80;
                // The eight-string overload also takes the project type, section type and area
                // name; if the DLL lacks it, the five-argument call below is used.
                MethodInfo mi = oDocType.GetMethod("ConvertQDPDF", new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string) });
                if (mi != null)
                {
                    MethodInfo method = mi;

                    method.Invoke(oDoc, new object[] { "TB", XMLPath, 
                        SMPDFFile, CoverPDFFile, OutPDF,
                        TBContext.ProjectFileInfo.CurrentProject.XMType,
                        TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType,
                        TBContext.ProjectFileInfo.CurrentProject.AreaName });
                }
                else
                {
                    // Looking up by name alone throws AmbiguousMatchException if the DLL declares
                    // more than one ConvertQDPDF overload.
                    mi = oDocType.GetMethod("ConvertQDPDF");
                    MethodInfo method = mi;
                    method.Invoke(oDoc, new object[] { "TB", XMLPath, 
                        SMPDFFile, CoverPDFFile, OutPDF });
                }

            }
        }


        protected override bool XSDCheckQD(string XMLPath)
        {
            //需要校验清单
            if (!String.IsNullOrEmpty(TBContext.BasicDB.XSDCheckArea))
            {
                // The check runs only if XSDCheckArea was already set. The value is then replaced
                // with the project's XSDCode, and that is also what ConvertXML2PDF later passes to
                // the proxy.
                TBContext.BasicDB.XSDCheckArea = TBContext.ProjectFileInfo.GetProjectInforEx("XSDCode");
                ComFunction com = new ComFunction();
                string CheckResult = com.CheckQDXML(TBContext, XMLPath, TBContext.BasicDB.XSDCheckArea,
                    TBContext.ProjectFileInfo.CurrentProject.XMType, TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType,
                    TBContext.ProjectFileInfo.CurrentProject.UseZBTempCode);

                if (!String.IsNullOrEmpty(CheckResult))
                {
                    Golobal.Log.Error("工程量清单转换失败，清单校验不通过" + CheckResult);
                    // The full result is logged, but the message box is capped: a 450-character
                    // result shows its first 300 characters followed by "...".
                    if (CheckResult.Length > 300)
                    {
                        CheckResult = CheckResult.Substring(0, 300) + "...";
                    }

                    MsgBoxA.ShowError("转换失败:清单XML文件存在问题:\r\n" + CheckResult);
                    // Returning false makes toolBtnSCQD_Click stop before any PDF is generated.
                    return false;
                }
            }
            return true;
        }
        public frmXMLQD()
        {
        }
    }
}
