/*
 * Part of the nested PDF70 document type. It builds client script for the parent control from
 * string-table entries, checks a PDF for a signature marker, reads certificate data from a
 * plugged-in signing device through an ActiveX engine, and fetches seal images from a local HTTP
 * service. GetImgStr opens a device session with the user's PIN and signs the stamp data returned
 * by a first service call. It sends that signature to a second call, whose results become a
 * delimited name/image string. GetQZEndTime reads a date field from the same device. The methods
 * that touch files, devices or the network return false or an empty string when an exception
 * occurs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.IO;
using System.Windows.Forms;
using System.Net.Security;
using System.Net.Sockets;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF70 : AbstractDoc, IDocRenderer, IPdf
        {
            /// <summary>
            /// Builds one script line per row of handlerIds, joining the control's ID, the row's
            /// first string, the shared toolbar string and the row's second string, then adds one
            /// closing line; with 23 rows the result has 24 lines.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                string sParentId = parent.ID;
                // Shared middle part inserted into every row's line.
                string sToolbar = global::StringTable.StringTable.GetString2(4332622) + global::StringTable.StringTable.GetString2(4332808);
                // Each row holds two string-table keys, giving the text placed before and after
                // sToolbar.
                int[,] handlerIds = new int[,]
                {
                    { 4303866, 4332914 },
                    { 4333236, 4333324 },
                    { 4333614, 4333714 },
                    { 4333966, 4334054 },
                    { 4334346, 4334464 },
                    { 4335164, 4335298 },
                    { 4335656, 4335754 },
                    { 4306130, 4336042 },
                    { 4306428, 4336394 },
                    { 4337058, 4337184 },
                    { 4337506, 4337604 },
                    { 4307360, 4337954 },
                    { 4338264, 4338354 },
                    { 4338648, 4338730 },
                    { 4339010, 4339100 },
                    { 4339398, 4339488 },
                    { 4339980, 4340066 },
                    { 4340352, 4340450 },
                    { 4340784, 4340872 },
                    { 4341170, 4341256 },
                    { 4341546, 4341634 },
                    { 4341928, 4342036 },
                    { 4308726, 4342382 }
                };
                for (int i = 0; i < handlerIds.GetLength(0); i++)
                {
                    sb.AppendLine(sParentId + global::StringTable.StringTable.GetString2(handlerIds[i, 0]) + sToolbar + global::StringTable.StringTable.GetString2(handlerIds[i, 1]));
                }
                // The final line has no toolbar part, only the control ID plus one looked-up
                // string.
                sb.AppendLine(sParentId + global::StringTable.StringTable.GetString2(3515220));

                return sb.ToString();
            }

            /// <summary>
            /// Reads the file as text line by line and counts the lines that equal the marker
            /// exactly. It returns true only when exactly one is found, so zero or several markers
            /// give false, as does any read error such as a missing file.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                StreamReader rd = null;
                int iSealcnt = 0;
                try
                {
                    rd = new StreamReader(PDFPath);
                    string linetext;
                    while ((linetext = rd.ReadLine()) != null)
                    {
                        // Whole-line match only, so a marker that shares its line with other text
                        // is not counted.
                        if (linetext == "/Type/Sig/")
                        {
                            iSealcnt++;
                        }
                    }
                    return (iSealcnt == 1);
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (rd != null)
                    {
                        rd.Close();
                    }
                    rd = null;
                }
            }

            /// <summary>
            /// Has the RemoteCertificateValidationCallback signature and accepts a server
            /// certificate only when there are no SSL policy errors.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
            {
                return errors == System.Net.Security.SslPolicyErrors.None;
            }

            /// <summary>
            /// On success returns "|" + first seal name + "," + its image, then for each later seal
            /// ";" + its 1-based position + a looked-up separator + name + "," + image; two seals
            /// give "|N1,I1;2" + separator + "N2,I2". Known failures return a Chinese message
            /// (device init, certificate, stamp array, signature, no seals), a second-call error
            /// returns a looked-up string, and any exception returns an empty string.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string userpin)
            {
                AxSAFEENGINECOMLib.AxSafeEngineCtl axSAFE = null;
                HttpWebRequest request = null;
                HttpWebResponse response = null;
                StreamReader sr = null;
                string strOut = "";
                try
                {
                    axSAFE = new AxSAFEENGINECOMLib.AxSafeEngineCtl();
                    // The ActiveX control is added to a Form between BeginInit and EndInit before
                    // any ESE_ call; the form is never shown.
                    Form _dmFrm = new Form();
                    ((System.ComponentModel.ISupportInitialize)(axSAFE)).BeginInit();
                    _dmFrm.Controls.Add(axSAFE);
                    ((System.ComponentModel.ISupportInitialize)(axSAFE)).EndInit();
                    // Opens the device session with the caller's PIN; a nonzero ErrorCode stops
                    // the method here.
                    axSAFE.ESE_InitialSession(65577, global::StringTable.StringTable.GetString2(1812700), userpin, 0, 2, "", "");
                    if (axSAFE.ErrorCode != 0)
                    {
                        return "设备初始化失败！";
                    }
                    string certList = axSAFE.ESE_ListCertInPlugDevice(3);
                    // Removing the array brackets, cutting at the first match of a looked-up
                    // string and appending "}" leaves only the first certificate object. If that
                    // string is absent, IndexOf gives -1, Substring throws and the method returns
                    // an empty string.
                    certList = certList.Replace('[', ' ').Replace(']', ' ');
                    JObject json = (JObject)JsonConvert.DeserializeObject(certList.Substring(0, certList.IndexOf(global::StringTable.StringTable.GetString2(1774062))) + "}");
                    string serialno = json["serialNo"].ToString();

                    // This certificate text is sent as the sscXml value in both service requests.
                    string strCert = axSAFE.ESE_GetCertDetail(serialno, 2);
                    if (string.IsNullOrEmpty(strCert))
                    {
                        return "获取电子印章签名证书失败！";
                    }
                    // First call posts the certificate and expects err_code "0" with the stamp
                    // data in res.
                    request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:8080/EpSignature/iseal/seal_v1_1_parser/get_stamp_array");
                    request.ContentType = "application/json";
                    request.Method = "POST";
                    using (StreamWriter swStamp = new StreamWriter(request.GetRequestStream()))
                    {
                        string strData = "{\"sscXml\":\"" + strCert + "\"}";
                        swStamp.Write(strData);
                        swStamp.Flush();
                        swStamp.Close();
                    }
                    response = (HttpWebResponse)request.GetResponse();
                    using (sr = new StreamReader(response.GetResponseStream()))
                    {
                        json = (JObject)JsonConvert.DeserializeObject(sr.ReadToEnd());
                        if (json["err_code"].ToString() != "0")
                        {
                            return "获取电子印章对应的印章数组失败！";
                        }
                        string stampCert = json["res"].ToString();

                        // Signs the returned stamp data on the device; the session is cleared only
                        // after this succeeds.
                        string strSignature = axSAFE.ESE_SignData(stampCert, global::StringTable.StringTable.GetString2(81524));
                        if (string.IsNullOrEmpty(strSignature))
                        {
                            return "获取电子印章对应的印章签名值失败！";
                        }
                        axSAFE.ESE_ClearSession();
                        // Second call posts the certificate, the signature and the serial number;
                        // its res array lists the seals.
                        request = (HttpWebRequest)WebRequest.Create(global::StringTable.StringTable.GetString2(4342864));
                        request.ContentType = "application/json";
                        request.Method = "POST";
                        using (StreamWriter swStamp = new StreamWriter(request.GetRequestStream()))
                        {
                            string strData = "{\"sscXml\":\"" + strCert + "\",\"signature\":\"" + strSignature + global::StringTable.StringTable.GetString2(3084872) + serialno + "\"}";
                            swStamp.Write(strData);
                            swStamp.Flush();
                            swStamp.Close();
                        }
                        response = (HttpWebResponse)request.GetResponse();
                        EpSignature.epsignature.asn1.check.EpStampCheckApi stampApi = new EpSignature.epsignature.asn1.check.EpStampCheckApi();
                        using (sr = new StreamReader(response.GetResponseStream()))
                        {
                            json = (JObject)JsonConvert.DeserializeObject(sr.ReadToEnd());
                            if (json["err_code"].ToString() != "0")
                            {
                                return global::StringTable.StringTable.GetString2(4343006);
                            }
                            // If res is not an array, the cast throws and the method returns an
                            // empty string.
                            int iCnt = ((JArray)json["res"]).Count;

                            if (iCnt == 0)
                            {
                                return "未获取到印章！";
                            }

                            for (int i = 0; i < iCnt; i++)
                            {
                                string valueBase64 = json["res"][i]["value_base64"].ToString();
                                // EpStampCheckApi converts each value_base64 into the image text
                                // appended after the seal name.
                                string stamp = stampApi.GetStampBase64(valueBase64);
                                if (i == 0)
                                {
                                    strOut = "|" + json["res"][i]["sealName"].ToString() + "," + stamp;
                                }
                                else
                                {
                                    // i + 1 numbers the later seals from 2, since the first seal
                                    // carries no number.
                                    strOut += ";" + Convert.ToInt32(i + 1).ToString() + global::StringTable.StringTable.GetString2(68788) + json["res"][i]["sealName"].ToString() + "," + stamp;
                                }

                            }
                        }

                    }
                    return strOut;
                }
                catch (Exception ex)
                {
                    return "";
                }
                finally
                {
                    // Only the response is closed here; the readers were disposed by their using
                    // blocks.
                    axSAFE = null;
                    sr = null;
                    if (response != null)
                    {
                        response.Close();
                    }
                    response = null;
                    request = null;
                }
            }

            /// <summary>
            /// Opens a device session without a PIN and takes the first certificate's serial number
            /// the same way as GetImgStr. It reformats the first eight characters of detail item 12
            /// from YYYYMMDD to YYYY-MM-DD. Any failure, including detail shorter than eight
            /// characters, returns an empty string.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                AxSAFEENGINECOMLib.AxSafeEngineCtl axSAFE = null;
                try
                {
                    axSAFE = new AxSAFEENGINECOMLib.AxSafeEngineCtl();
                    Form _dmFrm = new Form();
                    ((System.ComponentModel.ISupportInitialize)(axSAFE)).BeginInit();
                    _dmFrm.Controls.Add(axSAFE);
                    ((System.ComponentModel.ISupportInitialize)(axSAFE)).EndInit();
                    axSAFE.ESE_InitialSession(2, "", "", 0, 2, "", "");
                    string certList = axSAFE.ESE_ListCertInPlugDevice(3);
                    certList = certList.Replace('[', ' ').Replace(']', ' ');
                    JObject json = (JObject)JsonConvert.DeserializeObject(certList.Substring(0, certList.IndexOf(global::StringTable.StringTable.GetString2(1774062))) + "}");
                    string serialno = json["serialNo"].ToString();
                    string strtime = axSAFE.ESE_GetCertDetail(serialno, 12).Substring(0, 8);
                    string stryear = strtime.Substring(0, 4) + "-";
                    string strmonth = strtime.Substring(4, 2) + "-";
                    string strday = strtime.Substring(6, 2);
                    return stryear + strmonth + strday;
                }
                catch (Exception ee)
                {
                    return "";
                }
                finally
                {
                    axSAFE = null;
                }
            }

            /// <summary>
            /// Returns a new dictionary on each call, with keys "first" and "second" mapped to
            /// empty strings.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> dic_Result = new Dictionary<string, string>()
                {{"first",""},{"second",""}};
                return dic_Result;
            }
        }
    }
}
