/*
 * Provides a PDF viewer variant that inherits all of PDF38's behaviour and changes only the
 * generated OpenDoc script and the set of public keys it registers. The constructor registers
 * fourteen keys with SignCtrl on every instantiation, after the base constructor has run. The
 * generated script builds a download address from the file id and name. It renders the viewer
 * through getPDFControlHtml and then wires the plugin's load event to set the signing unit and
 * watermark. It defines a SignNow handler, limits the seal tool by edit mode and finally loads the
 * file.
 */
using Alvorio.ZTB.Entity;
using System.Text;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// 兰台PDF实现类
    /// </summary>
    public partial class EpDocShowCtl
    {
        public class PDF73 : PDF38
        {
            public PDF73()
            {
                #region 注册公钥。否则签章系统不会处理签章。

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_YNBOIPINGLGGZYH);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_DLJGZLPT);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_DLSJDDZZG);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_GZSXXQ);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_GZJTXXQC);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_HAND);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_SHYBXXQ);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_CXYYYYH);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_GZZJZFCGZX);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_WSZSB);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_XJYDZFW);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_ZWFWB);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_KMDL);

                SignCtrl.RegistPublicKey(EncryptHelper.PUBLIC_KEY_JK);
                #endregion
            }

            /// <summary>
            /// The script is assembled line by line and each line carries the parent ID prefix, so
            /// the function name becomes ID + "OpenDoc" and the trailing flag becomes ID +
            /// "Loaded".
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder functionScript = new StringBuilder();
                functionScript.AppendLine(parent.ID + "OpenDoc = function(fileId,fileName,isEdit)");
                functionScript.AppendLine(parent.ID + "  {");
                functionScript.AppendLine(parent.ID + "    var pdfName=fileName;");
                // The address always ends in "&" after every parameter, so further parameters can
                // be appended without checking for a separator.
                functionScript.AppendLine(parent.ID + "    var str_url72=\"/Alvorio/AlvorioScanWebApi/AlvorioScanDownload/GetFile?fileID=\"+fileId+\"&\";");
                // A "pdf:" prefix is stripped and the rest is sent as the file name, so
                // "pdf:a.pdf" gives fileName=a.pdf&. Any other name is sent as "word:" + name +
                // ".pdf", so "contract" gives fileName=word:contract.pdf&, while pdfName stays
                // "contract".
                functionScript.AppendLine(parent.ID + "    if(pdfName.substr(0,4)==\"pdf:\"){");
                functionScript.AppendLine(parent.ID + "        pdfName=pdfName.substr(4);");
                functionScript.AppendLine(parent.ID + "        str_url72+=\"fileName=\"+pdfName+\"&\";");
                functionScript.AppendLine(parent.ID + "    }");
                functionScript.AppendLine(parent.ID + "    else");
                functionScript.AppendLine(parent.ID + "        str_url72+=\"fileName=word:\"+pdfName+\".pdf&\";");
                functionScript.AppendLine(parent.ID + "    var model =  document.getElementById(\"Model\").value;");
                // markEdit is true only when GetIsMarkEdit returns the string "0".
                functionScript.AppendLine(parent.ID + "    var markEdit = parent.BasicUtil.GetIsMarkEdit(\"\") == \"0\";");
                functionScript.AppendLine(parent.ID + "    document.getElementById(\"ebDoc\").style.display = 'block';");
                functionScript.AppendLine(parent.ID + "    document.getElementById(\"ebDoc\").innerHTML = getPDFControlHtml(str_url72,pdfName,\"\",isEdit);");
                // The element is looked up by the id "pdfCrtl" and not by the control's ObjId, so
                // it relies on the markup from getPDFControlHtml using that id.
                functionScript.AppendLine(parent.ID + "    var pdfobject = document.getElementById(\"pdfCrtl\");");
                functionScript.AppendLine(parent.ID + "    pdfobject.MsgEvent = function (strJson) {");
                functionScript.AppendLine(parent.ID + "        var resultData = JSON.parse(strJson);");
                // Only the PDFLOAD event is handled; the unit name from the event, suName, sets
                // both the default signing unit and the watermark, and that watermark is also
                // printed.
                functionScript.AppendLine(parent.ID + "        if (resultData.eventType == \"PDFLOAD\") {");
                functionScript.AppendLine(parent.ID + "            pdfobject.DefaultSignInfo = false;");
                functionScript.AppendLine(parent.ID + "            pdfobject.DefaultSignUnitName = resultData.suName;");
                functionScript.AppendLine(parent.ID + "            pdfobject.DefaultSignType = 2;");
                functionScript.AppendLine(parent.ID + "            pdfobject.WaterMark = resultData.suName;");
                functionScript.AppendLine(parent.ID + "            pdfobject.PrintWaterMark = true;");
                functionScript.AppendLine(parent.ID + "        }");
                functionScript.AppendLine(parent.ID + "    };");
                // SignNow reads the plugin's selection result and shows errmsg in an alert only
                // when errcode is not 0; a success result does nothing further.
                functionScript.AppendLine(parent.ID + "SignNow = function () {");
                functionScript.AppendLine(parent.ID + "        var result = pdfobject.GetSelectRes();");
                functionScript.AppendLine(parent.ID + "        var resultData = JSON.parse(result);");
                functionScript.AppendLine(parent.ID + "        if (resultData.errcode == 0) {");
                functionScript.AppendLine(parent.ID + "        }");
                functionScript.AppendLine(parent.ID + "        else { alert(resultData.errmsg); }");
                functionScript.AppendLine(parent.ID + "    };");
                // Tool 12 is hidden when isEdit equals 0 and also when editing is allowed but
                // markEdit is false, so the tool stays visible only when isEdit is non-zero and
                // markEdit is true.
                functionScript.AppendLine(parent.ID + "    if (isEdit == 0) {");
                functionScript.AppendLine(parent.ID + "        pdfobject.ShowTools(12) = false;");
                functionScript.AppendLine("    } else if (!markEdit) {");
                functionScript.AppendLine(parent.ID + "        pdfobject.ShowTools(12) = false;");
                functionScript.AppendLine(parent.ID + "    }");
                // The handlers and tool settings are applied before PDFLoad, so the PDFLOAD event
                // already finds MsgEvent attached.
                functionScript.AppendLine(parent.ID + "    pdfobject.PDFLoad(str_url72);");
                functionScript.AppendLine(parent.ID + "    return;");
                functionScript.AppendLine(parent.ID + "}");
                functionScript.AppendLine(parent.ID + "Loaded = true;");
                return functionScript.ToString();
            }
        }
    }
}
