/*
 * Builds the browser-side JavaScript for several ActiveX PDF reader variants that an EpDocShowCtl
 * page can embed, and for two of them checks or reads seals on the server by hosting the reader in
 * a hidden Windows Forms window. Each nested class derives from AbstractDoc and implements IPdf,
 * turning the parent control's flags and URLs into script strings. The creation script passes
 * 'PDFReader' as the object name, and the init, helper, open and close scripts all address a
 * global PDFReader, so they assume the object already exists under that name. Helper functions are
 * named with the parent control's ID as a prefix, while the reader object they call is shared. The
 * server-side checks turn every error into false, an empty string or zero instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{

    /// <summary>
    /// EpDocShowCtl 的摘要说明。
    /// </summary>
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// [上海天喻]
        /// </summary>
        public partial class PDF45 : AbstractDoc, IPdf
        {
            public PDF45()
            {
                appSettingValue = "";
            }

            //核对签名印章
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // The reader is hosted in a borderless form kept off the taskbar and placed far
                // off screen at (-12000, -12000), so it can be shown without appearing to the
                // user.
                System.Windows.Forms.Form Fm = new System.Windows.Forms.Form();
                Fm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                Fm.AutoSize = true;
                Fm.Location = new System.Drawing.Point(-12000, -12000);

                // A Manual start position is what makes Windows Forms honour the Location set
                // above when the form is shown; otherwise it would choose its own default
                // position.
                Fm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                Fm.ShowInTaskbar = false;
                // The form is shown before the reader is added, so the reader is parented to a
                // window that has already been created.
                Fm.Visible = true;

                try
                {
                    // Creating the ActiveX control inside the try means a failure to create it,
                    // for example when it is not registered, ends in the catch and returns false.
                    AxiWebPDF.AxPDFReader axPDFReader1 = new AxiWebPDF.AxPDFReader();

                    axPDFReader1.Dock = System.Windows.Forms.DockStyle.Fill;
                    axPDFReader1.Enabled = true;
                    axPDFReader1.Location = new System.Drawing.Point(0, 0);
                    axPDFReader1.Name = "axWebPDF";

                    // Parenting the reader to the form also ties its lifetime to the form:
                    // disposing the form in the finally block disposes its child controls,
                    // including this reader.
                    Fm.Controls.Add(axPDFReader1);

                    // Only a return value of 1 counts as a successful open; any other value skips
                    // signing and reaches the final return false.
                    if (axPDFReader1.WebOpenLocalFile(pdfPath) == 1)
                    {
                        // A non-zero result from CreateSignature with the given PIN counts as
                        // failure, and the method returns false without counting signatures.
                        if (axPDFReader1.CreateSignature(0, pin, 1, 0, "", "") != 0)
                            return false;

                        // The check passes only if the document reports at least one signature
                        // afterwards; for example, CreateSignature returning 0 with a count of 0
                        // still gives false.
                        if (axPDFReader1.SignatureCount() > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    // Exceptions are swallowed and turned into false, so a caller cannot tell a
                    // failed open apart from a rejected PIN or a COM error.
                    ex.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    // Runs on every return path, including the early returns inside the try, and
                    // releases both the form and the hosted reader.
                    Fm.Dispose();
                }
            }

            /// <summary>
            /// Returns a new two-entry map on each call with fixed keys "signing user" and "signing
            /// type", here set to a natural person and an enterprise or institution legal person.
            /// Callers may change their copy without affecting later calls.
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                return new Dictionary<string, string>()
                {
                    {"签章用户", "自然人"},
                    {"签章类型", "企/事业法人"},
                };
            }


            /// <summary>
            /// 根据传入的序列号获取有效期结束日期
            /// </summary>
            /// <param name="strLic"></param>
            /// <returns></returns>
            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string for every input, including null, so no expiry date is
                // ever derived here.
                return "";
            }



        }
        /// <summary>
        /// [海天PDF]
        /// </summary>
        public class PDF46 : AbstractDoc, IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Width and Height go in through Unit's string form, and ObjId and PDFTip inside
                // single quotes. The fourth argument, 'PDFReader', is the global name that every
                // other script of this class relies on.
                return "CreateReaderObject('" + parent.ObjId +
                "', " + Width + ", " + Height + ", 'PDFReader', '/OEM:4800021005',  '" + parent.PDFTip +"')" ;
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // Property(16) follows CanOpenCloseFile and Property(5) follows CanPrintFile, each
                // written as a JavaScript boolean literal.
                sb.AppendLine("PDFReader.Property(16) = " + (parent.CanOpenCloseFile ? "true" : "false") + ";");
                sb.AppendLine("PDFReader.Property(5) = " + (parent.CanPrintFile ? "true" : "false") + ";");
                // AppendLine ends each line with Environment.NewLine. The first Replace turns CRLF
                // into a bare CR and the second turns any stray LF into CRLF. For example,
                // "a;\r\nb;\r\n" becomes "a;\rb;\r".
                return sb.ToString().Replace("\r\n", "\r").Replace("\n","\r\n");
            }

            /// <summary>
            /// Each helper is assigned to a global named parent.ID plus a suffix, so helpers from
            /// two controls on one page do not overwrite each other, but all of them drive the same
            /// PDFReader object.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(parent.ID + "PDFIsEmpty=function(file){");
                // Comparing with == null already matches undefined, so null, undefined and the
                // empty string all count as empty.
                sb.AppendLine("    return file==null||file==\"\"||file==undefined;");
                sb.AppendLine("}");
                sb.AppendLine(parent.ID + "PDFIsValid=function(file){");
                // Accepts only paths with a colon at index 1, which is a drive-letter form. For
                // example, "C:\\a.pdf" gives true and "/docs/a.pdf" gives false.
                sb.AppendLine("    return !" + parent.ID + "PDFIsEmpty(file)&&file.indexOf(\":\")==1;");
                sb.AppendLine("}");
                sb.AppendLine(parent.ID + "PDFWebDownFile=function(src,floc,fname){");
                // The C# text "\\\\" becomes the JS regex /\\/g, which matches a single backslash.
                // For example, "D:\\x\\a.pdf" becomes "D:/x/a.pdf", pos is 4 and the default fname
                // is "a.pdf"; with no slash at all, pos is -1 and the default fname is "".
                sb.AppendLine("    floc=floc.replace(/\\\\/g,\"/\");");
                sb.AppendLine("    var pos=floc.lastIndexOf('/');");
                sb.AppendLine("    if(" + parent.ID + "PDFIsEmpty(fname)){");
                sb.AppendLine("        fname=floc.substr(pos>=0?pos+1:floc.length);");
                sb.AppendLine("    }");
                sb.AppendLine("    var floc=floc.substring(0,pos);");
                // The download URL is DownMethodUrl followed by src, a slash and the file name.
                sb.AppendLine("    return PDFReader.WebDownFile('" + parent.DownMethodUrl + "'+src+'/'+fname);");
                sb.AppendLine("}");
                sb.AppendLine("//加载PDF文件");
                sb.AppendLine(parent.ID + "PDFWebOpenFile=function(file){");
                sb.AppendLine("    if(" + parent.ID + "PDFIsEmpty(file))return;");
                // For WebOpenFile, non-zero means failure and shows the installation alert. On
                // success the caption is set, and caption errors are ignored.
                sb.AppendLine("    if(PDFReader.WebOpenFile(file)!=0){");
                sb.AppendLine("        alert(\"PDF显示错误！\\r请检查您的电脑上是否已经安装盛世 PDF模块,如果还不能正常浏览,又确定安装无误,请与我们的服务人员联系\");");
                sb.AppendLine("    }else{");
                sb.AppendLine("        try{");
                sb.AppendLine("            PDFReader.SetViewWindowCaption(0,'附件[" + parent.ID + "]', 0);");
                sb.AppendLine("        }catch(e){}");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("//加载指定服务器上的PDF文件");
                sb.AppendLine(parent.ID + "PDFWebOpenFileEx=function(dir, file){");
                sb.AppendLine("    if(" + parent.ID + "PDFIsEmpty(file))return;");
                // Same pattern as PDFWebOpenFile, with a directory passed alongside the file name.
                sb.AppendLine("    if(PDFReader.WebOpenFileEx(dir, file)!=0){");
                sb.AppendLine("        alert(\"PDF显示错误！\\r请检查您的电脑上是否已经安装盛世 PDF模块,如果还不能正常浏览,又确定安装无误,请与我们的服务人员联系\");");
                sb.AppendLine("    }else{");
                sb.AppendLine("        try{");
                sb.AppendLine("            PDFReader.SetViewWindowCaption(0,'附件[" + parent.ID + "]', 0);");
                sb.AppendLine("        }catch(e){}");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("//打开文档");
                sb.AppendLine(parent.ID + "PDFWebOpenLocalFile=function(file,password){");
                sb.AppendLine("    if(" + parent.ID + "PDFIsEmpty(file))return;");
                // For OpenPdfFile, 0 means success, so the branches appear in the opposite order
                // to the two helpers above while keeping the same meaning.
                sb.AppendLine("    if(PDFReader.OpenPdfFile(file,null,0)==0){");
                sb.AppendLine("        try{");
                sb.AppendLine("            PDFReader.SetViewWindowCaption(0,'附件[" + parent.ID + "]', 0);");
                sb.AppendLine("        }catch(e){}");
                sb.AppendLine("    }else{");
                sb.AppendLine("        alert(\"PDF显示错误！\\r请检查您的电脑上是否已经安装盛世 PDF模块,如果还不能正常浏览,又确定安装无误,请与我们的服务人员联系\");");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("//保存并上传");
                sb.AppendLine(parent.ID + "PDFSavePDFEx=function(){");
                // GetDocPath is a page-level function that maps the reader's ObjectDataId to a
                // file name, and an empty result stops the upload.
                sb.AppendLine("    var fileName=GetDocPath(PDFReader.ObjectDataId);");
                sb.AppendLine("    if(fileName.length<=0){");
                sb.AppendLine("        alert(\"文件路径不正确,请重新选择文件\");");
                sb.AppendLine("    }else{");
                sb.AppendLine("        try{");
                // The upload target is SaveMethodUrl + fileName + "/" + fileName + ".pdf"; for
                // example, "123" gives SaveMethodUrl + "123/123.pdf". The call runs 100 ms later
                // as a string passed to setTimeout, so this catch only covers scheduling it, not
                // the save itself.
                sb.AppendLine("            setTimeout(\"PDFReader.SavePdfFileEx('" + parent.SaveMethodUrl + "'+fileName+'/'+fileName+'.pdf','','" + parent.SaveMethodUrl_arg + "',0)\",100);");
                sb.AppendLine("        }catch(err){");
                sb.AppendLine("            alert(\"服务器传输出错,请确定服务正常或与我们服务人员联系!\");");
                sb.AppendLine("        }");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("//文档另存");
                sb.AppendLine(parent.ID + "PDFSaveAs=function(){");
                // Saves under the last '/'-separated part of SaveName; for example,
                // "/docs/x/a.pdf" gives "a.pdf", and a name with no slash is used whole.
                sb.AppendLine("    PDFReader.SaveFileAs(PDFReader.SaveName.split('/')[PDFReader.SaveName.split('/').length-1]);");
                sb.AppendLine("}");
                sb.AppendLine("//手写签批");
                sb.AppendLine(parent.ID + "PDFHandSign=function(){");
                // Hand-sign data is written into the hidden field hidHandSignInfo of the frame
                // siFrame through the page helper SetFieldValue. An empty or falsy result shows an
                // alert instead.
                sb.AppendLine("    var val=PDFReader.GetHandSignData();");
                sb.AppendLine("    if(val){");
                sb.AppendLine("        SetFieldValue(\"hidHandSignInfo\",val,siFrame);");
                sb.AppendLine("    }else{");
                sb.AppendLine("        alert(\"手写文件签批失败!\");");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("//信封迭加");
                sb.AppendLine(parent.ID + "PDFRemark=function(){");
                // Reads the same hand-sign data into the same hidden field as PDFHandSign; only
                // the failure message differs.
                sb.AppendLine("    var val=PDFReader.GetHandSignData();");
                sb.AppendLine("    if(val){");
                sb.AppendLine("        SetFieldValue(\"hidHandSignInfo\",val,siFrame);");
                sb.AppendLine("    }else{");
                sb.AppendLine("        alert(\"批注文件签批失败!\");");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("//信箋纸插入新页");
                sb.AppendLine(parent.ID + "PDFInsertPaper=function(){");
                // InsertPaper takes 0 here and 1 in the next helper; the two values select the two
                // insertion modes described by the generated comments.
                sb.AppendLine("    PDFReader.InsertPaper(0);");
                sb.AppendLine("}");
                sb.AppendLine("//信箋纸在首页迭加");
                sb.AppendLine(parent.ID + "PDFInsertPaperFromFront=function(){");
                sb.AppendLine("    PDFReader.InsertPaper(1);");
                sb.AppendLine("}");
                sb.AppendLine("//进行印章盖章");
                sb.AppendLine(parent.ID + "PDFAddSeal=function(){");
                sb.AppendLine("    try{");
                // First tries WebOpenLocalFile on SaveName, and only if that returns a falsy value
                // falls back to OpenPdfFile, where 0 means success. Errors from opening are
                // swallowed, so AddSeal is still attempted.
                sb.AppendLine("        if(!PDFReader.WebOpenLocalFile(PDFReader.SaveName,null)){");
                sb.AppendLine("            if(PDFReader.OpenPdfFile(PDFReader.SaveName,null,0)!=0){");
                sb.AppendLine("                alert(\"打开文件错误!盖章失败\");");
                sb.AppendLine("            }");
                sb.AppendLine("        }");
                sb.AppendLine("    }catch(e){");
                sb.AppendLine("    }");
                sb.AppendLine("    try{");
                // An exception from AddSeal is reported as a missing valid seal module.
                sb.AppendLine("        PDFReader.AddSeal(0);");
                sb.AppendLine("    }catch(e){");
                sb.AppendLine("        alert(\"没有合法的印章模块!\");");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine(parent.ID + "PDFSetClientUser=function(uname){");
                // Sets a fixed logo path and labels the hand-sign and insert-paper actions with
                // "signed:" and "countersigned:" followed by the user name.
                sb.AppendLine("    PDFReader.SetSmallLogoFileName(\"/FileSystem/BcpServices/DocService/defaulticon.png\");");
                sb.AppendLine("    PDFReader.SetHandSignTableString(\"签字:\"+uname);");
                sb.AppendLine("    PDFReader.SetInsertPaperTableString(\"会签:\"+uname);");
                sb.AppendLine("}");
                sb.AppendLine("//是否有海天印章");
                sb.AppendLine(parent.ID + "PDFHasSeal=function(yjs){");
                sb.AppendLine("    var result=false;");
                sb.AppendLine("    try{");
                sb.AppendLine("        var file=PDFReader.SaveName;PDFWebOpenLocalFile(file,null);");
                sb.AppendLine("        var value=\"\";");
                // FindSeal() returning 0 means seals were found. With a missing or empty yjs list,
                // any seal is enough. Otherwise seals 1 to SealCount are read with the "</ylmc>"
                // tag and compared exactly with each entry; for example, yjs ["A","B"] and a seal
                // reading "B" give true. When nothing matches, result stays false.
                sb.AppendLine("        if(PDFReader.FindSeal()==0){");
                sb.AppendLine("            if(!yjs||yjs.length==0)return true;");
                sb.AppendLine("            for(var i=1;i<=PDFReader.SealCount;i++){");
                sb.AppendLine("                value=PDFReader.ReadSealInfo(i,\"</ylmc>\");");
                sb.AppendLine("                for(var c=0;c<yjs.length;c++){");
                sb.AppendLine("                    if(yjs[c]==value)return true;");
                sb.AppendLine("                }");
                sb.AppendLine("            }");
                sb.AppendLine("        }else{");
                // When no seal is found, or when the search throws, the file is closed before
                // returning.
                sb.AppendLine("            PDFReader.CloseFile();");
                sb.AppendLine("        }");
                sb.AppendLine("    }catch(e){");
                sb.AppendLine("        try{");
                sb.AppendLine("            PDFReader.CloseFile();");
                sb.AppendLine("        }catch(e){}");
                sb.AppendLine("    }");
                sb.AppendLine("    return result;");
                sb.AppendLine("}");
                sb.AppendLine("//有效性检测");
                sb.AppendLine(parent.ID + "PDFCheckIsWebure=function(){");
                // Turns the reader's result into a strict true or false.
                sb.AppendLine("    if(PDFReader.CheckIsWebure()){");
                sb.AppendLine("        return true;");
                sb.AppendLine("    }else{");
                sb.AppendLine("        return false;");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("//PDF服务端复制");
                sb.AppendLine(parent.ID + "PDFCopyToFile=function(src,dest){");
                sb.AppendLine("    try{");
                // The scripts run through ExecFuwo use the reader's XmlHttp to prepare a
                // synchronous POST to ConnectionConfigUrl.
                sb.AppendLine("        eval(PDFReader.ExecFuwo(256,\"xml=PDFReader.XmlHttp;result=xml.open('POST','" + parent.ConnectionConfigUrl + "',false);\",0));");
                sb.AppendLine("        eval(PDFReader.ExecFuwo(256,\"sourceDir=PDFReader.lastdownfiledir;\",0));");
                sb.AppendLine("        pos=sourceDir.indexOf(\"/\");");
                // The C# "\\\\" becomes the JS literal "\\", which is one backslash. The cut point
                // is the first '/', unless a backslash comes earlier; for example, "a\\b/c" gives
                // pos 1 and dir "a". With no '/', pos is -1, so substring(0,-1) yields "".
                sb.AppendLine("        pos1=sourceDir.indexOf(\"\\\\\");");
                sb.AppendLine("        if(pos1>=0 && pos1<pos){");
                sb.AppendLine("            pos=pos1;");
                sb.AppendLine("        }");
                sb.AppendLine("        dir=sourceDir.substring(0,pos);");
                // The directory prefix is sent as the request body, and the unescaped response
                // becomes the base path placed in front of both src and dest when copying.
                sb.AppendLine("        eval(PDFReader.ExecFuwo(256,\"xml.send(dir)\",0));");
                sb.AppendLine("        configText=xml.responsetext;");
                sb.AppendLine("        eval(PDFReader.ExecFuwo(256,\"xmlnode=unescape(configText);\",0));");
                sb.AppendLine("        eval(PDFReader.ExecFuwo(256,'result=fso',0));");
                sb.AppendLine("        if(result!=0){");
                sb.AppendLine("            eval(PDFReader.ExecFuwo(256,'fso.CopyFile \"' + xmlnode + src +'\",\"' + xmlnode + dest + '\"',0));");
                sb.AppendLine("        }");
                sb.AppendLine("    }catch(e){");
                // On any error, the shared fso variable is cleared and nothing is copied.
                sb.AppendLine("        try{fso=null;}catch(err){}");
                sb.AppendLine("    }");
                sb.AppendLine("}");
                sb.AppendLine("//添加数字签名");
                sb.AppendLine(parent.ID + "PDFHandSignPDFSeal=function(signType,user,fontsize,x,y){");
                // signType is converted with parseInt, and the trailing 12 is passed to
                // AddDigitSign unchanged. The control's return value goes back to the caller.
                sb.AppendLine("    return PDFReader.AddDigitSign(parseInt(signType),user, fontsize,x,y ,12);");
                sb.AppendLine("}");
                sb.AppendLine("//添加印章");
                sb.AppendLine(parent.ID + "PDFAddPDFSeal=function(xmlstr,coord,pin,x,y,index){");
                // index is the last parameter of the wrapper but is passed fourth, before x and y,
                // matching the order AddPDFSeal expects.
                sb.AppendLine("    return PDFReader.AddPDFSeal(xmlstr,coord,pin,parseInt(index),x,y,0);");
                sb.AppendLine("}");
                sb.AppendLine("//添加加密章");
                sb.AppendLine(parent.ID + "PDFAddPDFSealEx=function(coord,x,y,Stage,AddPinValue,CheckID,Remark,SignData){");
                // Only Stage is converted to an integer; the other arguments pass through as
                // given.
                sb.AppendLine("    return PDFReader.AddPDFSealEx(coord,x,y,parseInt(Stage),AddPinValue,CheckID,Remark,SignData);");
                sb.AppendLine("}");
                sb.AppendLine("//验证印章");
                sb.AppendLine(parent.ID + "PDFCheckPDFSeal=function(pin,opType,parentwindow){");
                // The signature index is fixed at 0, opType is converted with parseInt, and an
                // empty string is passed as the last argument.
                sb.AppendLine("    return PDFReader.SignCheckPDFSeal(0,pin,parseInt(opType),parentwindow,\"\");");
                sb.AppendLine("}");
                sb.AppendLine("//验证印章上的内容");
                sb.AppendLine(parent.ID + "PDFSignCheckSealItem=function(signature_index,ftargetpagenum,sealword){");
                // signature_index is converted with parseInt, while the page number and seal text
                // pass through unchanged.
                sb.AppendLine("    return PDFReader.SignCheckSealItem(parseInt(signature_index),ftargetpagenum,sealword);");
                sb.AppendLine("}");
                sb.AppendLine("//获取PDF文件里的当前域名");
                sb.AppendLine(parent.ID + "PDFGetFileDomain=function(){return PDFReader.GetFileDomain();}");
                sb.AppendLine("//获取验证文件是否被修改过");
                // The wrapper keeps the control's method name, VeriyDocModified, spelled as it
                // stands, and converts the index to an integer.
                sb.AppendLine(parent.ID + "PDFVeriyDocModified=function(index){return PDFReader.VeriyDocModified(parseInt(index));}");
                sb.AppendLine("//PDF文档头尾插入页面");
                sb.AppendLine(parent.ID + "PDFInsertPage=function(pdfsource,insertpos,insertpages){");
                // Both the position and the page count are converted with parseInt before the
                // call.
                sb.AppendLine("    PDFReader.InsertPage(pdfsource,parseInt(insertpos),parseInt(insertpages));");
                sb.AppendLine("}");
                return sb.ToString();
            }

            public override string OpenScript()
            {
                // The returned expression refers to a variable named src, so it only works where
                // the embedding script has src in scope.
                return "PDFWebOpenFile(src)";
            }

            public override string CloseScript()
            {
                // Closes whatever document the shared PDFReader currently holds.
                return "PDFReader.CloseFile()";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // Returns an empty string, so no sign-event script is produced for this reader.
                return "";
            }

            public StringBuilder CreateJSObject()
            {
                // Returns a new, empty builder on each call.
                return new StringBuilder();
            }

            #region pdf签章

            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Returns an empty string for any index and license key.
                return "";
            }

            /// <summary>
            /// 根据传入的序列号获取有效期结束日期
            /// </summary>
            /// <param name="strLic"></param>
            /// <returns></returns>
            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string for every input.
                return "";
            }

            #endregion
        }

        /// <summary>
        /// [汉王TANOSPDF]
        /// </summary>
        public class PDF47 : AbstractDoc, IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Apart from spacing, this is the same creation call as PDF46, so the object is
                // again named PDFReader.
                return "CreateReaderObject('" + parent.ObjId +
                "', " + Width + ", " + Height + ", 'PDFReader',  '/OEM:4800021005', '" + parent.PDFTip+"')" ;

            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // CanOpenCloseFile.ToString() yields "True" or "False" with a capital letter, and
                // these are inserted as quoted strings, unlike the lowercase literals written for
                // Property(16) and Property(5).
                sb.Append("PDFReader.Property(16) = " + (parent.CanOpenCloseFile ? "true" : "false") + ";\r\n");//是否允许打开、关闭文档
                sb.Append("PDFReader.SetProperty(1280,\"FILE\",\"" + parent.CanOpenCloseFile.ToString() + "\");\r\n");//是否允许打开文件
                sb.Append("PDFReader.SetProperty(1281,\"FILE\",\"" + parent.CanOpenCloseFile.ToString() + "\");\r\n");//打开远程文件
                sb.Append("PDFReader.SetProperty(1537,\"FILE\",\"" + parent.CanOpenCloseFile.ToString() + "\");\r\n");//关闭文件
                sb.Append("PDFReader.Property(5) = " + (parent.CanPrintFile ? "true" : "false") + ";\r\n");//允许打印
                // Both save options are tied to CanSignFile, so enabling signing also enables
                // saving locally and saving as a file.
                sb.Append("PDFReader.SetProperty(1314,\"ALL\",\"" + parent.CanSignFile.ToString() + "\");\r\n");//保存文件到本地
                sb.Append("PDFReader.SetProperty(1313,\"ALL\",\"" + parent.CanSignFile.ToString() + "\");\r\n");//保存为文件

                // These four settings do not depend on the parent's flags. Their // comments
                // become part of the generated JS, and a bare CR still ends a JavaScript line
                // comment, so they stay valid after the replacement below.
                sb.Append("PDFReader.SetProperty(1540,\"CURRENTACTIONTYPE\",3);//画图\r\n");
                sb.Append("PDFReader.SetProperty(1303,\"CURRENTACTIONTYPE\",2);//画文字\r\n");
                sb.Append("PDFReader.SetProperty(5,\"ALL\",\"FALSE\");//印章替换页面\r\n");
                sb.Append("PDFReader.SetProperty(1542,\"ALL\",\"true\");//印章解索\r\n");
                sb.Append("PDFReader.SetProperty(1294,\"ALL\",\"" + parent.CanHandSignFile.ToString() + "\");//手写签名\r\n");//是否允许手写签名
                // A single flag, CanRemarkFile, switches all four remark properties from 2048 to
                // 2051 together.
                sb.Append("PDFReader.SetProperty(2051,\"ALL\",\"" + parent.CanRemarkFile.ToString() + "\");//插入普通批语\r\n");//是否允许插入普通批语
                sb.Append("PDFReader.SetProperty(2049,\"ALL\",\"" + parent.CanRemarkFile.ToString() + "\");//插入文本批语\r\n");//是否允许插入文本批语
                sb.Append("PDFReader.SetProperty(2048,\"ALL\",\"" + parent.CanRemarkFile.ToString() + "\");//插入语音批语\r\n");//是否允许插入语音批语
                sb.Append("PDFReader.SetProperty(2050,\"ALL\",\"" + parent.CanRemarkFile.ToString() + "\");//批闲显示或隐藏\r\n");//是否批语显示或隐藏
                // Lines are ended explicitly with "\r\n" here, so after the two Replace calls each
                // line ends in a bare CR, the same format PDF46 produces.
                return sb.ToString().Replace("\r\n", "\r").Replace("\n", "\r\n");
            }

            public override string OpenScript()
            {
                // Opens the file named by the page element document.all.src under the document ID
                // 'ZWB', and ignores failures. CloseScript closes by the same ID, so the two must
                // stay in step.
                return "try{PDFReader.CreateDocByPath('ZWB', 'NULL', document.all.src);}catch(ex){}";
            }

            public override string CloseScript()
            {
                return "PDFReader.CloseDocByID('ZWB');";
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // Runs three steps in order: initialise the SDK with the given key, read
                // document.all.src under the name 'PDFSDK0x' plus ObjId, then write back to the
                // same path under that same name.
                return "PDFReader.SDK.SDK_InitSign('/OEM:6776DC20082B014DFCB6A637A6E455F81A399227D32BB2D9DF6FE0A27E4BC9D6');\r\n" +
                       "PDFReader.SDK.SDK_ReadFromFile('PDFSDK0x" + parent.ObjId + "', document.all.src);\r\n" +
                       "PDFReader.SDK.SDK_WriteToFile('PDFSDK0x" + parent.ObjId + "', document.all.src);";
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // Only a few helpers are defined for this reader. Several return fixed values (-1
                // or ""), so page code can call them without hitting a missing-function error.
                sb.AppendLine(parent.ID + "PDFIsEmpty=function(file){");
                sb.AppendLine("    return file==null||file==\"\"||file==undefined;");
                sb.AppendLine("}");
                sb.AppendLine(parent.ID + "PDFSetClientUser=function(uname){");
                sb.AppendLine("try{");
                // The uname argument is not applied here. The three settings are wrapped in try so
                // that an error from the control is ignored.
                sb.AppendLine("PDFReader.SignDevice=1;");
                sb.AppendLine("PDFReader.Verification=1;");
                sb.AppendLine("PDFReader.SetProperty(1796, 'ticon','');");
                sb.AppendLine("}catch(err){}" );
                sb.AppendLine("}");
                sb.AppendLine(parent.ID + "PDFHasSeal=function(yjs){");
                sb.AppendLine("    var result=false;");
                sb.AppendLine("    var file=PDFReader.SaveName;PDFWebOpenLocalFile(file,null);");
                sb.AppendLine("    var value=\"\";");
                // Signatures are enumerated with SignEnumBegin(0) and SignEnumNext() until the
                // string "NULL" comes back. Each signature's 'id' attribute is read from the XML
                // returned by GetProperty(1796, 'vid', vid) and compared with every entry of yjs.
                sb.AppendLine("    var vid=PDFReader.SignEnumBegin(0);");
                sb.AppendLine("    if(vid!=\"NULL\"){");
                // When signatures exist and yjs is missing or empty, the first signature found is
                // enough to return true.
                sb.AppendLine("        if((!yjs) || (yjs.length==0))return true;");
                sb.AppendLine("        while(vid!=\"NULL\"){");
                sb.AppendLine("            value=PDFReader.SDK.GetXmlAttr(PDFReader.GetProperty(1796, 'vid', vid), 'id');");
                sb.AppendLine("            for(var c=0;c<yjs.length;c++){");
                sb.AppendLine("                if(yjs[c]==value)return true;");
                sb.AppendLine("            }");
                sb.AppendLine("            vid=PDFReader.SignEnumNext();");
                sb.AppendLine("        }");
                sb.AppendLine("        PDFReader.SignEnumEnd();");
                sb.AppendLine("    }");
                sb.AppendLine("    return result;");
                sb.AppendLine("}");


                sb.AppendLine(parent.ID + "PDFHandSignPDFSeal=function(signType,user,fontsize,x,y){return -1;}");

                sb.AppendLine("//显示印章信息");
                // showImg is a plain global function, not prefixed with the control ID, so the
                // last definition on the page wins. When islluqian is "1" it draws through
                // GDHandler using an obj variable from the calling scope.
                sb.AppendLine("function showImg(url, islluqian)");
                sb.AppendLine("{");
                sb.AppendLine("   if(islluqian==\"1\"){");
                sb.AppendLine("        obj.ry.GDHandler.OpenData('" + parent.ID + "', this, obj.style.posLeft, obj.style.posTop, obj.style.posWidth,");
                sb.AppendLine("            obj.style.posHeight, 0);");
                sb.AppendLine("        obj.ry.GDHandler.DrawImageData('" + parent.ID + "', url);");
                sb.AppendLine("        PDFReader.GDHandler.CloseData('" + parent.ID + "');");
                sb.AppendLine("   }else{");
                sb.AppendLine("       var w=150;var h=300;");
                // Centres a 150 by 300 popup. For example, a body width of 1000 gives left 425,
                // and an available height of 900 gives top 200. The fixed window name makes
                // repeated calls reuse the same popup.
                sb.AppendLine("       var left = (document.body.clientWidth-w)/2;");
                sb.AppendLine("       var top = (window.screen.availHeight-500)/2;");
                sb.AppendLine("       var showWindow=window.open('','PDF_yzyz_ym_hwpdf', 'toolbar=no,location=yes,directories=no,status=yes,menubar=yes,scrollbars=yes,resizable=yes,width=' + w + 'px,height=' + h + 'px,top=' + top + 'px,left=' + left + 'px');");
                sb.AppendLine("       showWindow.document.open();");
                sb.AppendLine("       showWindow.document.writeln('<html><head><title></title></head><body style=\"margin:0px;padding:0px;\" oncontextmenu=\"return false;\"><img oncontextmenu=\"return false;\" src=\" '+url+'\"/></body></html>');");
                sb.AppendLine("       showWindow.document.close();");
                sb.AppendLine("   }");
                sb.AppendLine("}");
                sb.AppendLine("//拉签验证通过PDF印章的Img");
                sb.AppendLine("//动态调用");
                sb.AppendLine(parent.ID + "PDFGetImg=function(){");
                // Returns an empty string, so callers get no image data from this reader.
                sb.AppendLine("    return \"\";");
                sb.AppendLine("}");
                sb.AppendLine(parent.ID + "PDFCheckPDFSeal=function(pin,opType,parentwindow){");
                // Returns -1 for any input, the same fixed result as PDFHandSignPDFSeal above.
                sb.AppendLine("   return -1;");
                sb.AppendLine("}");
                return sb.ToString();
            }

            public StringBuilder CreateJSObject()
            {
                // Returns a new, empty builder on each call.
                return new StringBuilder();
            }

            #region pdf签章

            /// <summary>
            /// 验证当前文件是否包含海天印章
            /// </summary>
            /// <param name="PDFPath"></param>
            /// <returns></returns>
            public bool HasSeal(string PDFPath)
            {
                // Reads the file as text, line by line, and returns true at the first line that
                // starts with the given marker; a file with no such line gives false.
                bool res = false;
                StreamReader reader = null;
                try
                {

                    // A null or missing path, or any read error, raises an exception that the bare
                    // catch turns into false.
                    reader = new StreamReader(PDFPath);

                    string b = "";

                    while ((b = reader.ReadLine()) != null)
                    {
                        // StartsWith(string) without a comparison type compares using the current
                        // culture.
                        if(b.StartsWith("/E9616F821D9939B8BB8898B5CE47BE5F"))
                        {
                            res = true;
                            break;
                        }
                    }

                    

                    return res;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // The reader is closed after the result has been decided, on both the normal
                    // and the exception path.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    reader = null;
                }
            }
            /// <summary>
            /// 汉王看图
            /// </summary>
            /// <returns></returns>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                AxTZPDFViewerLib.AxTZPDFViewer tanseo = null;
                try
                {
                    // Created inside the try, so a failure to create the ActiveX control returns
                    // an empty string.
                    tanseo = new AxTZPDFViewerLib.AxTZPDFViewer();

                    // BeginInit and EndInit, from the ISupportInitialize interface that AxHost
                    // implements, wrap the parenting so the control finishes initialising only
                    // once it sits in a form.
                    tanseo.BeginInit();

                    System.Windows.Forms.Form tanseoSealInfoForm = new System.Windows.Forms.Form();

                    tanseoSealInfoForm.Controls.Add(tanseo);

                    tanseo.EndInit();

                    // The seal information comes back as a Base64 string. The finally block
                    // disposes the viewer after this value is taken.
                    return tanseo.ReadSealInfoBase64();
                }
                catch (Exception ex)
                {
                    return "";
                }
                finally
                {
                    if (tanseo != null)
                    {
                        tanseo.Dispose();
                    }
                }
            }

            
            /// <summary>
            ///印章数
            /// </summary>
            /// <param name="strLicenseKey"></param>
            /// <returns></returns>
            public int GetImgCnt(string strLicenseKey)
            {

                // Reuses GetImgStr, so any failure there, or an empty result, counts as zero
                // seals.
                string str = GetImgStr(0, strLicenseKey);

                if (string.IsNullOrEmpty(str))
                {
                    return 0;
                }

                // Counts occurrences of the closing marker: splitting yields one more piece than
                // there are markers. For example, two markers give 3 pieces and a count of 2. None
                // of the marker's characters has special meaning in a regex here, so it matches
                // literally.
                return System.Text.RegularExpressions.Regex.Split(str,"</xinxi>]]></root>").Length - 1;
            }

            //SignCheck
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Same off-screen hosting as PDF45.SignCheck, with the window shown before the
                // viewer is added.
                System.Windows.Forms.Form Fm = new System.Windows.Forms.Form();
                Fm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                Fm.AutoSize = true;
                Fm.Location = new System.Drawing.Point(-12000, -12000);
                Fm.Visible = false;
                Fm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                Fm.ShowInTaskbar = false;
                Fm.Visible = true;





                try
                {
                    AxTZPDFViewerLib.AxTZPDFViewer axPDFReader1 = new AxTZPDFViewerLib.AxTZPDFViewer();

                    axPDFReader1.Location = new System.Drawing.Point(0, 0);
                    axPDFReader1.Name = "axWebPDF";

                    Fm.Controls.Add(axPDFReader1);

                    // OpenFile returns a bool and is given an empty password; a false result skips
                    // signing.
                    if (axPDFReader1.OpenFile(pdfPath, ""))
                    {
                        // A false result from AddSignatureFromSearchType with the PIN stops the
                        // method with false before any signatures are counted.
                        if (!axPDFReader1.AddSignatureFromSearchType("", 0, pin))
                            return false;

                        // As in PDF45, success requires at least one signature after signing.
                        if (axPDFReader1.GetCurrentSignatureCount() > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return false;
                }
                catch(Exception ex)
                {
                    // Every exception is turned into false.
                    ex.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    // Disposing the form also disposes the viewer it contains.
                    Fm.Dispose();
                    Fm = null;
                }
            }

            /// <summary>
            /// 获取PDF印章信息
            /// </summary>
            /// <returns></returns>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Returns a new map with the signing user set to an organisation and an empty
                // signing type.
                return new Dictionary<string, string>()
                {
                    {"签章用户", "单位"},
                    {"签章类型", ""},
                };
            }

            /// <summary>
            /// 根据传入的序列号获取有效期结束日期
            /// </summary>
            /// <param name="strLic"></param>
            /// <returns></returns>
            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string for every input.
                return "";
            }
            #endregion
        }

        public partial class PDF48 : AbstractDoc, IPdf
        {
            private string sealCache;
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Produces the same creation call as PDF46 and PDF47, so scripts for this reader
                // also address the object as PDFReader.
                return "CreateReaderObject('" + parent.ObjId +
                "', " + Width + ", " + Height + ", 'PDFReader', '/OEM:4800021005', '" + parent.PDFTip + "')" ;
            }

        }
    }
}
