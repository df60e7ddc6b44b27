/*
 * Presents two certificate back ends through the CommonCA overrides: a signing object driving a
 * middleware engine (mode 1) and a certificate collection reading a local store (mode 2). CAInit
 * creates the signing object, loads its engine and prepares the collection. CertInit then probes a
 * COM component to pick the mode and loads the signing and encryption (or envelope) certificates
 * for that mode. Most later calls branch on the stored mode and turn exceptions into a log entry
 * plus an empty or fixed result string. Separately, the class builds page script and markup from
 * string resources, and reads a device number and checks a PIN through ActiveX controls hosted on
 * a form.
 */
namespace AlvorioCaCertProvider
{
  using CaContracts;
  using SignXLib;
  using CertificateLib;
  using AxiSignaturePortalLib;
  using AxIWEBOALib;
  using NorvoBex;
  using StringResources = global::StringTable.StringTable;
  using System;
  using System.Configuration;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Security.Cryptography.X509Certificates;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Windows.Forms;
  using System.Collections.Generic;
  
  internal class CaCertificateProvider3 : NorvoBex.CommonCA
  {
    /// <summary>
    /// Used as a boolean (0 or 1) so the engine loads once per signing object; CAClose, SignData
    /// and GetDecryptSK set it back to 0.
    /// </summary>
    private int engineLoaded;
    /// <summary>
    /// Boolean flag guarding signObject creation; clearing it makes the next EnsureSignObject build
    /// a new instance and drop the old one.
    /// </summary>
    private int signObjectCreated;
    /// <summary>
    /// Every middleware call goes through this instance, so EnsureSignObject must run before any of
    /// them.
    /// </summary>
    private SignXObjectClass signObject;
    /// <summary>
    /// After a load this holds the last item of the filtered list; an empty list leaves whatever
    /// value it held before.
    /// </summary>
    private ICert signCert;
    private ICerts signCerts;
    /// <summary>
    /// Filled the same way as signCert, from the list built with the encryption filter.
    /// </summary>
    private ICert encryptCert;
    private ICerts encryptCerts;
    /// <summary>
    /// Chosen by LoadSignCertFromStore; stays null when the store yields no certificate, and most
    /// store-mode getters reload it lazily in that case.
    /// </summary>
    private CertificateXClass storeSignCert;
    private CertificateXClass storeEnvelopeCert;
    /// <summary>
    /// Created in CAInit and shared by both store loaders, which overwrite its filter on each call,
    /// so the last loader run decides its filter state.
    /// </summary>
    private CertificateCollectionXClass certCollection;
    /// <summary>
    /// 0 means not detected or detection failed, 1 the middleware path, 2 the store path; set only
    /// by CertInit and reset by CAClose.
    /// </summary>
    private int certMode;
    /// <summary>
    /// Filled once by the constructor and handed out as-is by GetProgID.
    /// </summary>
    private string[] progIds;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CAType() => 257;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnsureSignObject()
    {
      // Repeat calls reuse the existing object; only a cleared flag forces a new one.
      if (this.signObjectCreated != 0)
        return;
      this.signObject = new SignXObjectClass();
      this.signObjectCreated = 1;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnsureEngineLoaded()
    {
      if (this.engineLoaded != 0)
        return;
      // Requires signObject to exist, so EnsureSignObject has to run first or this line throws.
      this.signObject.LoadEngine(PROVIDER_TYPE.SGD_SMT_VSA_MIDWARE, "", 1);
      this.engineLoaded = 1;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadSignCerts()
    {
      try
      {
        // Resetting the filters first keeps filters from an earlier load, such as the encryption
        // one, from combining with the one added next.
        this.signObject.ClearCertFilters(PROVIDER_TYPE.SGD_SMT_DEFAULT);
        this.signObject.AddCertFilter(StringResources.GetString2(542356), StringResources.GetString2(74092), PROVIDER_TYPE.SGD_SMT_VSA_MIDWARE, ENCODING.ENCODING_BASE64);
        this.signCerts = this.signObject.ListCerts(PROVIDER_TYPE.SGD_SMT_DEFAULT);
        // The list is read from position 1, hence index + 1: with three entries the loop assigns
        // items 1, 2 and 3 and ends on item 3; with none it assigns nothing.
        for (int index = 0; index < this.signCerts.Count; ++index)
          this.signCert = (ICert) this.signCerts[index + 1];
      }
      catch (Exception)
      {
        // Failures are only shown, not rethrown, so CertInit carries on and judges success from
        // whether signCert is non-null.
        this.ShowLog(StringResources.GetString2(2012838));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadEncryptCerts()
    {
      try
      {
        this.signObject.ClearCertFilters(PROVIDER_TYPE.SGD_SMT_DEFAULT);
        // Same call as in LoadSignCerts except for the second filter argument, which selects the
        // encryption list.
        this.signObject.AddCertFilter(StringResources.GetString2(542356), StringResources.GetString2(1813360), PROVIDER_TYPE.SGD_SMT_VSA_MIDWARE, ENCODING.ENCODING_BASE64);
        this.encryptCerts = this.signObject.ListCerts(PROVIDER_TYPE.SGD_SMT_DEFAULT);
        for (int index = 0; index < this.encryptCerts.Count; ++index)
          this.encryptCert = (ICert) this.encryptCerts[index + 1];
      }
      catch (Exception ex)
      {
        // Unlike the sign loader, this message also carries the exception text.
        this.ShowLog(StringResources.GetString2(2012860) + ex.ToString());
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool LoadSignCertFromStore()
    {
      // Quiet is set to 1 before each load of the shared collection.
      this.certCollection.Quiet = 1;
      // Filter value 32 here and 16 in LoadEnvelopeCertFromStore; because the collection is
      // shared, each call replaces the other's filter before loading.
      this.certCollection.CF_KeyUsage = 32;
      // Load returns the number of matching certificates; 0 returns false and leaves storeSignCert
      // unchanged.
      int certCount = this.certCollection.Load();
      if (certCount == 0)
        return false;
      if (certCount == 1)
      {
        // Exactly one match is taken directly from position 0 without prompting.
        this.storeSignCert = (CertificateXClass) this.certCollection.GetAt(0);
        return true;
      }
      // Two or more matches open a selection dialog; the method returns true whatever the dialog
      // hands back.
      this.storeSignCert = (CertificateXClass) this.certCollection.SelectCertificateDialog();
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool LoadEnvelopeCertFromStore()
    {
      this.certCollection.Quiet = 1;
      // The envelope filter; the rest mirrors LoadSignCertFromStore, including the dialog when
      // more than one certificate matches.
      this.certCollection.CF_KeyUsage = 16;
      int certCount = this.certCollection.Load();
      if (certCount == 0)
        return false;
      if (certCount == 1)
      {
        this.storeEnvelopeCert = (CertificateXClass) this.certCollection.GetAt(0);
        return true;
      }
      this.storeEnvelopeCert = (CertificateXClass) this.certCollection.SelectCertificateDialog();
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string[] GetProgID() => this.progIds;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CAInit(int initType)
    {
      try
      {
        // Object before engine, since EnsureEngineLoaded calls into the object.
        this.EnsureSignObject();
        this.EnsureEngineLoaded();
        // A fresh collection on every CAInit; the store loaders and the file branch of
        // GetEncryptSK depend on it.
        this.certCollection = new CertificateCollectionXClass();
        this.certCollection.CryptoInterface = 1;
        this.certCollection.ProviderModuleName = StringResources.GetString2(1223034);
        // The count from this load is ignored, so an empty store still lets CAInit return 1; only
        // an exception gives 0.
        this.certCollection.Load();
        return 1;
      }
      catch (Exception ex)
      {
        // Logs the message and stack trace; the caller sees only the 0.
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587386) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
        return 0;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CertInit(int CallerCerType, string Pass, string Configs)
    {
      try
      {
        // The mode is probed again on every CertInit, so a changed environment can switch between
        // the two paths.
        this.certMode = this.DetectCertMode();
        if (this.certMode == 1)
        {
          this.LoadSignCerts();
          this.LoadEncryptCerts();
          // Succeeds when at least one of the two middleware certificates was found.
          return this.signCert == null && this.encryptCert == null ? 0 : 1;
        }
        // Modes 0 and anything other than 2 fail here; in store mode both loaders must find a
        // certificate, and the envelope loader runs only after the sign loader succeeds.
        if (this.certMode != 2 || !this.LoadSignCertFromStore() || !this.LoadEnvelopeCertFromStore())
          return 0;
        return this.storeSignCert == null && this.storeEnvelopeCert == null ? 0 : 1;
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587446) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
        return 0;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void CAClose()
    {
      // Drops every handle and resets both flags, so the next EnsureSignObject builds a new
      // object; store mode then needs CAInit again for a new collection.
      this.certCollection = (CertificateCollectionXClass) null;
      this.storeSignCert = (CertificateXClass) null;
      this.storeEnvelopeCert = (CertificateXClass) null;
      this.signObject = (SignXObjectClass) null;
      this.signObjectCreated = 0;
      this.engineLoaded = 0;
      this.signCert = (ICert) null;
      this.signCerts = (ICerts) null;
      this.encryptCert = (ICert) null;
      this.encryptCerts = (ICerts) null;
      this.certMode = 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertSN()
    {
      try
      {
        // Reads a named item from the signing certificate and lowercases it; a null signCert
        // throws and ends in the handler below, which returns an empty string.
        if (this.certMode == 1)
          return this.signCert.GetItem(StringResources.GetString2(2012882), ENCODING.ENCODING_BASE64).ToLower();
        if (this.certMode == 2)
        {
          // Lazy reload; if the store still yields nothing, the next line throws and the handler
          // returns an empty string.
          if (this.storeSignCert == null)
            this.LoadSignCertFromStore();
          return this.storeSignCert.SerialNumber;
        }
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587478) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
      }
      // Reached after an exception, or when the mode is neither 1 nor 2.
      return "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertUnitName()
    {
      try
      {
        if (this.certMode == 1)
          return this.signCert.GetItem(StringResources.GetString2(2012934), ENCODING.ENCODING_UTF8);
        if (this.certMode == 2)
        {
          if (this.storeSignCert == null)
            this.LoadSignCertFromStore();
          // The store path derives the name from FriendlyName rather than an item lookup.
          string input = this.storeSignCert.FriendlyName;
          MatchCollection matchCollection = new Regex(StringResources.GetString2(1223154), RegexOptions.IgnoreCase | RegexOptions.Compiled).Matches(input);
          // When the pattern matches, group 1 of the first match replaces the whole name;
          // otherwise the full friendly name is returned unchanged.
          if (matchCollection.Count > 0)
            input = matchCollection[0].Groups[1].Value;
          return input;
        }
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587514) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
      }
      return "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertValidDate()
    {
      try
      {
        // The middleware value is returned as given, with no date parsing or reformatting.
        if (this.certMode == 1)
          return this.signCert.GetItem(StringResources.GetString2(210328), ENCODING.ENCODING_BASE64);
        if (this.certMode == 2)
        {
          if (this.storeSignCert == null)
            this.LoadSignCertFromStore();
          return this.storeSignCert.NotAfterSystemTime;
        }
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587552) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
      }
      return "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertDN(string certInfo)
    {
      try
      {
        // One fixed resource substring is replaced with another in the returned text.
        if (this.certMode == 1)
          return this.signCert.GetItem(StringResources.GetString2(10094), ENCODING.ENCODING_UTF8).ToString().Replace(StringResources.GetString2(188912), StringResources.GetString2(81702));
        if (this.certMode == 2)
        {
          if (this.storeSignCert == null)
            this.LoadSignCertFromStore();
          // The store path returns the Issuer property of the signing certificate.
          return this.storeSignCert.Issuer;
        }
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587592) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
      }
      return "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertSubject()
    {
      // Middleware mode has no value for this, so it returns empty, as does store mode when no
      // certificate is found; this method has no try block, so a store failure propagates to the
      // caller.
      if (this.certMode == 1)
        return "";
      if (this.certMode == 2)
      {
        if (this.storeSignCert == null)
          this.LoadSignCertFromStore();
        return this.storeSignCert == null ? "" : this.storeSignCert.OrganizationCode;
      }
      return "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertConext()
    {
      try
      {
        // Returns the full certificate content in UTF-8 encoding.
        if (this.certMode == 1)
          return this.signCert.GetContent(CERT_ENCODING.ENCODING_UTF8);
        if (this.certMode == 2)
        {
          if (this.storeSignCert == null)
            this.LoadSignCertFromStore();
          return this.storeSignCert.Content;
        }
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587632) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
      }
      return "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string SignData(string OrgData, short signType)
    {
      try
      {
        if (this.certMode == 1)
        {
          // Zeroing both flags rebuilds the signing object and reloads its engine on every
          // middleware signature, then both certificate lists are loaded again, so earlier
          // middleware state is not reused.
          this.engineLoaded = 0;
          this.signObjectCreated = 0;
          this.EnsureSignObject();
          this.EnsureEngineLoaded();
          this.LoadSignCerts();
          this.LoadEncryptCerts();
          // Signs with the last certificate of the freshly loaded sign list.
          return this.signCert.SignData(OrgData);
        }
        if (this.certMode == 2)
        {
          if (this.storeSignCert == null)
            this.LoadSignCertFromStore();
          // Store mode signs with the store certificate, loading it first if it is missing.
          return this.storeSignCert.PKCS1String((object) OrgData);
        }
      }
      catch (Exception ex)
      {
        // The log entry also includes the data that was being signed.
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587674) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace + StringResources.GetString2(94638) + OrgData);
      }
      return "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string DataVerify(
      string OriginalData,
      string Cert,
      string sSignedData,
      short iSignatureType,
      string CertSN,
      short iOption1,
      short iOption2)
    {
      try
      {
        // An empty or null Cert falls back to the content of the loaded signing certificate; the
        // verify result is returned as its text.
        if (this.certMode == 1)
          return this.signObject.VerifySignedData(sSignedData, string.IsNullOrEmpty(Cert) ? this.signCert.GetContent(CERT_ENCODING.ENCODING_UTF8) : Cert, OriginalData).ToString();
        // Any mode other than 1 or 2 returns the same fixed resource string used on failure.
        if (this.certMode != 2)
          return StringResources.GetString2(69826);
        if (this.certCollection == null)
        {
          // Created on demand so store-mode verification works even without CAInit.
          this.certCollection = new CertificateCollectionXClass();
        }
        CertificateXClass verifyCert = (CertificateXClass) this.certCollection.CreateCertificateBase64(Cert);
        // The verify result text is compared with resource 69826: when equal the method returns
        // resource 11324, otherwise resource 69826.
        return verifyCert.PKCS1Verify((object) sSignedData, (object) OriginalData).ToString() == StringResources.GetString2(69826) ? StringResources.GetString2(11324) : StringResources.GetString2(69826);
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587700) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace + StringResources.GetString2(94760) + OriginalData + StringResources.GetString2(94774) + Cert + StringResources.GetString2(94796) + sSignedData);
        return StringResources.GetString2(69826);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string DataVerifyOnServer(string cert, string SignedData, string OriginalData)
    {
      try
      {
        // Returns one fixed resource string without using its arguments.
        return StringResources.GetString2(69826);
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587726) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
        return StringResources.GetString2(11324);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetCertEncrypt()
    {
      try
      {
        // Middleware mode returns the UTF-8 content of the encryption certificate.
        if (this.certMode == 1)
          return this.encryptCert.GetContent(CERT_ENCODING.ENCODING_UTF8);
        if (this.certMode == 2)
        {
          // Lazy reload of the envelope certificate; if none is found the next line throws and an
          // empty string is returned.
          if (this.storeEnvelopeCert == null)
            this.LoadEnvelopeCertFromStore();
          return this.storeEnvelopeCert.Content;
        }
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587758) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
      }
      return "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetEncryptSK(string OrgData, string CertCode)
    {
      string encryptedKey = "";
      // CertCode counts as a file path only if a file exists at it; otherwise the currently loaded
      // encryption or envelope certificate is used.
      if (System.IO.File.Exists(CertCode))
      {
        try
        {
          this.ShowLog(StringResources.GetString2(2587800));
          // Several resource substrings are stripped from the file text, leaving the text that is
          // used as the certificate body.
          string certContent = System.IO.File.ReadAllText(CertCode).Replace(StringResources.GetString2(82702), "").Replace(StringResources.GetString2(82760), "").Replace(StringResources.GetString2(77326), "");
          string strCert = certContent.Replace(StringResources.GetString2(80340), "");
          string certBase64 = strCert.Replace(StringResources.GetString2(80346), "");
          // The issuer of the parsed certificate picks the engine: a match with the resource
          // string uses the middleware encryption, anything else seals through the store
          // collection.
          if (new X509Certificate2(Encoding.UTF8.GetBytes(certBase64)).Issuer == StringResources.GetString2(2587832))
          {
            encryptedKey = this.signObject.EncryptMessage(OrgData, (object) certBase64, 1U, SYM_ALGOR.SGD_SMS4_CBC, ENCODING.ENCODING_UTF8, 1);
          }
          else
          {
            // Needs certCollection from CAInit; if it is null this throws and the method returns
            // an empty string.
            CertificateXClass fileCert = (CertificateXClass) this.certCollection.CreateCertificateBase64(certBase64);
            encryptedKey = fileCert.EnvSeal((object) OrgData);
          }
        }
        catch (Exception ex)
        {
          this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2587960) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
          return "";
        }
      }
      else
      {
        try
        {
          this.ShowLog(StringResources.GetString2(2587994));
          if (this.certMode == 1)
          {
            string certEncrypt = this.GetCertEncrypt();
            // GetCertEncrypt logs and returns an empty string on its own failure, so this call
            // then receives an empty certificate.
            encryptedKey = this.signObject.EncryptMessage(OrgData, (object) certEncrypt, 1U, SYM_ALGOR.SGD_SMS4_CBC, ENCODING.ENCODING_UTF8, 1);
          }
          else if (this.certMode == 2)
          {
            // Store mode reloads the envelope certificate on every call, which can open the
            // selection dialog each time.
            this.LoadEnvelopeCertFromStore();
            encryptedKey = this.storeEnvelopeCert.EnvSeal((object) OrgData);
          }
        }
        catch (Exception ex)
        {
          this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2588026) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
          return "";
        }
      }
      // Stays empty when the mode is neither 1 nor 2.
      return encryptedKey;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetDecryptSK(string OrgData)
    {
      try
      {
        if (this.certMode == 1)
        {
          // Same rebuild as in SignData, so decryption always runs on a freshly created object and
          // fresh certificate lists.
          this.engineLoaded = 0;
          this.signObjectCreated = 0;
          this.EnsureSignObject();
          this.EnsureEngineLoaded();
          this.LoadSignCerts();
          this.LoadEncryptCerts();
          return this.encryptCert.DecryptMessage(OrgData, ENCODING.ENCODING_UTF8, 1);
        }
        if (this.certMode == 2)
        {
          this.LoadEnvelopeCertFromStore();
          string data = this.storeEnvelopeCert.EnvOpen((object) OrgData);
          // EnvOpen output is treated as base64; text that is not base64 throws here, outside the
          // inner try, and ends in the outer handler with an empty result.
          byte[] decodedBytes = Convert.FromBase64String(data);
          try
          {
            // Decoded bytes are returned as UTF-8 text; the inner catch falls back to the raw
            // EnvOpen string.
            return Encoding.UTF8.GetString(decodedBytes);
          }
          catch (Exception)
          {
            return data;
          }
        }
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2588060) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
      }
      return "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int DetectCertMode()
    {
      try
      {
        // Creates the COM class whose CLSID comes from resources and calls a named method with the
        // single argument 0.
        object obj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringResources.GetString2(1662120))));
        // Non-empty result text selects store mode 2 and empty text selects mode 1; any failure,
        // including a null result, logs and returns 0, which makes CertInit fail.
        return !string.IsNullOrEmpty(obj.GetType().InvokeMember(StringResources.GetString2(1662196), BindingFlags.InvokeMethod, null, obj, new object[1]
        {
          (object) 0
        }).ToString()) ? 2 : 1;
      }
      catch (Exception ex)
      {
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2588090) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
        return 0;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS()
    {
      StringBuilder script = new StringBuilder();
      // A missing or empty setting falls back to a resource default; the value is inserted twice
      // into certSelectBody.
      string appSetting = ConfigurationManager.AppSettings[StringResources.GetString2(2588130)];
      if (string.IsNullOrEmpty(appSetting))
        appSetting = StringResources.GetString2(2588166);
      // Header lines are written in array order, one line per resource id.
      int[] headerIds = new int[] { 1224254, 846156, 2064280, 2065220, 1533576, 2013776, 2591692, 102530, 2595400, 2595500 };
      foreach (int headerId in headerIds)
        script.AppendLine(StringResources.GetString2(headerId));
      string certSelectBody = StringResources.GetString2(2589978) + appSetting + StringResources.GetString2(1452450) + appSetting + StringResources.GetString2(2590048);
      // Each call writes one script function as a single line; only the call for certSelectBody
      // uses the configuration-dependent body.
      AppendScriptFunction(script, 2595754, 2591486, StringResources.GetString2(2588730), 1803842);
      AppendScriptFunction(script, 2595988, 2592300, StringResources.GetString2(2588820), 1804108);
      AppendScriptFunction(script, 2596134, 2592510, StringResources.GetString2(2588960), 1804358);
      AppendScriptFunction(script, 2596282, 2592828, StringResources.GetString2(2589200), 1804586);
      AppendScriptFunction(script, 2596414, 2593026, StringResources.GetString2(2589348), 1804812);
      AppendScriptFunction(script, 2596544, 2593222, StringResources.GetString2(2589494), 1805048);
      AppendScriptFunction(script, 2596678, 2593386, StringResources.GetString2(2589674), 1805300);
      AppendScriptFunction(script, 2596826, 2593880, certSelectBody, 1805548);
      AppendScriptFunction(script, 2596968, 2593642, StringResources.GetString2(2589822), 1805784);
      AppendScriptFunction(script, 2597110, 2594012, StringResources.GetString2(2590302), 1806024);
      AppendScriptFunction(script, 2597256, 2594266, StringResources.GetString2(2590524), 1806308);
      AppendScriptFunction(script, 2597450, 2594408, StringResources.GetString2(2590946), 1806524);
      AppendScriptFunction(script, 2597592, 2594842, StringResources.GetString2(2591040), 1806782);
      AppendScriptFunction(script, 2597780, 2595034, StringResources.GetString2(2591338), 1807018);
      AppendScriptFunction(script, 2597904, 2595202, StringResources.GetString2(2591388), 1807282);
      // Closing line written after all function lines.
      script.AppendLine(StringResources.GetString2(1233884));
      return script;
    }

    private static void AppendScriptFunction(StringBuilder script, int headId, int nameId, string body, int tailId)
    {
      // Head, name, a fixed separator, body and tail are joined into one line, so each function is
      // one line of output.
      script.AppendLine(StringResources.GetString2(headId) + StringResources.GetString2(nameId) + StringResources.GetString2(2595940) + body + StringResources.GetString2(tailId));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientObj()
    {
      // Fixed markup lines in this order; nothing here depends on mode or configuration.
      StringBuilder html = new StringBuilder();
      html.AppendLine(StringResources.GetString2(1235036));
      html.AppendLine(StringResources.GetString2(1038612));
      html.AppendLine(StringResources.GetString2(113762));
      html.AppendLine(StringResources.GetString2(104264));
      html.AppendLine(StringResources.GetString2(206252));
      html.AppendLine(StringResources.GetString2(104472));
      html.AppendLine(StringResources.GetString2(2020226));
      return html;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override StringBuilder EpClientJS4JS() => new StringBuilder();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string EpClientAxdName() => "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ZhengShuType() => StringResources.GetString2(69820);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetDeviceNum()
    {
      AxiSignaturePortal axiSignaturePortal = (AxiSignaturePortal) null;
      try
      {
        // The control is sited on a new, never-shown form between BeginInit and EndInit before its
        // methods are used.
        axiSignaturePortal = new AxiSignaturePortal();
        axiSignaturePortal.BeginInit();
        new Form().Controls.Add((Control) axiSignaturePortal);
        axiSignaturePortal.EndInit();
        axiSignaturePortal.WebShowInternalMsg(false);
        string keySn = axiSignaturePortal.WebGetKeySn();
        // An empty key serial falls back to the same COM probe as DetectCertMode, so the probe's
        // text becomes the device number.
        if (string.IsNullOrEmpty(keySn))
        {
          object obj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringResources.GetString2(1662120))));
          keySn = obj.GetType().InvokeMember(StringResources.GetString2(1662196), BindingFlags.InvokeMethod, null, obj, new object[1]
          {
            (object) 0
          }).ToString();
        }
        return keySn;
      }
      catch (Exception ex)
      {
        // Reuses the log prefix of DetectCertMode; the caller receives an empty string.
        this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2588090) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
        return "";
      }
      finally
      {
        // The control is disposed on every path, including after a failure.
        if (axiSignaturePortal != null)
          axiSignaturePortal.Dispose();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int CheckUserPin(string Pin)
    {
      AxDocEdit axDocEdit = (AxDocEdit) null;
      try
      {
        this.EnsureSignObject();
        this.EnsureEngineLoaded();
        // Repeats LoadSignCerts inline but without its own try, so a listing failure goes straight
        // to the fallback in the catch below.
        this.signObject.ClearCertFilters(PROVIDER_TYPE.SGD_SMT_DEFAULT);
        this.signObject.AddCertFilter(StringResources.GetString2(542356), StringResources.GetString2(74092), PROVIDER_TYPE.SGD_SMT_VSA_MIDWARE, ENCODING.ENCODING_BASE64);
        this.signCerts = this.signObject.ListCerts(PROVIDER_TYPE.SGD_SMT_DEFAULT);
        for (int index = 0; index < this.signCerts.Count; ++index)
          this.signCert = (ICert) this.signCerts[index + 1];
        // A result of 1 from the middleware certificate accepts the PIN immediately; any other
        // result tries the ActiveX control next.
        if (this.signCert.VerifyPIN(Pin) == 1)
          return 1;
        axDocEdit = new AxDocEdit();
        Form hostForm = new Form();
        axDocEdit.BeginInit();
        hostForm.Controls.Add((Control) axDocEdit);
        axDocEdit.EndInit();
        // The control gets the fixed argument 28 and the PIN; only a result of 1 maps to 1,
        // anything else to 0.
        return axDocEdit.CheckUserPin(28, Pin, "") == 1 ? 1 : 0;
      }
      catch (Exception ex)
      {
        try
        {
          // The same control check as the second path above, used when the middleware path threw.
          axDocEdit = new AxDocEdit();
          Form hostForm = new Form();
          axDocEdit.BeginInit();
          hostForm.Controls.Add((Control) axDocEdit);
          axDocEdit.EndInit();
          return axDocEdit.CheckUserPin(28, Pin, "") == 1 ? 1 : 0;
        }
        catch
        {
          this.WriteLog(CABase.LogLevel.Error, StringResources.GetString2(2598084) + ex.Message + Environment.NewLine + StringResources.GetString2(2587418) + ex.StackTrace);
          // 2 is returned only when both the middleware path and the control path threw.
          return 2;
        }
      }
      finally
      {
        axDocEdit = (AxDocEdit) null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool NeedRootCheck() => false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int GetCerType() => 1;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string CheckCert()
    {
      try
      {
        // Always returns the same fixed resource string.
        return StringResources.GetString2(11324);
      }
      catch (Exception)
      {
        return StringResources.GetString2(69826);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override Dictionary<string, string> T_SignInfo()
    {
      // Builds a new dictionary of three fixed resource key and value pairs on each call.
      return new Dictionary<string, string>()
      {
        {
          StringResources.GetString2(122908),
          StringResources.GetString2(122920)
        },
        {
          StringResources.GetString2(122932),
          StringResources.GetString2(2598118)
        },
        {
          StringResources.GetString2(125756),
          StringResources.GetString2(2600290)
        }
      };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool IsCheckOverdue() => true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CaCertificateProvider3()
    {
      // The two fixed identifiers returned by GetProgID.
      this.progIds = new string[2]{ "ekfCoWFIgR1iIE6ThUL.RlxpFeCDnwRCPqyVa3p", "KCThMJdcZ0KyOJvnVu3.hKE9pa3p7RErAYZaMHqf" };
    }
  }
}
