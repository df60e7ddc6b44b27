/*
 * Generates the HTML and JavaScript that EpDocShowCtl writes to the page for two browser
 * document-control variants, PDF33 and PDF38, each deriving from AbstractDoc and implementing
 * IPdf. Most methods only build text, and the caller decides where it goes. PDF33 emits a small
 * completion handler plus open and close calls, and checks a file on disk for a seal marker. PDF38
 * builds the OBJECT tag and an init script that may first post to a licence service before writing
 * permission flags into hidden inputs. It also builds handler scripts for sign, stamp and remark
 * results. InitScript stores an app setting that FunctionScript later reads, so InitScript should
 * run first on the same PDF38 instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using Newtonsoft.Json;
using AlvorioServiceSecurity.Auth;
using AlvorioServiceSecurity.Util;
using System.Configuration;
using System.IO;
using NorvoBex.TBFile;
using System.Runtime.CompilerServices;

namespace Alvorio.ZTB.WebControls {
    public partial class EpDocShowCtl : WebControl {
        /// <summary>
        /// 自己包装的文件处理Ocx
        /// </summary>
        public partial class PDF33 : AbstractDoc, IPdf {
            public override string FunctionScript(EpDocShowCtl parent) {
                StringBuilder rtnStr = new StringBuilder();
                #region js
                // The completion handler is attached to the control named by its ID.
                rtnStr.AppendLine(parent.ID + ".onReadyStateChange = ");
                // The JavaScript function declaration below is hoisted, so assigning Complete
                // here, before it is defined, still binds the handler.
                rtnStr.AppendLine("Complete;");
                rtnStr.AppendLine(" function Complete(readyState,objId){");
                rtnStr.AppendLine("    try {");
                rtnStr.AppendLine("        var OCX_CAPicCtlWeb = document.getElementById(objId);");
                // Each call resets the save and download flags to false. Because the readyState
                // test below is commented out inside the emitted script, _isLodeOver is then set
                // to true on every call, whatever state the control reports.
                rtnStr.AppendLine("        _blnSave = false;");
                rtnStr.AppendLine("        _isLodeOver = false;//是否下载完成。");
                rtnStr.AppendLine("        _isSaveOver = false;//是否保存完成。");
                rtnStr.AppendLine("        //if (readyState == 4) { //调试暂时去掉 5是操作成功   4是操作失败");
                rtnStr.AppendLine("            _isLodeOver = true;");
                rtnStr.AppendLine("            //$('#DocLink').show();");
                rtnStr.AppendLine("            //$('#DocOpen').show();");
                rtnStr.AppendLine("        //}");
                rtnStr.AppendLine("        OCX_CAPicCtlWeb.ImgAlign = 2;//盖章位置居中");
                // Any error raised while reaching the control is shown in an alert rather than
                // thrown to the page.
                rtnStr.AppendLine("    } catch (e) {");
                rtnStr.AppendLine("        alert(\"init document error: \" + e.message);");
                rtnStr.AppendLine("    }");
                rtnStr.AppendLine("}");
                #endregion
                return rtnStr.ToString();
            }

            /// <summary>
            /// Calls OpenLocalDoc on whatever the name OCX_CAPicCtlWeb resolves to in page scope
            /// when the script runs; the var of that name inside Complete is local to that
            /// function.
            /// </summary>
            public override string OpenScript() {
                return "OCX_CAPicCtlWeb.OpenLocalDoc();";
            }

            public override string CloseScript() {
                // The call is wrapped in try/catch with an empty handler, so closing when the
                // control is absent or already closed raises no error dialog.
                return @"try {
                        OCX_CAPicCtlWeb.Close();
                      } catch (e) {
                          //alert(e.name+ "": "" +e.message);
                      }";
            }

            public string SignEvent(EpDocShowCtl parent) {
                // Emits two empty script blocks whose event and for attributes bind OnChangeChance
                // and onClickOTF to the element id CnETextWriteEditCtrWeb followed by ObjId; for
                // example, ObjId Doc1 gives for=CnETextWriteEditCtrWebDoc1.
                return "<script event=\"OnChangeChance()\" for=CnETextWriteEditCtrWeb" + parent.ObjId + "></script>" +
                    "<script event=\"onClickOTF(ParamLen)\" for=CnETextWriteEditCtrWeb" + parent.ObjId + "></script>";
            }

            public StringBuilder CreateJSObject() {
                // Returns a new empty builder on each call, so nothing appended to it is shared
                // between callers.
                return new StringBuilder();
            }

            /// <summary>
            /// The file is read as text line by line, and it counts as sealed once any line
            /// contains the marker AlvorioAddNoClickSign. A missing or unreadable file gives false
            /// rather than an exception.
            /// </summary>
            public bool HasSeal(string PDFPath) {
                bool result = false;
                StreamReader reader = null;
                try {
                    reader = new StreamReader(PDFPath);
                    string cur = null;
                    // ReadLine splits the file on carriage return and line feed bytes even when
                    // the file is binary. The loop stops at the first line holding the marker and
                    // otherwise reads to end of file.
                    while ((cur = reader.ReadLine()) != null) {
                        if (cur.Contains("AlvorioAddNoClickSign")) {
                            result = true;
                            break;
                        }
                    }

                    return result;
                } catch {
                    return false;
                } finally {
                    if (reader != null) {
                        reader.Close();
                    }
                    reader = null;
                }
            }

            /// <summary>
            /// Always returns an empty string; neither idx nor the licence key is read.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey) {
                return "";
            }

            public Dictionary<string, string> T_PDFSignInfo() {
                // Builds a new dictionary on each call with a top bar alignment and an empty bar
                // height.
                return new Dictionary<string, string>() { { "barAlign", "top" }, { "barHeight", "" } };
            }

            public string GetQZEndTime(string strLic) {
                // Returns an empty string whatever licence value is passed.
                return "";
            }

            public PDF33() {
                // Starts configuredValue as an empty string for this variant.
                configuredValue = "";
            }
        }

        /// <summary>
        /// 监督
        /// </summary>
        public partial class PDF38 : AbstractDoc, IPdf {
            public bool IsHtml5 = false;

            /// <summary>
            /// Written by InitScript from the IPAddressEv app setting and read back by
            /// FunctionScript. If FunctionScript runs first on this instance, the value is null,
            /// which string concatenation turns into an empty argument, giving IPAddressEv("").
            /// </summary>
            private string appSettingValue;

            public override string CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height) {
                // Width and Height are written through Unit.ToString, so Unit.Pixel(800) becomes
                // 800px in the attribute. parent.ObjId becomes the element id, and parent.PDFTip
                // is placed last inside the OBJECT element, where browsers render it only when the
                // object cannot be created.
                String oCXOBJ = ""
                    + "<OBJECT classid=CLSID:31DE8780-7A7D-427A-B241-C2A0BDEF8B75 id='"
                    + parent.ObjId
                    + "' width='"
                    + Width
                    + "' height='"
                    + Height
                    + "' codeBase=\"BzhDocCtl.CAB#version=15,1,4,4\">"
                    + "<param name=\"Enable\" value=\"false\"><param name=\"ShowRemarkBar\" value='0'><param name=\"NoSCBar\" value=\"0\">"
                    + "<param name=\"DefaultOpenType\" value=\"0\"><param name=\"UserItemHand\" value='30'><param name=\"UseFldInfor\" value='1'>"
                    + "<param name=\"nUseServerType\" value='1'><param name=\"sUserKeyword\" value=\"签章开始1|签章开始2|Stamp1|Stamp2\">"
                    + "<param name=\"ActiveSignPage\" value='0'><param name=\"VmpLicenceCode\" value=\"\"><param name=\"ForbidOperationAlert\" value='0'>"
                    + "<param name=\"PermitSavePDF\" value='0'><param name=\"DisableCopyText\" value='1'><param name=\"BtnColor\" value=\"#FA8213|#000000\">"
                    + "<param name=\"BtnForeColor\" value=\"#FFFFFF|#000000\"><param name=\"caption\" value=\"#000000\">"
                    + "<param name=\"captionFont\" value=\"宋体,新宋体\"><param name=\"textAlign\" value=\"1\"><param name=\"Title1\" value='1'>"
                    + "<param name=\"Title2\" value='1'><param name=\"Title3\" value='1'><param name=\"NoSCServer\" value=\"\">"
                    + "<param name=\"InnerVerify\" value='0'>"
                    + parent.PDFTip
                    + "</OBJECT>";
                return oCXOBJ;
            }

            public override string InitScript(EpDocShowCtl parent) {
                StringBuilder strResult = new StringBuilder();
                // With no BZTCodeParam, the script only declares bzt_params and the client time
                // string and sets the register key as access token; the licence service is not
                // called.
                if (string.IsNullOrEmpty(parent.BZTCodeParam)) {
                    strResult.Append("var myDate = new Date();var bzt_params={};");
                    strResult.Append("var timeStr = myDate.getFullYear()+\"\"+ myDate.getMonth()+\"\"+ myDate.getDate()+\"\"+myDate.getHours()+\"\"+myDate.getMinutes();");
                    strResult.Append("bzt_params.access_token=\"" + parent.RegisterKey + "\";");
                }
                else {
                    // BZTCodeParam must be a flat JSON object of string values. licenseKey,
                    // access_token_fieldVal, sessionCode and BZTDownURL are read with the indexer,
                    // which throws KeyNotFoundException when one is missing, while access_token is
                    // optional and defaults to empty.
                    Dictionary<string, string> params1 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    string LicenseKey = params1["licenseKey"];
                    string access_token_fieldVal = params1["access_token_fieldVal"];
                    string sessionCode = params1["sessionCode"];
                    string DocCTLJSONStr = params1["BZTDownURL"];

                    string true_token = "";
                    if (params1.ContainsKey("access_token")) {
                        true_token = params1["access_token"];
                    }

                    var timestampStr = NorvoBex.ComFunction.GetUTCTime();//获取时间戳
                    // A token is created from a Mac built with the licence key and the UTF-8 bytes
                    // of access_token_fieldVal. It is sent alongside sessionCode as app_code, the
                    // server timestamp, and the caller's access_token as true_token.
                    string access_token = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(new Mac(LicenseKey, Encoding.UTF8.GetBytes(access_token_fieldVal)), 2 * 60);
                    // Doubled braces are literal braces in string.Format, so the body is a JSON
                    // object with the four fields app_code, timestamp, access_token and
                    // true_token.
                    string pBodyStr = string.Format(@"{{""app_code"":""{0}"",""timestamp"":""{1}"",""access_token"":""{2}"",""true_token"":""{3}""}}",
                        sessionCode, timestampStr, access_token, true_token);
                    // The UTF-8 body is posted to the BZTDownURL address, and the response text is
                    // taken from RtnContent.
                    var aResult = NorvoBex.ComFunction.PostMsg(DocCTLJSONStr, Encoding.UTF8.GetBytes(pBodyStr)).RtnContent;
                    string licenseCode = "";
                    // An empty response leaves the licence code empty; otherwise the response must
                    // parse as TBFileCAQRResponse and the code is taken from custom.activecode.
                    if (aResult != "") {
                        licenseCode = Newtonsoft.Json.JsonConvert.DeserializeObject<NorvoBex.TBFile.TBFileCAQRResponse>(aResult).custom.activecode;
                    }

                    // Batch signing selects the PIC_PDF business type, and single signing selects
                    // PIC.
                    if (parent.isBZTBatchSign) {
                        strResult.Append("bzt_params.biz_type=\"" + BIZ_TYPE.PIC_PDF + "\";");
                    }
                    else {
                        strResult.Append("bzt_params.biz_type=\"" + BIZ_TYPE.PIC + "\";");
                    }
                    // In the emitted JavaScript the date parts are concatenated without padding
                    // and getMonth counts from zero, so the time string varies in length.
                    strResult.Append("var timeStr = myDate.getFullYear()+\"\"+ myDate.getMonth()+\"\"+ myDate.getDate()+\"\"+myDate.getHours()+\"\"+myDate.getMinutes();");
                    // The URL is lower-cased before the test, so FormatType=2 and formattype=2
                    // both mark the document as protected.
                    if (DocCTLJSONStr.ToLower().Contains("formattype=2")) {
                        strResult.Append("bzt_params.is_protect=1;");
                    }
                    strResult.Append("bzt_params.timestamp=timeStr;");
                    strResult.Append("bzt_params.access_token=\"" + parent.RegisterKey + "\";");
                    // The licence code from the service response goes to the client, and the
                    // optional access_token value is sent as operatorName.
                    strResult.Append("bzt_params.license=\"" + licenseCode + "\";");
                    strResult.Append("bzt_params.operatorName=\"" + true_token + "\";");
                }
                // Kept in the field so that FunctionScript can emit the same IPAddressEv call
                // later.
                appSettingValue = ConfigurationManager.AppSettings["IPAddressEv"];

                if (!string.IsNullOrEmpty(appSettingValue)) {
                    strResult.Append("IPAddressEv(\"" + appSettingValue + "\");");
                }
                // Each permission becomes a true or false literal in hidden inputs whose names
                // join a prefix and a suffix; for example, CanOpenCloseFile true sets both
                // canOpenCloseFile_ and canOpenCloseFile__Value to true.
                strResult.Append("$(\"input[name='" + "canOpenCloseFile_" + "']\").val(" + (parent.CanOpenCloseFile ? "true" : "false") + ");");
                strResult.Append("$(\"input[name='" + "canOpenCloseFile_" + "_Value']\").val(" + (parent.CanOpenCloseFile ? "true" : "false") + ");");

                // The PDF button bar is shown, while the generic open and close buttons are
                // hidden.
                strResult.Append("$('#pdfDocBtns').show();" + "$('#" + "DocOpen').hide(); $('#" + "DocClose').hide();\r\n ");

                strResult.Append("$(\"input[name='" + "canPrintFile_" + "']\").val(" + (parent.CanPrintFile ? "true" : "false") + ");");

                strResult.Append("$(\"input[name='" + "canSignFile_" + "']\").val(" + (parent.CanSignFile ? "true" : "false") + ");");
                strResult.Append("$(\"input[name='" + "canSignFile_" + "_Value']\").val(" + (parent.CanSignFile ? "true" : "false") + ");");
                strResult.Append("$(\"input[name='" + "canSignFile_" + "_Authority']\").val(" + (parent.CanSignFile ? "true" : "false") + ");");

                strResult.Append("$(\"input[name='" + "canHandSignFile_" + "']\").val(" + (parent.CanHandSignFile ? "true" : "false") + ");");
                // The hand-sign authority input is set to 1 whatever CanHandSignFile holds; only
                // the first hand-sign input follows that flag.
                strResult.Append("$(\"input[name='" + "canHandSignFile_" + "_Authority']\").val(1);");

                strResult.Append("$(\"input[name='" + "canFullScreen_" + "']\").val(" + (parent.CanFullScreen ? "true" : "false") + ");");

                // CanRemarkFile drives five inputs: the base name, and that name followed by
                // _Value, _Authority, _Hand and _Sign.
                strResult.Append("$(\"input[name='" + "canRemarkFile_" + "']\").val(" + (parent.CanRemarkFile ? "true" : "false") + ");");
                strResult.Append("$(\"input[name='" + "canRemarkFile_" + "_Value']\").val(" + (parent.CanRemarkFile ? "true" : "false") + ");");
                strResult.Append("$(\"input[name='" + "canRemarkFile_" + "_Authority']\").val(" + (parent.CanRemarkFile ? "true" : "false") + ");");
                strResult.Append("$(\"input[name='" + "canRemarkFile_" + "_Hand']\").val(" + (parent.CanRemarkFile ? "true" : "false") + ");");
                strResult.Append("$(\"input[name='" + "canRemarkFile_" + "_Sign']\").val(" + (parent.CanRemarkFile ? "true" : "false") + ");");

                // The remarks element is always removed; the verify button below is removed only
                // when signature checking is not allowed.
                strResult.Append(@"$('#" + "DocRemarks').remove();\r\n ");

                if (!parent.CanVerifySign) {
                    strResult.Append(@"$('#" + "DocCheck').remove();\r\n ");
                }

                // The final replacements add a line break after each closing table tag and split
                // }else{ across two lines in the returned text.
                return strResult.ToString().Replace("</table>", "</table>\r\n").Replace("}else{", "}\r\nelse{");
            }

            public override string OpenScript() {
                // Open and close target the element whose id is held by the page's _epDocCtl
                // object rather than by ObjId.
                return "document.getElementById(_epDocCtl.attr('id')).BzhOpen();";
            }

            public override string CloseScript() {
                return "document.getElementById(_epDocCtl.attr('id')).BzhClose();";
            }

            public string SignEvent(EpDocShowCtl parent) {
                return "<script event=\"OnChangeChance()\" for=CnETextWriteEditCtrWeb" + parent.ObjId + "></script>" +
                "<script event=\"onClickOTF(ParamLen)\" for=CnETextWriteEditCtrWeb" + parent.ObjId + "></script>";
            }

            public override string FunctionScript(EpDocShowCtl parent) {
                StringBuilder strJs = new StringBuilder();
                strJs.AppendLine(parent.ID + "document.getElementById(\"" + "\").onReadyStateChange = " + "Complete;");
                strJs.AppendLine(parent.ID + "function " + "Complete{");
                // Complete copies the hand, sign and remark field values from the control's inner
                // elements into page inputs, then calls checkIsLoadOver with 500.
                strJs.AppendLine(parent.ID + " $('#" + "_Hand').val(document.getElementById('" + "').getElementById('FiledHandText').value);\r\n");
                strJs.AppendLine(parent.ID + " $('#" + "_Hand_Info').val(document.getElementById('" + "').getElementById('FiledHandText_Info').value);\r\n");
                strJs.AppendLine(parent.ID + " $('#" + "_Sign').val(document.getElementById('" + "').getElementById('SignText').value);\r\n");
                strJs.AppendLine(parent.ID + " $('#" + "_Sign_Info').val(document.getElementById('" + "').getElementById('SignText_Info').value);\r\n");
                strJs.AppendLine(parent.ID + " $('#" + "_Remarks').val(document.getElementById('" + "').getElementById('RemarksText').value);\r\n");
                strJs.AppendLine(parent.ID + "checkIsLoadOver(500);\r\n");
                strJs.AppendLine(parent.ID + "}");
                strJs.AppendLine(parent.ID + "document.getElementById('" + "').Form1_BZTDownCheck = _zbg_sign_ver;");
                // OnReceiveClientSignInfo routes by bztClientSignType: a mark stamp fills the
                // _Hand pair, a sign stamp the _Sign pair and a remark stamp the _Remarks pair.
                // Each branch stores downurl as the value and the whole paramMap as JSON in the
                // matching _Info input.
                strJs.AppendLine(parent.ID + ".OnReceiveClientSignInfo = function(resp){");
                strJs.AppendLine(parent.ID + "    if(resp.bztClientSignType == _CLIENT_SIGN.MARK_STAMP){//盖章");
                strJs.AppendLine(parent.ID + "        $('#" + "_Hand').val(resp.paramMap.downurl);");
                strJs.AppendLine(parent.ID + "        $('#" + "_Hand_Info').val(JSON.stringify(resp.paramMap));");
                strJs.AppendLine(parent.ID + "    }");
                strJs.AppendLine(parent.ID + "    else if(resp.bztClientSignType == _CLIENT_SIGN.SIGN_STAMP){//签章 ");
                strJs.AppendLine(parent.ID + "        $('#" + "_Sign').val(resp.paramMap.downurl); ");
                strJs.AppendLine(parent.ID + "        $('#" + "_Sign_Info').val(JSON.stringify(resp.paramMap));");
                strJs.AppendLine(parent.ID + "    }");
                strJs.AppendLine(parent.ID + "    else if(resp.bztClientSignType == _CLIENT_SIGN.REMARKS_STAMP){//批注");
                strJs.AppendLine(parent.ID + "        $('#" + "_Remarks').val(resp.paramMap.downurl);");
                strJs.AppendLine(parent.ID + "        $('#" + "_Remarks_Info').val(JSON.stringify(resp.paramMap));");
                strJs.AppendLine(parent.ID + "    }");
                // This reads appSettingValue, so it carries whatever InitScript last stored on
                // this instance.
                strJs.AppendLine(parent.ID + "IPAddressEv(\"" + appSettingValue + "\");");
                strJs.AppendLine(parent.ID + "}");
                // OnStatusChange parses the status text with eval. Any nSignType other than 3
                // clears all six hand, sign and remark inputs and shows the button bar, while 3
                // clears only the remark inputs and hides the bar.
                strJs.AppendLine(parent.ID + "document.getElementById('" + "').OnStatusChange = function(strStatusInfo){");
                strJs.AppendLine(parent.ID + "    try{");
                strJs.AppendLine(parent.ID + "        var objData = eval(\"(\" + strStatusInfo + \")\");");
                strJs.AppendLine(parent.ID + "        if(objData.nSignType != 3){");
                strJs.AppendLine(parent.ID + "            $('#" + "_Hand').val('');");
                strJs.AppendLine(parent.ID + "            $('#" + "_Hand_Info').val('');");
                strJs.AppendLine(parent.ID + "            $('#" + "_Sign').val('');");
                strJs.AppendLine(parent.ID + "            $('#" + "_Sign_Info').val('');");
                strJs.AppendLine(parent.ID + "            $('#" + "_Remarks').val('');");
                strJs.AppendLine(parent.ID + "            $('#" + "_Remarks_Info').val('');");
                strJs.AppendLine(parent.ID + "            $('#pdfDocBtns').show();");
                strJs.AppendLine(parent.ID + "        }else{");
                strJs.AppendLine(parent.ID + "            $('#" + "_Remarks').val('');");
                strJs.AppendLine("            $('#pdfDocBtns').hide();");
                strJs.AppendLine(parent.ID + "            $('#" + "_Remarks_Info').val('');");
                strJs.AppendLine(parent.ID + "            $('#" + "_Remarks').val('');");
                strJs.AppendLine(parent.ID + "        }");
                strJs.AppendLine(parent.ID + "    }");
                strJs.AppendLine(parent.ID + "    catch(e) { alert('OnStatusChange error: ' + e.description);");
                strJs.AppendLine(parent.ID + "    }");
                strJs.AppendLine(parent.ID + "}");
                // Each action hook marks the document as not loaded and pending save before
                // calling its control method, and swallows any error; the hand-sign hook passes
                // HandSign2 to BzhCommonMarkFile.
                strJs.AppendLine(parent.ID + "document.getElementById(\"" + "\").Form1_AddHandSignJS = function () { try { _isLodeOver = false; _blnSave = true; document.getElementById('" + "').BzhCommonMarkFile('HandSign2');"
                    + "} catch (e) {}};");
                strJs.AppendLine(parent.ID + "document.getElementById(\"" + "\").Form1_AddSignJS = function(){"
                                   + "try {"
                                   + "_isLodeOver = false; _blnSave = true; document.getElementById('" + "').BzhCommonSign(); "
                                   + "} catch (e) {}};");
                // The remark hook passes the comma-separated names z_Hand,z_Sign to BzhRemarkFile.
                strJs.AppendLine(parent.ID + "document.getElementById(\"" + "\").Form1_AddRemarksJS = function(){"
                                   + "try {"
                                   + "_isLodeOver = false; _blnSave = true; document.getElementById('" + "').BzhRemarkFile(\"z" + "_Hand,z" + "_Sign\");"
                                   + "} catch (e) {}};");
                return strJs.ToString();
            }

            /// <summary>
            /// NoInlining keeps the JIT from inlining this method, whose body returns a new empty
            /// builder.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject() {
                return new StringBuilder();
            }
        }
    }
}
