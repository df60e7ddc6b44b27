/*
 * Wraps a certificate library and several COM components to act as one certificate-authority
 * provider: it finds signing and encryption certificates, signs and verifies data, seals and opens
 * keys, and emits client-side script and markup. CAInit must run first, because it creates the
 * shared certificate collection that loading, verification and sealing use. The two certificates
 * are loaded on demand by the getters and then cached in fields until CAClose clears them. Every
 * operation that uses a private key first calls EnsurePinVerified, which takes the cached PIN, a
 * key stored in the registry for this device, or a PIN typed into a dialog, and checks it through
 * a COM object. Most public methods catch their exceptions, log them with ShowLog and return an
 * empty string or 0, so callers see failure as an empty or zero result.
 */
using AxOCXTOCHENLib;
using CaContracts;
using CertificateLib;
using NorvoBex;
using Microsoft.Win32;
using PinDialogs;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace CaCertificateProvider2
{
  /// <summary>
  /// Plugs into the CommonCA base as one provider; the fields below are per-instance state shared
  /// by all its methods, so one instance keeps one PIN and one pair of selected certificates
  /// between calls.
  /// </summary>
  internal class CertificateAuthorityProvider2 : NorvoBex.CommonCA
  {
    /// <summary>
    /// Signing certificate selected by LoadSignCertificate; stays null until a load finds at least
    /// one match.
    /// </summary>
    private CertificateLib.CertificateXClass signCertificate;
    /// <summary>
    /// Encryption certificate selected by LoadEncryptionCertificate; used by GetCertEncrypt,
    /// GetEncryptSK and GetDecryptSK.
    /// </summary>
    private CertificateLib.CertificateXClass encryptCertificate;
    /// <summary>
    /// One collection serves both certificate loads and the building of certificates from Base64,
    /// so each load resets all its filter properties before calling Load.
    /// </summary>
    private CertificateLib.CertificateCollectionXClass certificateCollection;
    /// <summary>
    /// Counts consecutive failed PIN checks in EnsurePinVerified; a successful check sets it back
    /// to 0.
    /// </summary>
    private int pinFailureCount;
    /// <summary>
    /// Holds the PIN or stored device key after it has been resolved; the empty string means none
    /// is known yet, and every check compares against "" and not against null.
    /// </summary>
    private string userPin;
    /// <summary>
    /// COM instance created on the first call to VerifyWithComponent and reused on later calls.
    /// </summary>
    private object verifyComObject;
    private string[] progIds;
    /// <summary>
    /// Registry subkey under HKEY_CURRENT_USER that holds the stored device keys; set by the static
    /// constructor, and because it is public and static it can be replaced for all instances.
    /// </summary>
    public static string RegistryPath;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CAType()
    {
      return 253;
    }

    /// <summary>
    /// Reads the issuer filter from the application settings and uses a built-in default when the
    /// setting is missing or empty; it also feeds the issuer filter of both loads and the generated
    /// script.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetIssuer()
    {
      string appSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3429144)];
      if (string.IsNullOrEmpty(appSetting))
        appSetting = StringTable.StringTable.GetString2(3429172);
      return appSetting;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CheckPinLevel() => 1;

    /// <summary>
    /// Drops any cached certificates and makes a new collection; returns 1 on success, or logs the
    /// exception and returns 0, which leaves the collection as it was before the call.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CAInit(int type)
    {
      this.signCertificate = null;
      this.encryptCertificate = null;
      try
      {
        this.certificateCollection = new CertificateLib.CertificateCollectionXClass();
        return 1;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475424) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return 0;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string[] GetProgID() => this.progIds;

    /// <summary>
    /// Releasing the collection means a later load or verification that needs it will throw until
    /// CAInit runs again; DataVerifyOnServer is the only method that rebuilds it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void CAClose()
    {
      this.certificateCollection = null;
      this.signCertificate = null;
      this.encryptCertificate = null;
    }

    /// <summary>
    /// Filters the collection to certificates from the configured issuer with key usage value 32,
    /// then picks one: none found returns false and leaves the field as it was, exactly one is
    /// taken directly, and two or more open the library's selection dialog.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool LoadSignCertificate()
    {
      this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(3430498);
      this.certificateCollection.CryptoInterface = 3;
      this.certificateCollection.Quiet = 1;
      // The only setting that differs from LoadEncryptionCertificate, which uses 16 here;
      // everything else in the two loads is identical.
      this.certificateCollection.CF_KeyUsage = 32;
      this.certificateCollection.CF_Issuer_Contains = this.GetIssuer();
      int certCount = this.certificateCollection.Load();
      if (certCount == 0)
        return false;
      if (certCount == 1)
      {
        this.signCertificate = (CertificateLib.CertificateXClass) this.certificateCollection.GetAt(0);
        return true;
      }
      this.signCertificate = (CertificateLib.CertificateXClass) this.certificateCollection.SelectCertificateDialog();
      return true;
    }

    /// <summary>
    /// Same steps as LoadSignCertificate but with key usage value 16, and the chosen certificate
    /// goes to encryptCertificate.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool LoadEncryptionCertificate()
    {
      this.certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(3430498);
      this.certificateCollection.CryptoInterface = 3;
      this.certificateCollection.Quiet = 1;
      this.certificateCollection.CF_KeyUsage = 16;
      this.certificateCollection.CF_Issuer_Contains = this.GetIssuer();
      int certCount = this.certificateCollection.Load();
      if (certCount == 0)
        return false;
      if (certCount == 1)
      {
        this.encryptCertificate = (CertificateLib.CertificateXClass) this.certificateCollection.GetAt(0);
        return true;
      }
      this.encryptCertificate = (CertificateLib.CertificateXClass) this.certificateCollection.SelectCertificateDialog();
      return true;
    }

    /// <summary>
    /// The &amp;&amp; evaluates in order, so the encryption certificate is loaded only when the
    /// signing load succeeds; the result is 1 only when both loads find a certificate.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CertInit(int type, string value1, string value2)
    {
      try
      {
        return this.LoadSignCertificate() && this.LoadEncryptionCertificate() ? 1 : 0;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475484) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return 0;
      }
    }

    /// <summary>
    /// Loads the signing certificate on first use; if the load finds nothing the field stays null,
    /// the property access throws, and the catch logs and returns "". The next four getters follow
    /// the same pattern.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertSN()
    {
      try
      {
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        return this.signCertificate.SerialNumber;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475516) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return "";
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertUnitName()
    {
      try
      {
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        string friendlyName = this.signCertificate.FriendlyName;
        // The pattern comes from the string table; when it matches, the first capture group of the
        // first match replaces the friendly name, and otherwise the whole friendly name is
        // returned.
        MatchCollection matchCollection = new Regex(StringTable.StringTable.GetString2(1223154), RegexOptions.IgnoreCase | RegexOptions.Compiled).Matches(friendlyName);
        if (matchCollection.Count > 0)
          friendlyName = matchCollection[0].Groups[1].Value;
        return friendlyName;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475552) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return "";
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertValidDate()
    {
      try
      {
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        return this.signCertificate.NotAfterSystemTime;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475590) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Returns the issuer of the signing certificate whatever argument is passed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertDN(string value)
    {
      try
      {
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        return this.signCertificate.Issuer;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475630) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Unlike the other getters, it has no try block, so an exception from the load reaches the
    /// caller; a load that finds nothing yields "" through the null check.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertSubject()
    {
      if (this.signCertificate == null)
        this.LoadSignCertificate();
      return this.signCertificate == null ? "" : this.signCertificate.OrganizationCode;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertConext()
    {
      try
      {
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        return this.signCertificate.Content;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475670) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Signing needs both a loaded certificate and a PIN that passes EnsurePinVerified; if the PIN
    /// check fails, it returns "" without signing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string SignData(string data, short type)
    {
      try
      {
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        return !this.EnsurePinVerified() ? "" : this.signCertificate.PKCS1String((object) data);
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475712) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Builds a certificate from the Base64 text passed in and checks the signature against the
    /// data. When the check's result text equals the string-table entry 69826, it returns entry
    /// 11324; otherwise, and on any exception, including a null collection before CAInit, it
    /// returns entry 69826.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string DataVerify(
      string data,
      string certificate,
      string signature,
      short type,
      string extra,
      short option1,
      short option2)
    {
      try
      {
        CertificateLib.CertificateXClass verifyCertificate = (CertificateLib.CertificateXClass) this.certificateCollection.CreateCertificateBase64(certificate);
        if (((object) verifyCertificate.PKCS1Verify((object) signature, (object) data)).ToString() == StringTable.StringTable.GetString2(69826))
          return StringTable.StringTable.GetString2(11324);
        return StringTable.StringTable.GetString2(69826);
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475738) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return StringTable.StringTable.GetString2(69826);
      }
    }

    /// <summary>
    /// Unlike DataVerify, it creates the collection if none exists, so it works without CAInit;
    /// exceptions go to WriteLog at Error level instead of ShowLog.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string DataVerifyOnServer(string data, string certificate, string signature)
    {
      try
      {
        string verifyResult = StringTable.StringTable.GetString2(11324);
        if (this.certificateCollection == null)
        {
          this.certificateCollection = new CertificateLib.CertificateCollectionXClass();
        }
        CertificateLib.CertificateXClass verifyCertificate = (CertificateLib.CertificateXClass) this.certificateCollection.CreateCertificateBase64(certificate);
        // A result equal to entry 69826 is returned as it is; any other result is checked a second
        // time by the COM component, whose answer becomes the result.
        if (((object) verifyCertificate.PKCS1Verify((object) signature, (object) data)).ToString() == StringTable.StringTable.GetString2(69826))
          verifyResult = StringTable.StringTable.GetString2(69826);
        else
          verifyResult = this.VerifyWithComponent(data, certificate, signature);
        return verifyResult;
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1475764) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        // A failure returns entry 11324, the opposite of DataVerify, which returns 69826 on
        // failure.
        return StringTable.StringTable.GetString2(11324);
      }
    }

    /// <summary>
    /// Has no try block, so a failure to create or call the COM object throws to the caller;
    /// DataVerifyOnServer catches it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string VerifyWithComponent(string data, string certificate, string signature)
    {
      if (this.verifyComObject == null)
      {
        Type typeFromClsid = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(292670)));
        this.verifyComObject = Activator.CreateInstance(typeFromClsid);
      }
      // The property is set to 0 before every call, not only when the object is created, so each
      // verification starts from the same setting.
      this.verifyComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(292874), BindingFlags.SetProperty, null, this.verifyComObject, new object[1]
      {
        (object) 0
      });
      object verifyReturn = this.verifyComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(293350), BindingFlags.InvokeMethod, null, this.verifyComObject, new object[4]
      {
        (object) data,
        (object) certificate,
        (object) signature,
        (object) 1
      });
      // A null result or any text other than entry 69826 gives entry 11324; only an exact match
      // gives 69826.
      return verifyReturn == null || !(verifyReturn.ToString() == StringTable.StringTable.GetString2(69826)) ? StringTable.StringTable.GetString2(11324) : StringTable.StringTable.GetString2(69826);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertEncrypt()
    {
      try
      {
        if (this.encryptCertificate == null)
          this.LoadEncryptionCertificate();
        return this.encryptCertificate.Content;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475796) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Seals the key with the certificate in the file at certificatePath when that file exists, and
    /// otherwise with this provider's own encryption certificate; either branch returns "" after
    /// logging if anything throws.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetEncryptSK(string key, string certificatePath)
    {
      string envelope = "";
      if (System.IO.File.Exists(certificatePath))
      {
        try
        {
          this.ShowLog(StringTable.StringTable.GetString2(1475838));
          // Five string-table fragments are removed from the file text, one after another, and
          // what is left is passed to CreateCertificateBase64, so the file must hold a single
          // certificate whose remaining text is valid Base64.
          string certText = System.IO.File.ReadAllText(certificatePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
          string str3 = certText.Replace(StringTable.StringTable.GetString2(80340), "");
          string certBase64 = str3.Replace(StringTable.StringTable.GetString2(80346), "");
          // Uses the shared collection, so this branch needs CAInit to have run; a null collection
          // throws and the method returns "".
          CertificateLib.CertificateXClass fileCertificate = (CertificateLib.CertificateXClass) this.certificateCollection.CreateCertificateBase64(certBase64);
          envelope = fileCertificate.EnvSeal((object) key);
        }
        catch (Exception ex)
        {
          this.ShowLog(StringTable.StringTable.GetString2(1475870) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
          return "";
        }
      }
      else
      {
        try
        {
          this.ShowLog(StringTable.StringTable.GetString2(1475904));
          if (this.encryptCertificate == null)
            this.LoadEncryptionCertificate();
          envelope = this.encryptCertificate.EnvSeal((object) key);
        }
        catch (Exception ex)
        {
          this.ShowLog(StringTable.StringTable.GetString2(1475936) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
          return "";
        }
      }
      return envelope;
    }

    /// <summary>
    /// Opens an envelope with the encryption certificate after a PIN check, then Base64-decodes the
    /// opened text and reads the bytes as UTF-8. For example, an opened value "YWJj" decodes to
    /// bytes 61 62 63 and returns "abc".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetDecryptSK(string sealedKey)
    {
      try
      {
        string plainKey = "";
        if (this.encryptCertificate == null)
          this.LoadEncryptionCertificate();
        if (!this.EnsurePinVerified())
          return "";
        string openedKey = this.encryptCertificate.EnvOpen((object) sealedKey);
        // An empty or null opened value returns "" before decoding, because
        // Convert.FromBase64String would throw on null.
        if (string.IsNullOrEmpty(openedKey))
          return "";
        // Text that is not valid Base64 throws FormatException here, which the catch turns into a
        // logged "".
        byte[] keyBytes = Convert.FromBase64String(openedKey);
        string decodedKey = Encoding.UTF8.GetString(keyBytes);
        plainKey = decodedKey;
        return plainKey;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1475970) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Builds client script as text lines from the string table, with the issuer inserted into two
    /// lines and the configured value into two others.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS()
    {
      StringBuilder js = new StringBuilder();
      string src = "";
      // Outside an HTTP request src stays "", and the two lines that use it are still written with
      // an empty value.
      if (HttpContext.Current != null)
        src = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString();
      string issuer = this.GetIssuer();
      // Same fallback rule as GetIssuer: a missing or empty setting uses the string-table default,
      // the same entry that ResolveDeviceKey uses as its application code.
      string appSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3430530)];
      if (string.IsNullOrEmpty(appSetting))
        appSetting = StringTable.StringTable.GetString2(1486480);
      js.AppendLine(StringTable.StringTable.GetString2(1487044));
      js.AppendLine(StringTable.StringTable.GetString2(846156));
      js.AppendLine(StringTable.StringTable.GetString2(3430566) + issuer + StringTable.StringTable.GetString2(3431046));
      js.AppendLine(StringTable.StringTable.GetString2(3431608) + issuer + StringTable.StringTable.GetString2(3432088));
      js.AppendLine(StringTable.StringTable.GetString2(3432644));
      js.AppendLine(StringTable.StringTable.GetString2(3433128));
      js.AppendLine(StringTable.StringTable.GetString2(3433496));
      js.AppendLine(StringTable.StringTable.GetString2(3433956));
      js.AppendLine(StringTable.StringTable.GetString2(3434310));
      js.AppendLine(StringTable.StringTable.GetString2(3434666) + appSetting + StringTable.StringTable.GetString2(3435058));
      js.AppendLine(StringTable.StringTable.GetString2(3435496));
      js.AppendLine(StringTable.StringTable.GetString2(3435880));
      js.AppendLine(StringTable.StringTable.GetString2(1479364) + appSetting + StringTable.StringTable.GetString2(3436254));
      js.AppendLine(StringTable.StringTable.GetString2(1490882) + src + StringTable.StringTable.GetString2(1491076));
      js.AppendLine(StringTable.StringTable.GetString2(3436534));
      js.AppendLine(StringTable.StringTable.GetString2(1454592));
      js.AppendLine(StringTable.StringTable.GetString2(1492142) + src + StringTable.StringTable.GetString2(3436978));
      js.AppendLine(StringTable.StringTable.GetString2(3438086));
      js.AppendLine(StringTable.StringTable.GetString2(1233652));
      js.AppendLine(StringTable.StringTable.GetString2(1493522));
      return js;
    }

    /// <summary>
    /// Returns five fixed lines of markup from the string table; nothing in it depends on state or
    /// configuration.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientObj()
    {
      StringBuilder html = new StringBuilder();
      html.AppendLine(StringTable.StringTable.GetString2(1481514));
      html.AppendLine(StringTable.StringTable.GetString2(1442804));
      html.AppendLine(StringTable.StringTable.GetString2(142622));
      html.AppendLine(StringTable.StringTable.GetString2(3438672));
      html.AppendLine(StringTable.StringTable.GetString2(3438894));
      return html;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS4JS() => new StringBuilder();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string EpClientAxdName() => "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ZhengShuType() => StringTable.StringTable.GetString2(69820);

    /// <summary>
    /// The ActiveX control is hosted in a Form between BeginInit and EndInit before ReadSerial is
    /// called; the serial is read with argument 4 and null becomes "". The finally block closes the
    /// form and disposes the control on every path, so on success the control is disposed twice.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetDeviceNumWithLic(string appCode)
    {
      AxOcxToChen axOcxToChen = null;
      System.Windows.Forms.Form form = null;
      try
      {
        axOcxToChen = new AxOcxToChen();
        axOcxToChen.BeginInit();
        form = new System.Windows.Forms.Form();
        form.Controls.Add((Control) axOcxToChen);
        axOcxToChen.EndInit();
        string str = axOcxToChen.ReadSerial(4);
        axOcxToChen.Dispose();
        return str ?? "";
      }
      catch (Exception ex)
      {
        // Logs and then rethrows, so the caller sees the exception; ResolveDeviceKey catches it
        // and returns "".
        this.ShowLog(StringTable.StringTable.GetString2(884946) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
        throw ex;
      }
      finally
      {
        if (form != null)
          form.Close();
        if (axOcxToChen != null)
          axOcxToChen.Dispose();
      }
    }

    /// <summary>
    /// Same steps as GetDeviceNumWithLic.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetDeviceNum()
    {
      AxOcxToChen axOcxToChen = null;
      System.Windows.Forms.Form form = null;
      try
      {
        axOcxToChen = new AxOcxToChen();
        axOcxToChen.BeginInit();
        form = new System.Windows.Forms.Form();
        form.Controls.Add((Control) axOcxToChen);
        axOcxToChen.EndInit();
        string str = axOcxToChen.ReadSerial(4);
        axOcxToChen.Dispose();
        return str ?? "";
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(884946) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
        throw ex;
      }
      finally
      {
        if (form != null)
          form.Close();
        if (axOcxToChen != null)
          axOcxToChen.Dispose();
      }
    }

    /// <summary>
    /// Checks the PIN through a COM object: a result equal to entry 69826 stores the PIN and
    /// returns 1, any other result clears the stored PIN and returns 0, and an exception during the
    /// call logs and returns 2. The object is created before the try, so a failure to create it is
    /// not caught here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CheckUserPin(string pin)
    {
      object instance = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1443052))));
      try
      {
        if (instance.GetType().InvokeMember(StringTable.StringTable.GetString2(1443128), BindingFlags.InvokeMethod, null, instance, new object[1]
        {
          (object) pin
        }).ToString() == StringTable.StringTable.GetString2(69826))
        {
          this.userPin = pin;
          return 1;
        }
        this.userPin = "";
        return 0;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(1481756) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1475456) + ex.StackTrace);
        return 2;
      }
      finally
      {
        instance = null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool NeedRootCheck() => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int GetCerType() => 1;

    /// <summary>
    /// The try body returns entry 11324 every time.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string CheckCert()
    {
      try
      {
        return StringTable.StringTable.GetString2(11324);
      }
      catch (Exception)
      {
        return StringTable.StringTable.GetString2(69826);
      }
    }

    /// <summary>
    /// Builds a new dictionary with three fixed key/value pairs on every call, so changes a caller
    /// makes do not carry over.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override Dictionary<string, string> T_SignInfo() => new Dictionary<string, string>()
    {
      {
        StringTable.StringTable.GetString2(122908),
        StringTable.StringTable.GetString2(122920)
      },
      {
        StringTable.StringTable.GetString2(122932),
        StringTable.StringTable.GetString2(3439118)
      },
      {
        StringTable.StringTable.GetString2(125756),
        StringTable.StringTable.GetString2(3441898)
      }
    };

    /// <summary>
    /// Returns "" when the subkey does not exist, and also when the value is missing, because
    /// GetValue then returns null and ToString throws inside the try. The subkey is opened with
    /// write access even though it is only read.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ReadRegistryValue(RegistryKey rootKey, string subKeyPath, string valueName)
    {
      string registryValue = "";
      RegistryKey registryKey = rootKey.OpenSubKey(subKeyPath, true);
      if (registryKey != null)
      {
        try
        {
          registryValue = registryKey.GetValue(valueName).ToString();
        }
        catch (Exception)
        {
        }
      }
      return registryValue;
    }

    /// <summary>
    /// Runs only when no PIN is cached: if a file under the startup path exists, the device serial
    /// is used to look up a stored key in the registry; if that gives nothing, a PIN dialog asks
    /// the user. The result is cached in userPin and returned; any exception, such as one rethrown
    /// by GetDeviceNumWithLic, returns "" and leaves the cache as it was.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string ResolveDeviceKey()
    {
      string appCode = StringTable.StringTable.GetString2(1486480);
      try
      {
        if (this.userPin == "")
        {
          string str = "";
          if (System.IO.File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056)))
          {
            string deviceNumWithLic = this.GetDeviceNumWithLic(appCode);
            if (!string.IsNullOrEmpty(deviceNumWithLic))
            {
              str = CertificateAuthorityProvider2.ReadStoredDeviceKey(deviceNumWithLic);
              this.userPin = str;
            }
          }
          // Also reached when the file is missing or the serial is empty, since str is still "" in
          // those cases.
          if (str == "")
          {
            PinDialog pinDialog = new PinDialog();
            pinDialog.ShowDialog();
            this.userPin = pinDialog.GetPin();
          }
        }
        return this.userPin;
      }
      catch (Exception)
      {
        return "";
      }
    }

    /// <summary>
    /// Reads the value named after the device number and decrypts it with 3DES, using the device
    /// number cut or padded with '0' to exactly 8 characters as the key: "1234" becomes "12340000"
    /// and "ABCDEFGHIJ" becomes "ABCDEFGH". A missing value or any exception returns "".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ReadStoredDeviceKey(string deviceNumber)
    {
      try
      {
        string src = CertificateAuthorityProvider2.ReadRegistryValue(Registry.CurrentUser, CertificateAuthorityProvider2.RegistryPath, deviceNumber);
        if (src != "")
          return ComFunction.Decrypt3DES(src, deviceNumber.PadRight(8, '0').Substring(0, 8));
        return "";
      }
      catch (Exception)
      {
        return "";
      }
    }

    /// <summary>
    /// Gets a PIN through ResolveDeviceKey if none is cached, then checks it with the same COM
    /// object and method as CheckUserPin. On a mismatch it counts the failure and clears the PIN so
    /// the next call resolves it again; once more than five failures in a row have occurred, each
    /// further failure also shows a message box. Exceptions from the COM call are not caught here
    /// and reach the calling method's catch.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool EnsurePinVerified()
    {
      if (this.userPin == "")
        this.userPin = this.ResolveDeviceKey();
      if (this.userPin == "")
        return false;
      object instance = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1443052))));
      if (instance.GetType().InvokeMember(StringTable.StringTable.GetString2(1443128), BindingFlags.InvokeMethod, null, instance, new object[1]
      {
        (object) this.userPin
      }).ToString() != StringTable.StringTable.GetString2(69826))
      {
        this.pinFailureCount++;
        this.userPin = "";
        if (this.pinFailureCount > 5)
          MessageBox.Show(StringTable.StringTable.GetString2(3442246));
        this.userPin = "";
        return false;
      }
      // Only a successful check resets the counter, so the count covers consecutive failures only.
      this.pinFailureCount = 0;
      return true;
    }

    /// <summary>
    /// userPin must start as "" and not null, because ResolveDeviceKey and EnsurePinVerified look
    /// for an unknown PIN by comparing with "".
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public CertificateAuthorityProvider2()
    {
      this.userPin = "";
      this.progIds = new string[] { StringTable.StringTable.GetString2(214304), StringTable.StringTable.GetString2(214023) };
    }

    /// <summary>
    /// Runs once before the first use of the class, so RegistryPath is set before
    /// ReadStoredDeviceKey can be called.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static CertificateAuthorityProvider2()
    {
      CertificateAuthorityProvider2.RegistryPath = StringTable.StringTable.GetString2(370302);
    }
  }
}
