/*
 * Adapts a cloud certificate service, driven through an ActiveX control on a hidden form, to the
 * NorvoBex.CommonCA base class. Each service call returns JSON that Newtonsoft parses into a
 * JObject. A call counts as successful only when one top-level field equals a fixed string-table
 * value, and its results are then read from a nested object. Three tokens are each obtained once
 * through a QR code dialog and reused until CAClose clears them; later calls only refresh the
 * shared transaction id. The control must exist (via CAInit, CheckUserPin or GetDeviceNum) before
 * any service call, and CertInit or GetDeviceNum must fill the cached certificates before
 * certificate queries or signing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.IO;
using NorvoBex.TELVITRA;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Threading;
namespace CertSafeAdapter {
  internal class CertSafeProvider :
  NorvoBex.CommonCA {
    /// <summary>
    /// Two empty strings. GetProgID hands out this same array instance, so a caller that edits it
    /// changes what later calls return.
    /// </summary>
    private string[] progIds;
    /// <summary>
    /// Null until InitCertSafe and again after CAClose. A method that reaches it while null throws
    /// NullReferenceException, and that method's catch block logs the error and returns its failure
    /// value.
    /// </summary>
    private AxRS_CertSafeLib.AxRS_CertSafe certSafe;
    /// <summary>
    /// Signing certificate from the last successful company-certificate fetch. It is the subject of
    /// every GetCertInfoField query, is returned by GetCertConext, and must match the first seal's
    /// certificate in SignData.
    /// </summary>
    private string signCert;
    /// <summary>
    /// Encryption certificate from the same fetch as signCert; only GetCertEncrypt returns it.
    /// </summary>
    private string encryptCert;
    /// <summary>
    /// One transaction id shared by all three tokens. Whichever dialog or RefreshTransid call ran
    /// last decides the value the next service call sends.
    /// </summary>
    private string transId;
    /// <summary>
    /// Empty means no QR authorization yet. CertInit, GetDecryptSK and GetDeviceNum share this
    /// token, so one scan serves all three.
    /// </summary>
    private string certToken;
    /// <summary>
    /// Used only by the cloud branch of GetEncryptSK.
    /// </summary>
    private string encryptToken;
    /// <summary>
    /// Used only by SignData, which also clears it when the seal certificate does not match
    /// signCert.
    /// </summary>
    private string signToken;
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public CertSafeProvider () {
      // Fields start as "" rather than null because the token checks compare with "". A null token
      // would skip the QR dialog and go straight to RefreshTransid.
      progIds = new string[] {"", ""};
      signCert = "";
      encryptCert = "";
      transId = "";
      certToken = "";
      encryptToken = "";
      signToken = "";
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override int CAType () {
      return 233;
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string[] GetProgID () {
      return progIds;
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public void InitCertSafe () {
      // Every call builds a new control and replaces the field. The control is added to a Form
      // that is never shown, giving the AxHost wrapper a parent. It is then initialized between
      // BeginInit and EndInit, so the ActiveX object exists before its methods are called.
      certSafe = new AxRS_CertSafeLib.AxRS_CertSafe();
      var hostForm = new Form();
      (certSafe as ISupportInitialize).BeginInit();
      hostForm.Controls.Add(certSafe);
      (certSafe as ISupportInitialize).EndInit();
      // Two configuration key/value pairs are applied right after creation, so every new control
      // gets the same settings before any service call. This includes the controls created by
      // CheckUserPin and GetDeviceNum.
      certSafe.RS_ConfigParameters(StringTable.StringTable.GetString2(2706340), StringTable.StringTable.GetString2(2706364));
      certSafe.RS_ConfigParameters(StringTable.StringTable.GetString2(2706470), StringTable.StringTable.GetString2(2706490));
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override int CAInit (int pulSlotID) {
      // Returns 1 once the control is created and configured. Any exception from creation or
      // configuration is logged and turns into 0.
      try {
        InitCertSafe();
        return 1;
      } catch (Exception e) {
        ShowLog(StringTable.StringTable.GetString2(2706558) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
      }
      return 0;
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override void CAClose () {
      // Clears the cached certificates and all three tokens, so the next operation shows a QR
      // dialog again. progIds is left untouched.
      signCert = "";
      encryptCert = "";
      transId = "";
      certToken = "";
      encryptToken = "";
      signToken = "";
      certSafe = null;
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    private void RefreshTransid () {
      // Requests a fresh transaction id using a fixed argument. transId is replaced only when the
      // response reports success; otherwise the previous id stays and is sent with the next call.
      var jTransid = (JObject)JsonConvert.DeserializeObject(certSafe.RS_GetTransid(StringTable.StringTable.GetString2(2645730)));
      if (jTransid[StringTable.StringTable.GetString2(1594662)
      ].ToString() == StringTable.StringTable.GetString2(1594674))
      {
        transId = jTransid[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(2645742)].ToString();
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override int CertInit (int slotid, string CertSN, string eventpin) {
      try {
        // Token pattern shared by the cloud methods. With no token, a QR dialog runs, and only a
        // Yes result stores its transaction id and token. Any other result leaves both unchanged,
        // and the service call below still runs with them. With a token, only the transaction id
        // is refreshed.
        if (certToken == "") {
          var qrCodeForm = new fro_DisplayQRCodeImag(StringTable.StringTable.GetString2(2645796));
          if (qrCodeForm.ShowDialog() == System.Windows.Forms.DialogResult.Yes) {
            transId = qrCodeForm.Transid;
            certToken = qrCodeForm.ServerToken;
          }
        } else {
          RefreshTransid();
        }
        // On success both certificates are cached and 1 is returned; a response without success
        // returns 0. A missing nested key gives a null JToken, and calling ToString on it throws,
        // which the catch below logs and turns into 0.
        JObject jObjectSignature = (JObject)JsonConvert.DeserializeObject(certSafe.RS_CloudGetCompanyCert(transId, certToken));
        if (jObjectSignature[StringTable.StringTable.GetString2
        (1594662)].ToString() == StringTable.StringTable.GetString2(1594674)) {
          signCert = jObjectSignature[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(2706590)].ToString();
          encryptCert = jObjectSignature[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(2706622)].ToString();
          return 1;
        } else {
          return 0;
        }
      } catch (Exception e) {
        ShowLog(StringTable.StringTable.GetString2(2706652) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
        return 0;
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public string GetCertInfoField (string psAttr) {
      JObject jCertInfo = (JObject)JsonConvert.DeserializeObject(certSafe.RS_GetCertInfo(signCert, psAttr));
      if (jCertInfo[StringTable.StringTable.GetString2(1594662)].ToString() == StringTable.StringTable.GetString2(1594674)) {
        return jCertInfo[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(1503788)].ToString();
      }
      return "";
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string GetCertSN () {
      try {
        // Lowercased with the current culture before returning.
        return GetCertInfoField(StringTable.StringTable.GetString2(69820)).ToLower();
      } catch (Exception e) {
        ShowLog(StringTable.StringTable.GetString2(2706684) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
        return "";
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string GetCertUnitName () {
      try {
        return GetCertInfoField(StringTable.StringTable.GetString2(1520580));
      } catch (Exception e) {
        ShowLog(StringTable.StringTable.GetString2(2706720) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
        return "";
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string GetCertValidDate () {
      try {
        // Splits the attribute text with a case-insensitive regex pattern from the string table
        // and returns the second piece. For example, a value that splits into ["a", "b"] yields
        // "b". If the pattern does not match, Split returns one element, and index 1 throws
        // IndexOutOfRangeException, which is logged and returned as "".
        return Regex.Split(GetCertInfoField(StringTable.StringTable.GetString2(1520588)), StringTable.StringTable.GetString2(2706758), RegexOptions.IgnoreCase)[1];
      } catch (Exception e) {
        ShowLog(StringTable.StringTable.GetString2(2706768) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
        return "";
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string GetCertDN (string relevantFlag) {
      try {
        // Every occurrence of one string-table substring in the DN is replaced with another before
        // returning.
        return GetCertInfoField(StringTable.StringTable.GetString2(69794)).Replace(StringTable.StringTable.GetString2(77326), StringTable.StringTable.GetString2(80896));
      } catch (Exception e) {
        ShowLog(StringTable.StringTable.GetString2(2706808) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
        return "";
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string GetCertConext () {
      try {
        // Returns the cached signing certificate, which is "" until CertInit or GetDeviceNum
        // succeeds.
        return signCert;
      } catch (Exception e) {
        ShowLog(StringTable.StringTable.GetString2(2706848) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
        return "";
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string SignData (string sUsrData, short mode) {
      try {
        if (signToken == "") {
          var qrCodeForm = new fro_DisplayQRCodeImag(StringTable.StringTable.GetString2(2645784));
          if (qrCodeForm.ShowDialog() == System.Windows.Forms.DialogResult.Yes) {
            transId = qrCodeForm.Transid;
            signToken = qrCodeForm.ServerToken;
          }
        } else {
          RefreshTransid();
        }
        string signValue = "";
        string sealId = "";
        // Only the first entry of the seal list is examined. If the list call fails, sealId stays
        // "" and the signing request is still sent with an empty seal id.
        JObject jSealList = (JObject)JsonConvert.DeserializeObject(certSafe.RS_CloudGetSealList(signToken));
        if (jSealList[StringTable.StringTable.GetString2(1594662
        )].ToString() == StringTable.StringTable.GetString2(1594674)) {
          string sealCert = jSealList[StringTable.StringTable.GetString2(1271236)][0][StringTable.StringTable.GetString2(2706890)].ToString();
          // If the first seal's certificate differs from signCert, signToken is cleared so the
          // next SignData asks for a new scan. A message box is shown and "" is returned.
          if (!signCert.Equals(sealCert)) {
            signToken = "";
            MessageBox.Show(StringTable.StringTable.GetString2(2706914));
            return "";
          }
          sealId = jSealList[StringTable.StringTable.GetString2(1271236)][0][StringTable.StringTable.GetString2(2706948)].ToString();
        }
        // Submitting the P7 signing request does not return the signature. It has to be fetched
        // afterwards with the same transaction id.
        JObject jObjectSignature = (JObject)JsonConvert.DeserializeObject(certSafe.RS_CloudSignByP7(sUsrData, sealId, transId, signToken));
        if (jObjectSignature[StringTable.StringTable.GetString2(1594662)].ToString() == StringTable.StringTable.GetString2(1594674)) {
          // Polls once per second, sleeping before each poll, for at most 30 polls, so the calling
          // thread can block about 30 seconds. Example: if the result is ready on the third poll,
          // count is 3 and the value returns after about 3 seconds. After 30 empty polls the
          // result is "".
          int count = 0;
          do {
            count++;
            Thread.Sleep(1000);
            // A failed or unparsable poll is swallowed so one bad response does not end the loop;
            // the next iteration simply retries.
            try {
              JObject jSignResult = (JObject)JsonConvert.DeserializeObject(
              certSafe.RS_CloudGetSignResult(transId));
              if (jSignResult[StringTable.StringTable.GetString2(1594662)].ToString() == StringTable.StringTable.GetString2(1594674)) {
                signValue = jSignResult[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(2706962)].ToString();
              }
            } catch (Exception) {
            }
          } while (count < 30 && signValue == "");
          return signValue;
        }
        return "";
      } catch (Exception e) {
        // The log line also appends the data that was being signed.
        ShowLog(StringTable.StringTable.GetString2(2706982) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace + StringTable.StringTable.GetString2(94760) + sUsrData);
        return "";
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string DataVerify (string sUsrData,
    string signValue,
    string p7Value,
    short type,
    string extValue,
    short verifyMode,
    short checkMode) {
      // Verifies the P7 value against the original data. The string-table value passed as the
      // third argument is also what the method returns on success. A response without success, or
      // any exception, returns a second string-table value.
      try {
        //验证签名
        JObject json = (JObject)JsonConvert.DeserializeObject(certSafe.RS_VerifySignByP7(sUsrData, p7Value, StringTable.StringTable.GetString2(11324)));
        if ((json[StringTable.StringTable.GetString2(1594662)])
        .ToString() == StringTable.StringTable.GetString2(1594674)) {
          return StringTable.StringTable.GetString2(11324);
        }
        return StringTable.StringTable.GetString2(69826);
      } catch (System.Exception bt) {
        ShowLog(StringTable.StringTable.GetString2(2707008) + bt
        .Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2646118) + bt.StackTrace + StringTable.StringTable.GetString2(94760) + sUsrData + StringTable.StringTable.GetString2(94774) + signValue + StringTable.StringTable.GetString2(94796) + p7Value);
        return StringTable.StringTable.GetString2(69826);
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string DataVerifyOnServer (string sUserData, string signValue, string certValue) {
      try {
        // Makes no service call and always returns the same value that DataVerify returns on
        // failure.
        return StringTable.StringTable.GetString2(69826);
      } catch (Exception e) {
        WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2646086) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
        return StringTable.StringTable.GetString2(69826);
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string GetCertEncrypt () {
      try {
        // Returns the cached encryption certificate, "" until a company-certificate fetch
        // succeeds.
        return encryptCert;
      } catch (Exception e) {
        ShowLog(StringTable.StringTable.GetString2(2707034) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
        return "";
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string GetEncryptSK (string strSrcData, string certPath) {
      // An existing file means local encryption with that certificate, with no token or QR dialog.
      // Otherwise the cloud service encrypts using encryptToken. File.Exists is false for a null
      // or empty path, so those cases take the cloud branch.
      if (File.Exists(certPath)) {
        ShowLog(StringTable.StringTable.GetString2(2707076));
        // Four string-table substrings are removed from the file text, and the remainder is passed
        // as the certificate argument. Reading the file happens outside the try, so a read failure
        // reaches the caller without being logged.
        string certB64 = File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
        certB64 = certB64.Replace(StringTable.StringTable.GetString2(80340), "");
        certB64 = certB64.Replace(StringTable.StringTable.GetString2(80346), "");
        try {
          JObject jEncrypt = (JObject)JsonConvert.DeserializeObject(certSafe.RS_EncryptDataBase64(strSrcData, certB64));
          if (jEncrypt[StringTable.StringTable.GetString2(1594662)
          ].ToString() == StringTable.StringTable.GetString2(1594674)) {
            // Both branches read the result from the same nested key, so callers get the same
            // shape either way.
            return jEncrypt[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(2707108)].ToString();
          } else {
            return "";
          }
        } catch (System.Exception e) {
          ShowLog(StringTable.StringTable.GetString2(2707134) + e
          .Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
          return "";
        }
      } else {
        ShowLog(StringTable.StringTable.GetString2(2707168));
        try {
          // Same token pattern as CertInit, but with the encryption token and its own dialog text.
          if (encryptToken == "") {
            var qrCodeForm = new fro_DisplayQRCodeImag(StringTable.StringTable.GetString2(2645760));
            if (qrCodeForm.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
            {
              transId = qrCodeForm.Transid;
              encryptToken = qrCodeForm.ServerToken;
            }
          } else {
            RefreshTransid();
          }
          JObject jEncrypt = (JObject)JsonConvert.DeserializeObject(certSafe.RS_CloudEncryptData(strSrcData, transId, encryptToken));
          if (jEncrypt[StringTable.StringTable.GetString2(1594662
          )].ToString() == StringTable.StringTable.GetString2(1594674)) {
            return jEncrypt[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(2707108)].ToString();
          } else {
            return "";
          }
        } catch (System.Exception bt) {
          ShowLog(StringTable.StringTable.GetString2(2707200) + 
          bt.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2646118) + bt.StackTrace);
          return "";
        }
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string GetDecryptSK (string src) {
      try {
        if (certToken == "") {
          var qrCodeForm = new fro_DisplayQRCodeImag(StringTable.StringTable.GetString2(2645772));
          if (qrCodeForm.ShowDialog() == System.Windows.Forms.DialogResult.Yes) {
            transId = qrCodeForm.Transid;
            certToken = qrCodeForm.ServerToken;
          }
        } else {
          RefreshTransid();
        }
        // The second argument is always passed as "".
        JObject jDecrypt = (JObject)JsonConvert.DeserializeObject(certSafe.RS_CloudDevryptData(src, "", transId, certToken));
        if (jDecrypt[StringTable.StringTable.GetString2(1594662)
        ].ToString() == StringTable.StringTable.GetString2(1594674)) {
          return jDecrypt[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(2707234)].ToString();
        } else {
          return "";
        }
      } catch (Exception e) {
        ShowLog(StringTable.StringTable.GetString2(2707250) + e.
        Message + Environment.NewLine + StringTable.StringTable.GetString2(2646118) + e.StackTrace);
        return "";
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS () {
      // Builds a new script on every call from fixed string-table lines, appended in this order
      // with a line break after each.
      StringBuilder script = new StringBuilder();
      script.AppendLine(StringTable.StringTable.GetString2(2646146));
      script.AppendLine(StringTable.StringTable.GetString2(2648194));
      script.AppendLine(StringTable.StringTable.GetString2(2676132));
      script.AppendLine(StringTable.StringTable.GetString2(2676380));
      script.AppendLine(StringTable.StringTable.GetString2(2676504));
      script.AppendLine(StringTable.StringTable.GetString2(2676946));
      script.AppendLine(StringTable.StringTable.GetString2(2677198));
      script.AppendLine(StringTable.StringTable.GetString2(2677688));
      script.AppendLine(StringTable.StringTable.GetString2(2678066));
      script.AppendLine(StringTable.StringTable.GetString2(2678500));
      script.AppendLine(StringTable.StringTable.GetString2(2678958));
      script.AppendLine(StringTable.StringTable.GetString2(2679294));
      script.AppendLine(StringTable.StringTable.GetString2(2679632));
      script.AppendLine(StringTable.StringTable.GetString2(2679962));
      script.AppendLine(StringTable.StringTable.GetString2(2680262));
      script.AppendLine(StringTable.StringTable.GetString2(2680750));
      script.AppendLine(StringTable.StringTable.GetString2(2681038));
      script.AppendLine(StringTable.StringTable.GetString2(2681634));
      script.AppendLine(StringTable.StringTable.GetString2(2681958));
      script.AppendLine(StringTable.StringTable.GetString2(2682604));
      script.AppendLine(StringTable.StringTable.GetString2(2682920));
      script.AppendLine(StringTable.StringTable.GetString2(2684078));
      script.AppendLine(StringTable.StringTable.GetString2(2684410));
      script.AppendLine(StringTable.StringTable.GetString2(2685746));
      script.AppendLine(StringTable.StringTable.GetString2(2686078));
      script.AppendLine(StringTable.StringTable.GetString2(2686742));
      script.AppendLine(StringTable.StringTable.GetString2(2687066));
      script.AppendLine(StringTable.StringTable.GetString2(2687712));
      script.AppendLine(StringTable.StringTable.GetString2(2688012));
      script.AppendLine(StringTable.StringTable.GetString2(2688614));
      script.AppendLine(StringTable.StringTable.GetString2(2689064));
      script.AppendLine(StringTable.StringTable.GetString2(2689300));
      script.AppendLine(StringTable.StringTable.GetString2(2407622));
      script.AppendLine(StringTable.StringTable.GetString2(2689734));
      script.AppendLine(StringTable.StringTable.GetString2(2690136));
      script.AppendLine(StringTable.StringTable.GetString2(2690490));
      script.AppendLine(StringTable.StringTable.GetString2(2690816));
      script.AppendLine(StringTable.StringTable.GetString2(2691146));
      script.AppendLine(StringTable.StringTable.GetString2(2691510));
      script.AppendLine(StringTable.StringTable.GetString2(2386720));
      script.AppendLine(StringTable.StringTable.GetString2(2691878));
      script.AppendLine(StringTable.StringTable.GetString2(2692310));
      script.AppendLine(StringTable.StringTable.GetString2(2692822));
      script.AppendLine(StringTable.StringTable.GetString2(2693492));
      script.AppendLine(StringTable.StringTable.GetString2(2694216));
      script.AppendLine(StringTable.StringTable.GetString2(2694618));
      script.AppendLine(StringTable.StringTable.GetString2(2695068));
      script.AppendLine(StringTable.StringTable.GetString2(2695416));
      script.AppendLine(StringTable.StringTable.GetString2(2695726));
      script.AppendLine(StringTable.StringTable.GetString2(2695926));
      script.AppendLine(StringTable.StringTable.GetString2(2696576));
      script.AppendLine(StringTable.StringTable.GetString2(2698206));
      script.AppendLine(StringTable.StringTable.GetString2(2698918));
      return script;
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientObj () {
      StringBuilder script = new StringBuilder();
      // Returns a single fragment with no trailing line break.
      script.Append(StringTable.StringTable.GetString2(2699616));
      return script;
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string EpClientAxdName () {
      return "";
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string ZhengShuType () {
      // Returns the same string-table value that GetCertSN passes as its attribute name.
      return StringTable.StringTable.GetString2(69820);
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS4JS () {
      return new StringBuilder();
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override int CheckUserPin (string CC) {
      // Replaces certSafe with a new control, then shows a QR dialog. It returns 1 only for Yes
      // with a non-empty token, 0 for any other outcome, and 2 when creation or the dialog throws.
      // The token is only checked, not stored, so later operations still show their own dialogs.
      try {
        InitCertSafe();
        var qrCodeForm = new fro_DisplayQRCodeImag(StringTable.StringTable.GetString2(2645808));
        if (qrCodeForm.ShowDialog() == System.Windows.Forms.DialogResult.Yes && 
        qrCodeForm.ServerToken != "") {
          return 1;
        } else {
          return 0;
        }
      } catch (Exception) {
        return 2;
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override int GetCerType () {
      return 1;
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override string GetDeviceNum () {
      // Follows CertInit's flow, refreshing both cached certificates, then returns one
      // certificate-info attribute read from the newly cached signCert. Unlike the other methods,
      // exceptions are not logged here. They propagate to the caller after the finally block has
      // run.
      AxRS_CertSafeLib.AxRS_CertSafe previousCertSafe = certSafe;
      try {
        // This creates its own control. The finally block puts back the control that was there
        // before (or keeps the new one when there was none), so the other cloud methods still
        // work after GetDeviceNum.
        InitCertSafe();
        if (certToken == "") {
          var qrCodeForm = new fro_DisplayQRCodeImag(StringTable.StringTable.GetString2(2645796));
          if (qrCodeForm.ShowDialog() == System.Windows.Forms.DialogResult.Yes) {
            transId = qrCodeForm.Transid;
            certToken = qrCodeForm.ServerToken;
          }
        } else {
          RefreshTransid();
        }
        JObject jObjectSignature = (JObject)JsonConvert.DeserializeObject(certSafe.RS_CloudGetCompanyCert(transId, certToken));
        if (jObjectSignature[StringTable.StringTable.GetString2
        (1594662)].ToString() == StringTable.StringTable.GetString2(1594674)) {
          signCert = jObjectSignature[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(2706590)].ToString();
          encryptCert = jObjectSignature[StringTable.StringTable.GetString2(1271236)][StringTable.StringTable.GetString2(2706622)].ToString();
          return GetCertInfoField(StringTable.StringTable.GetString2(2707280));
        } else {
          return "";
        }
      } catch (Exception e) {
        throw e;
      } finally {
        // Example: after CAInit the earlier control is put back and the one just created is
        // dropped. On a first call, when the field was null, the new control stays.
        certSafe = previousCertSafe ?? certSafe;
      }
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override bool NeedRootCheck () {
      return false;
    }
    [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.
    MethodImplOptions.NoInlining)]
    public override Dictionary<string,
    string> T_SignInfo () {
      // A new dictionary of three string-table key/value pairs is built on every call, so a
      // caller's changes do not affect later calls.
      return new Dictionary<string,
      string>() {
        {StringTable.StringTable.GetString2(122908),
        StringTable.StringTable.GetString2(122920)},
        {StringTable.StringTable.GetString2(122932),
        StringTable.StringTable.GetString2(2699836)},
        {StringTable.StringTable.GetString2(125756),
        StringTable.StringTable.GetString2(2702760)}
      };
    }
  }
}
