/*
 * Verifies and applies digital signatures on PDF files, mostly by calling external signing
 * assemblies through reflection, plus a remote signing service and an in-process seal inspection.
 * CheckPdfIntegrity joins the seal descriptors and checks the file against them. When the
 * checkTamper setting is "true", it then hands the file to VerifySealTampering, which inspects a
 * renamed copy. Each signing method parses its own delimited info strings and produces output in
 * one of three ways: a temporary file that replaces the source only after success, bytes returned
 * by a remote service, or a file written by an external class. Most failures are logged through
 * RaiseLog and returned as false, while InitializeAndAddFiles rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Collections;
using RemoteSign;
using com.kinggrid.pdf;
using com.kinggrid.pdf.executes;
using Newtonsoft.Json.Linq;
namespace NorvoBex.WebControls
{
   public partial class PDFSignCombiner
    {

       /// <summary>
       /// 检查电子签章数据是否被篡改
       /// </summary>
       /// <param name="sourceFilePath">被检查文件的路径</param>
       /// <param name="certinfos">电子印章列表</param>
       /// <returns>true：未被篡改 false：被篡改</returns>
       [MethodImpl(MethodImplOptions.NoInlining)]
       private bool CheckPdfIntegrity(string sourceFilePath, List<string> certinfos)
       {
           // Declared before the try so the finally block can dispose whatever the external loader
           // returned; it stays null when loading never ran or threw.
           object iSignPDF = null;
           try
           {
               // The root is the web application folder inside an HTTP request, otherwise the
               // desktop startup folder with a separator appended, so it can be joined straight to
               // the DLL name below.
               string path = "";
               if (HttpContext.Current != null)
               {

                   path = HttpContext.Current.Server.MapPath("~/");

               }
               else
               {
                   path = Application.StartupPath + Path.DirectorySeparatorChar;
               }

               // The presence of this file gates the whole check; without it the method logs and
               // returns false. The assembly actually loaded next is "EpSignature", found by
               // assembly name rather than by this path.
               if (File.Exists(path + "Alvorio_AX.dll"))
               {

                   // Calls the one-string overload of the static loader on the external type; the
                   // object it returns is the target of every verify call below, and each member
                   // is found by name, so a missing member surfaces as an exception caught at the
                   // end.
                   iSignPDF = Assembly.Load("EpSignature").GetType("AlvorioCommonLib.PDFSignCombiner").GetMethod("loadlisenseandlogincheckvalid", new Type[] { typeof(string) }).Invoke(null, new object[] { sourceFilePath });
                   RaiseLog(LogLevel.Info, "class AlvorioCommonLib.PDFSignCombiner.loadlisenseandlogincheckvalid.sourceFilePath:" + sourceFilePath);

                   if (File.Exists(sourceFilePath))
                   {
                       // Each descriptor is appended with a trailing ';', so ["a","b"] becomes
                       // "a;b;" and an empty list gives "".
                       string certinfosvalue = "";
                       foreach (string certinfo in certinfos)
                       {
                           RaiseLog(LogLevel.Debug, "SignPDMethod.VerifyPdfByPOI.certinfo:" + certinfo);
                           certinfosvalue = certinfosvalue + certinfo + ";";
                       }
                       bool VerifyPdfByPOI;
                       // A '▼' anywhere selects the POI branch, which splits the joined string on
                       // '%' and needs at least three parts, or the index throws and the method
                       // returns false. For example "S%T%J;" yields seal "S", type "T" and json
                       // "J;", with the join's ';' kept on the last part.
                       if (certinfosvalue.Contains("▼"))
                       {
                           string sealsvalue = certinfosvalue.Split('%')[0].ToString();
                           string type = certinfosvalue.Split('%')[1].ToString();
                           string json = certinfosvalue.Split('%')[2].ToString();
                           if (sealsvalue.Contains("keystoreType:"))
                           {
                               // Drops the "keystoreType:" prefix, then leading whitespace, CRLF
                               // pairs and '▲' markers from the seal part.
                               sealsvalue = sealsvalue.Replace("keystoreType:", "").TrimStart().Replace("\r\n", "").Replace("▲", "");
                           }
                           // The three calls run in this order. The branch's outcome is true
                           // whenever all of them return without throwing, and their return values
                           // are not read.
                           iSignPDF.GetType().GetMethod("VerifyPdfByPOI").Invoke(iSignPDF, new object[] { type });
                           iSignPDF.GetType().GetMethod("PreVerifyForPOI").Invoke(iSignPDF, null);
                           iSignPDF.GetType().GetMethod("VerifyVedioForPOI").Invoke(iSignPDF, new object[] { sealsvalue, json });
                           VerifyPdfByPOI = true;
                       }
                       else
                       {
                           // The whole joined string goes to VerifyPdfByPOI and its bool is the
                           // result. Only when that is true and checkTamper equals exactly "true"
                           // does the tamper inspection run and replace the result.
                           VerifyPdfByPOI = (bool)iSignPDF.GetType().GetMethod("VerifyPdfByPOI").Invoke(iSignPDF, new object[] { certinfosvalue });
                           if ((ConfigurationManager.AppSettings["checkTamper"] == "true") && VerifyPdfByPOI)
                           {
                               VerifyPdfByPOI = VerifySealTampering(sourceFilePath);
                               RaiseLog(LogLevel.Info, "txt.Tamper");
                           }
                       }
                       RaiseLog(LogLevel.Debug, "SignPDMethod.VerifyPdfByPOI:" + VerifyPdfByPOI.ToString());
                       return VerifyPdfByPOI;
                   }
                   else
                   {
                       // A missing source file yields false; the finally block still disposes the
                       // loader object.
                       RaiseLog(LogLevel.Error, "class AlvorioCommonLib.PDFSignCombiner.loadlisenseandlogincheckvalid exception msg:new Exception(sourceFilePath is not Error");
                       return false;
                   }
               }
               else
               {
                   RaiseLog(LogLevel.Error, "AlvorioCommonLib.PDFSignCombiner.loadlisenseandlogincheckvalid exception msg:new Exception(lib is not found");
                   return false;
               }

           }
           catch (Exception ex)
           {
               // Any exception, including failed lookups or an invalid cast of the return value,
               // becomes false.
               RaiseLog(LogLevel.Error, "AlvorioCommonLib.PDFSignCombiner.loadlisenseandlogincheckvalid exception msg:new Exception(" + ex.ToString());
               return false;
           }
           finally
           {
               // Runs on every exit path, including the early returns above, but only when the
               // loader produced an object.
               if (iSignPDF != null)
               {
                   iSignPDF.GetType().GetMethod("dispose").Invoke(iSignPDF, null);
               }
               RaiseLog(LogLevel.Debug, "dispose AlvorioCommonLib.PDFSignCombiner.loadlisenseandlogincheckvalid middle res string null ");
           }

       }
       /// <summary>
       /// Copies the file to a sibling "&lt;name&gt;.okxzwzqd.pdf" and opens that copy with
       /// KGPdfHummer. It registers a seal-details execute, runs it and returns false at the first
       /// seal whose Tamper is true. It returns true when no seal is flagged or the list is empty,
       /// and false on any exception.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
       private bool VerifySealTampering(string filePath)
       {
           KGPdfHummer _pdfHummer = null;
           bool ret = true;
           try
           {
               string fileName = Path.GetFileNameWithoutExtension(filePath);
               string folder = Path.GetDirectoryName(filePath);
               // For "C:\docs\a.pdf" this gives "C:\docs\a.okxzwzqd.pdf"; the backslash is written
               // literally into the format.
               string outFileName = "{0}\\{1}.okxzwzqd.pdf";
               outFileName = string.Format(outFileName, folder, fileName);

               // When the source is missing the copy is skipped and CreateInstance opens
               // outFileName as it stands; a failure there is caught and gives false.
               if (File.Exists(filePath))
               {//如果文件找到，进行复制
                   File.Copy(filePath, outFileName, true);
               }
               _pdfHummer = KGPdfHummer.CreateInstance(outFileName, null, true);
               PdfElectronicSealDetails _pdf = new PdfElectronicSealDetails();
               // The execute must be added before DoExecute, and GetSeals is read only after
               // DoExecute has run it.
               _pdfHummer.AddExecute(_pdf);
               _pdfHummer.DoExecute();
               IList<PdfElectronicSealDetails.Signinfo> _psList = _pdf.GetSeals();
               foreach (PdfElectronicSealDetails.Signinfo p in _psList)
               {
                   if (p.Tamper == true)
                   {
                       ret = false;
                       break;
                   }
               }
               return ret;
           }
           catch
           {
               return false;
           }
           finally
           {
               // Closing happens on every path, whether the loop returned or an exception was
               // swallowed.
               if (_pdfHummer != null)
               {
                   _pdfHummer.Close();
               }
           }
       }

       /// <summary>
       /// 离线时进行验签
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
       private bool InitializeAndAddFiles(string sourceFilePath, List<string> certinfos)
       {
           object iSignPDF = null;
           try
           {
               string path = "";
               if (HttpContext.Current != null)
               {

                   path = HttpContext.Current.Server.MapPath("~/");

               }
               else
               {
                   path = Application.StartupPath;
               }
               // Looks up the five-parameter overload of the loader, the same one the signing
               // methods use.
               iSignPDF = Assembly.Load("EpSignature").GetType("AlvorioCommonLib.PDFSignCombiner").GetMethod("loadlisenseandlogincheckvalid", new Type[] { typeof(string), typeof(byte[]), typeof(bool), typeof(Stream), typeof(bool) }).Invoke(null, new object[] { sourceFilePath });

               // Each descriptor is passed to addVerifyInfoNew. The method returns true once the
               // loop ends, and any exception reaches the caller unchanged because the catch
               // rethrows.
               foreach (string certinfo in certinfos)
               {
                   iSignPDF.GetType().GetMethod("addVerifyInfoNew").Invoke(iSignPDF, new object[] { certinfo });
                   iSignPDF.GetType().GetMethod("addVerifyInfoNew").Invoke(iSignPDF, new object[] { certinfo });
               }
               return true;
           }
           catch (Exception)
           {
               throw;
           }
           finally
           {
               // Disposal runs whether or not the calls above succeeded.
               iSignPDF.GetType().GetMethod("dispose").Invoke(iSignPDF, null);
           }

       }

       /// <summary>
       /// Seal_保存信息
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
       private bool SignPdfWithSeals(string VersionNumber, List<string> certinfos)
       {
           // The temporary file sits beside the target under a new GUID name, so "D:\out\doc.pdf"
           // is paired with "D:\out\<guid>.pdf".
           string temptempPath = Guid.NewGuid().ToString();
           string temptempStorFilePath = Path.GetDirectoryName(VersionNumber) + "\\" + temptempPath + ".pdf";
           FileStream writer = null;
           // The temporary file is created before the try block, so a failure here is thrown to
           // the caller. From the try block onward, the finally runs the copy back on success.
           writer = new FileStream(temptempStorFilePath, FileMode.Create, FileAccess.ReadWrite);
           // The finally block reads this flag to decide between copying the temporary file back
           // or only deleting it.
           bool signSucceeded = false;
           string Seal_Code = "";
           string Seal_StorFilePath = "";
           string Save_IsDrawSeal = "";
           string Seal_Values_sort = "";
           string Seal_Page = "";
           string Seal_Dis = "";
           string PictrueName = "";
           string Seal_DrawName = "";
           string Seal_DrawInfo = "";
           object oXSignServerSdk = null;
           object oXSignServer = null;
           object oXSignVerify = null;
           // Trims the assembly location at its last backslash to get its folder, so
           // "C:\app\bin\X.dll" becomes "C:\app\bin". A path without a backslash makes Substring
           // throw here, before the try.
           string pdfFilePath = this.GetType().Assembly.Location;
           pdfFilePath = pdfFilePath.Substring(0, pdfFilePath.LastIndexOf("\\"));
           try
           {
               if (File.Exists(pdfFilePath + "\\Alvorio_AX.dll"))
               {

                   Assembly assembly = Assembly.Load("EpSignature");
                   Type signCombinerType = assembly.GetType("AlvorioCommonLib.PDFSignCombiner");
                   Stream sealFIleStream;

                   // Each descriptor is split on '★' and needs at least seven fields, or nine when
                   // field 6 is true. Values are overwritten on every pass, so only the last
                   // descriptor is used. An empty list leaves Save_IsDrawSeal as "", which
                   // Convert.ToBoolean rejects with a FormatException, so the method returns
                   // false.
                   foreach (string certinfo in certinfos)
                   {
                       string[] certstr = certinfo.Split('★');
                       Seal_Code = certstr[0].ToString();
                       Seal_Dis = certstr[1].ToString();
                       Seal_Values_sort = certstr[2].ToString();
                       Seal_Page = certstr[3].ToString();
                       Seal_StorFilePath = certstr[4].ToString();
                       PictrueName = certstr[5].ToString();
                       Save_IsDrawSeal = certstr[6].ToString();
                       // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
                       // on any other text.
                       if (Convert.ToBoolean(Save_IsDrawSeal))
                       {
                           Seal_DrawName = certstr[7].ToString();
                           Seal_DrawInfo = certstr[8].ToString();
                       }
                   }

                   // The loader receives the source path, a null byte array, true, the temporary
                   // file stream and true, so the stream must already be open here.
                   oXSignServerSdk = signCombinerType.GetMethod("loadlisenseandlogincheckvalid", new Type[] { typeof(string), typeof(byte[]), typeof(bool), typeof(Stream), typeof(bool) }).Invoke(null, new object[] { VersionNumber, null, true, writer, true });

                   // A drawn seal builds the signer from a configuration value, 0, the draw name,
                   // the description and the draw info. Otherwise it uses only the seal code, 0
                   // and the description.
                   if (Convert.ToBoolean(Save_IsDrawSeal))
                   {
                       string XSignVerifyServer = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1583756)];
                       oXSignServer = assembly.CreateInstance("AlvorioCommonLib.ClsSignatureOfflineForPDF", true, System.Reflection.BindingFlags.InvokeMethod, null, new object[] { XSignVerifyServer, 0, Seal_DrawName, Seal_Dis, Seal_DrawInfo }, null, null);
                   }
                   else
                   {
                       oXSignServer = assembly.CreateInstance("AlvorioCommonLib.ClsSignatureOfflineForPDF", true, System.Reflection.BindingFlags.InvokeMethod, null, new object[] { Seal_Code, 0, Seal_Dis }, null, null);
                   }
                   oXSignVerify = assembly.CreateInstance("XSSignatureframework.XSignFunction");
                   // The seal image file is opened read-only and registered with PictrueName on
                   // the XSignFunction instance.
                   sealFIleStream = new FileStream(Seal_StorFilePath, FileMode.Open, System.IO.FileAccess.Read);
                   oXSignVerify.GetType().InvokeMember("addPdfReader", System.Reflection.BindingFlags.InvokeMethod, null, oXSignVerify, new object[] { sealFIleStream, PictrueName });
                   // The sort value and the page must parse as Int32; otherwise the
                   // FormatException is caught and the method returns false.
                   oXSignServer.GetType().InvokeMember("addSeal", System.Reflection.BindingFlags.InvokeMethod, null, oXSignServer, new object[] { Convert.ToInt32(Seal_Values_sort), Convert.ToInt32(Seal_Page) });
                   oXSignServerSdk.GetType().InvokeMember("addVerifyInfoOfflineEx", System.Reflection.BindingFlags.InvokeMethod, null, oXSignServerSdk, new object[] { oXSignServer });
                   oXSignServerSdk.GetType().InvokeMember("dispose", System.Reflection.BindingFlags.InvokeMethod, null, oXSignServerSdk, null);
                   // The flag is set only after every call above returned, so any throw leaves it
                   // false and the temporary file is discarded.
                   signSucceeded = true;
                   return true;
               }
               else
               {
                   RaiseLog(LogLevel.Error, "AlvorioCommonLib.PDFSignCombiner.loadlisenseandlogincheckvalid exception msg:new Exception(Alvorio_AX is not found");
                   return false;
               }


           }
           catch (Exception ex)
           {
               RaiseLog(LogLevel.Error, "AlvorioCommonLib.PDFSignCombiner.loadlisenseandlogincheckvalid exception msg:new Exception(" + ex.ToString() + ")" + ex.StackTrace);
               return false;
           }
           finally
           {
               // Errors while closing are swallowed so the rest of the cleanup still runs.
               if (writer != null)
               {
                   try
                   {
                       writer.Close();
                   }
                   catch
                   {

                   }
               }
               if (oXSignServerSdk != null)
               {
                   oXSignServerSdk.GetType().InvokeMember("dispose", System.Reflection.BindingFlags.InvokeMethod, null, oXSignServerSdk, null);
               }
               // The finally block copies the temporary file over the source path only when
               // signing succeeded. The writer has to be closed first so that
               // the temporary file is complete and not locked when it is copied.
               if (signSucceeded)
               {
                   File.Copy(temptempStorFilePath, VersionNumber, true);
               }
               // Deletion runs on success and failure alike, so no GUID file is left beside the
               // target once the finally block completes.
               File.Delete(temptempStorFilePath);
           }
       }

       [MethodImpl(MethodImplOptions.NoInlining)]
       private bool SignPdfOnServer(string VersionNumber, List<string> signinfos)
       {
           try
           {
               RemoteSign.IRemoteSign runpath2 = null;

               // The signer comes from the factory; the account name is read from the GzcaUserName
               // setting.
               runpath2 = RemoteSign.RemoteSignFactory.CreateInstance();
               string singncertinfo = "";
               string signpersoninfo = "";
               byte[] filebyte = null;
               string username = ConfigurationManager.AppSettings["GzcaUserName"];
               // The list must hold at least eight entries in this fixed order; fewer throws
               // ArgumentOutOfRangeException, which is caught and yields false.
               string signValue = signinfos[0];
               string signName = signinfos[1];
               string singnsealnumber = signinfos[2];
               string singnwritesameentity = signinfos[3];
               // Every "zg" becomes "+", so "12zg08" turns into "12+08".
               string singntimevalues = signinfos[4].Replace("zg", "+");
               string sigature = signinfos[5];
               string signinfo = signinfos[6];
               string sealimg = signinfos[7];

               string filename = Path.GetFileName(VersionNumber);
               string filenamenoex = Path.GetFileNameWithoutExtension(VersionNumber);
               string pdffolder = Path.GetDirectoryName(VersionNumber);
               singncertinfo = sigature + "+" + signinfo;

               // The whole source is read into filebyte. FileMode.Open throws when the file is
               // missing, and the catch turns that into false.
               FileStream filestream = new FileStream(VersionNumber, FileMode.Open);
               filebyte = new byte[filestream.Length];
               filestream.Read(filebyte, 0, filebyte.Length);
               filestream.Close();
               // Only the exact text "true" selects the key:value form with an empty sealimg; any
               // other value wraps sealimg between two table strings instead.
               if (singnwritesameentity == "true")
               {
                   signpersoninfo = "certinfo:" + signValue + "&itemValue:" + signName + "&stampAuthor:" + singnsealnumber + "&isSealWriteToCert:" + singnwritesameentity + "&timemarkResult:" + singntimevalues + "&" + singncertinfo + "&sealimg=";

               }
               else
               {
                   signpersoninfo = "certinfo:" + signValue + "&itemValue:" + signName + "&stampAuthor:" + singnsealnumber + StringTable.StringTable.GetString2(1584830) + sealimg + StringTable.StringTable.GetString2(1584978);

               }

               byte[] temp = runpath2.TextSignAndSealOnServer(username, filename, filebyte, signpersoninfo);

               // The returned bytes go to the folder plus the base name with ".pdf", so for a .pdf
               // input the source itself is overwritten; "D:\x\a.tmp" would write "D:\x\a.pdf".
               File.WriteAllBytes(pdffolder + "\\" + filenamenoex + ".pdf", temp);
               return true;
           }
           catch (Exception ex)
           {
               RaiseLog(LogLevel.Error, "GZCAMethod signServiceForServer exception msg:new Exception(" + ex.ToString());
               return false;
           }
       }

       [MethodImpl(MethodImplOptions.NoInlining)]
       private bool SignPdfWithJsonResult(String VersionNumber, List<string> signinfos)
       {
           string pdffolder = Path.GetDirectoryName(VersionNumber);
           string filenamenoex = Path.GetFileNameWithoutExtension(VersionNumber);
           // For a .pdf input this cache path equals VersionNumber, so the copy below is
           // skipped in that case.
           string pdffoldercache = pdffolder + "\\" + filenamenoex + ".pdf";

           byte[] temp = null;
           string centerurl = ConfigurationManager.AppSettings["CenterUrl"];
           // A missing or empty CenterUrl setting falls back to a fixed default.
           if (string.IsNullOrEmpty(centerurl))
           {
               centerurl = "http://203.0.113.10:8069/pdfsign/";
           }
           // A one-element list means no credentials, and both values are then empty. Any other
           // length needs index 2, so an empty or two-element list throws here before the try and
           // reaches the caller.
           string username = signinfos.ToArray().Length.Equals(1) ? "" : signinfos[1];
           string password = signinfos.ToArray().Length.Equals(1) ? "" : signinfos[2];
           string qqh = "";
           string dwbh = "";
           // The offsets stay zero, and qqh, dwbh and signtype stay empty; they and the null temp
           // are passed to the external method as they are.
           float offsetX = 0;
           float offsetY = 0;
           string signtype = "";

           string signlocation = ConfigurationManager.AppSettings["SignLocation"];
           if (string.IsNullOrEmpty(signlocation))
           {
               // A missing or empty SignLocation setting falls back to "LeftTop".
               signlocation = "LeftTop";
           }
           string PageNum = "";
           string issame = "";
           object alvorioCaDllOper = null;
           string pdfFilePath = this.GetType().Assembly.Location;
           pdfFilePath = pdfFilePath.Substring(0, pdfFilePath.LastIndexOf("\\"));
           try
           {
               if (!string.Equals(Path.GetFullPath(VersionNumber), Path.GetFullPath(pdffoldercache), StringComparison.OrdinalIgnoreCase))
               {
                   // For "D:\x\a.tmp" this writes "D:\x\a.pdf", which then serves as the external
                   // method's first argument.
                   File.Copy(VersionNumber, pdffoldercache, true);
               }
               // The presence of the marker DLL gates the call, although the assembly loaded is
               // "AlvorioCaDesDLL".
               if (File.Exists(pdfFilePath + "\\Alvorio_AX.dll"))
               {
                   Assembly assembly = Assembly.Load("AlvorioCaDesDLL");

                   Type t1 = assembly.GetType("AlvorioCaDesDLL.AlvorioCaDesDllClass");
                   // Entry 0 carries the page number as text.
                   PageNum = signinfos[0];
                   MethodInfo method = t1.GetMethod("ConnectionAndSignandPdf");
                   alvorioCaDllOper = Activator.CreateInstance(t1);

                   // The external method's return value is turned to text, parsed as JSON and its
                   // "result" property read. A missing property makes ToString throw on null, and
                   // that exception is caught.
                   issame = (JObject.Parse(method.Invoke(alvorioCaDllOper, new object[] { pdffoldercache, VersionNumber, temp, PageNum, offsetX, offsetY, centerurl, username, qqh, password, dwbh, signtype, signlocation }).ToString())["result"]).ToString();

                   // Only a result whose text is exactly "true" counts as success; any other text
                   // is logged and gives false.
                   if (issame == "true")
                   {
                       return true;
                   }
                   else
                   {
                       RaiseLog(LogLevel.Error, "NorvoBex.WebControls fileCaSignTrueCA Server error:" + issame);
                       return false;
                   }
               }
               else
               {
                   RaiseLog(LogLevel.Error, "NorvoBex.WebControls unzipCA not found");
                   return false;
               }
           }
           catch (Exception ex)
           {
               RaiseLog(LogLevel.Error, "NorvoBex.WebControls fileCaSignTrueCA exception msg:new Exception(" + ex.ToString() + ")" + ex.StackTrace);
               return false;
           }
       }

       [MethodImpl(MethodImplOptions.NoInlining)]
       private bool SignPdfWithCertificate(String VersionNumber, List<string> signinfos)
       {

           // Uses the same temporary-file scheme as SignPdfWithSeals: write into a GUID file
           // beside the target and copy it back only on success.
           string temptempPath = Guid.NewGuid().ToString();
           string temptempStorFilePath = Path.GetDirectoryName(VersionNumber) + "\\" + temptempPath + ".pdf";
           FileStream writer = null;
           writer = new FileStream(temptempStorFilePath, FileMode.Create, FileAccess.ReadWrite);
           bool signSucceeded = false;
           string reason = "";
           string location = "";
           string name = "";
           // Runs before the try, so a descriptor with fewer than three '★' fields throws to the
           // caller. The last descriptor wins, and an empty list leaves reason, location and name
           // empty.
           foreach (string certinfo in signinfos)
           {
               string[] certstr = certinfo.Split('★');
               reason = certstr[0].ToString();
               location = certstr[1].ToString();
               name = certstr[2].ToString();

           }
           object oXSignServerSdk = null;
           object oXSignServer = null;
           string pdfFilePath = this.GetType().Assembly.Location;
           pdfFilePath = pdfFilePath.Substring(0, pdfFilePath.LastIndexOf("\\"));
           try
           {
               if (File.Exists(pdfFilePath + "\\Alvorio_AX.dll"))
               {

                   Assembly securityDll = Assembly.Load("EpSignature");
                   oXSignServerSdk = securityDll.GetType("AlvorioCommonLib.PDFSignCombiner").GetMethod("loadlisenseandlogincheckvalid", new Type[] { typeof(string), typeof(byte[]), typeof(bool), typeof(Stream), typeof(bool) }).Invoke(null, new object[] { VersionNumber, null, true, writer, true });

                   // Reads the static field FOP_SETUP from the named type and converts it with
                   // Enum.ToObject. That conversion needs an enum type, and the ArgumentException
                   // it throws otherwise is caught and gives false.
                   Type fougenTypes = securityDll.GetType("iTextSharp.text.Rectangle");
                   FieldInfo fougen = fougenTypes.GetField("FOP_SETUP");
                   object myColor = Enum.ToObject(fougenTypes, fougen.GetValue(fougenTypes));


                   // The signer is built from the reason, the converted value, the location, an
                   // empty string and 0; the name is set afterwards through setName.
                   oXSignServer = securityDll.CreateInstance("AlvorioCommonLib.ClsSignatureOfflineForPDF", true, System.Reflection.BindingFlags.InvokeMethod, null, new object[] { reason, myColor, location, "", 0 }, null, null);
                   oXSignServer.GetType().InvokeMember("setName", System.Reflection.BindingFlags.InvokeMethod, null, oXSignServer, new object[] { name });
                   oXSignServerSdk.GetType().InvokeMember("addVerifyInfoOfflineEx", System.Reflection.BindingFlags.InvokeMethod, null, oXSignServerSdk, new object[] { oXSignServer });
                   oXSignServerSdk.GetType().InvokeMember("dispose", System.Reflection.BindingFlags.InvokeMethod, null, oXSignServerSdk, null);
                   // Reached only if every reflected call returned, which lets the finally block
                   // copy the temporary file over VersionNumber.
                   signSucceeded = true;
                   return true;
               }
               else
               {
                   RaiseLog(LogLevel.Error, "AlvorioCommonLib.PDFSignCombiner.loadlisenseandlogincheckvalid exception msg:new Exception(Alvorio_AX is not found");
                   return false;
               }
           }
           catch (Exception ex)
           {
               RaiseLog(LogLevel.Error, "AlvorioCommonLib.PDFSignCombiner.loadlisenseandlogincheckvalid exception msg:new Exception(" + ex.ToString() + ")" + ex.StackTrace);
               return false;
           }
           finally
           {
               if (writer != null)
               {
                   try
                   {
                       writer.Close();
                   }
                   catch
                   {

                   }
               }
               if (oXSignServerSdk != null)
               {
                   oXSignServerSdk.GetType().InvokeMember("dispose", System.Reflection.BindingFlags.InvokeMethod, null, oXSignServerSdk, null);
               }
               // The source is overwritten from the temporary file only when signing succeeded.
               // The writer is closed just above so the copy sees the whole file.
               if (signSucceeded)
               {
                   File.Copy(temptempStorFilePath, VersionNumber, true);
               }
               // The temporary file is removed whether or not the copy ran.
               File.Delete(temptempStorFilePath);
           }
       }
    }
}
