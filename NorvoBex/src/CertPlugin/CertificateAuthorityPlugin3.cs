/*
 * Wraps a COM certificate collection as a certificate-authority plugin. CAInit creates the
 * collection, and CertInit then loads a signing certificate followed by an encryption certificate.
 * Each one is filtered by key usage and taken directly when only one matches, or picked through
 * the library's selection dialog when several do. Signing, certificate queries and the key
 * operations reuse those cached certificates, loading them on demand. CAClose drops all three
 * objects, so CAInit must run again before any load. Failures are logged through ShowLog and
 * turned into 0, an empty string or a fixed table string instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CaContracts;
using EpCertToolLib;

namespace CertPlugin
{
  internal class CertificateAuthorityPlugin3 : NorvoBex.CommonCA
  {
    /// <summary>
    /// Set only by LoadSignCertificate and read by every certificate query and by SignData; null
    /// until a load succeeds or after CAClose.
    /// </summary>
    private CertificateX signCertificate;
    private CertificateX encryptCertificate;
    /// <summary>
    /// Shared by both load methods, each of which rewrites its filter before calling Load, so its
    /// settings always reflect the most recent load.
    /// </summary>
    private CertificateCollectionX certificateCollection;
    private string[] progIds;

    public override int CAType() => 256;

    /// <summary>
    /// The argument is unused. Returns 1 once the COM collection is created, and 0 after logging
    /// when creation throws.
    /// </summary>
    public override int CAInit(int d)
    {
      try
      {
        this.certificateCollection = (CertificateCollectionX) new CertificateCollectionXClass();
        return 1;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3399238) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return 0;
      }
    }

    public override string[] GetProgID() => this.progIds;

    public override void CAClose()
    {
      this.certificateCollection = (CertificateCollectionX) null;
      this.signCertificate = (CertificateX) null;
      this.encryptCertificate = (CertificateX) null;
    }

    public override string GetIssuer()
    {
      // An app setting, when present and non-empty, overrides the fallback table string.
      string issuer = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3399298)];
      if (string.IsNullOrEmpty(issuer))
        issuer = StringTable.StringTable.GetString2(3399326);
      return issuer;
    }

    /// <summary>
    /// Returns false when nothing matches or anything throws, including when the collection is null
    /// before CAInit; the exception is discarded without logging. A zero count leaves any earlier
    /// signCertificate in place.
    /// </summary>
    public bool LoadSignCertificate()
    {
      try
      {
        // This filter value is the only difference from LoadEncryptCertificate, which uses 16.
        // Quiet and DEBUG are reset on every call because the collection object is shared.
        this.certificateCollection.CF_KeyUsage = (short) 32;
        this.certificateCollection.Quiet = (short) 0;
        this.certificateCollection.DEBUG = (short) 0;
        int certCount = (int) this.certificateCollection.Load();
        if (certCount == 0)
          return false;
        // With exactly one match no dialog is shown; with two or more, whatever
        // SelectCertificateDialog returns is stored as is.
        if (certCount == 1)
        {
          this.signCertificate = this.certificateCollection.GetAt((short) 0);
          return true;
        }
        this.signCertificate = this.certificateCollection.SelectCertificateDialog();
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Mirror of LoadSignCertificate with a different key-usage filter, storing into
    /// encryptCertificate and keeping the earlier value when nothing matches.
    /// </summary>
    public bool LoadEncryptCertificate()
    {
      try
      {
        this.certificateCollection.CF_KeyUsage = (short) 16;
        this.certificateCollection.Quiet = (short) 0;
        this.certificateCollection.DEBUG = (short) 0;
        int certCount = (int) this.certificateCollection.Load();
        if (certCount == 0)
          return false;
        if (certCount == 1)
        {
          this.encryptCertificate = this.certificateCollection.GetAt((short) 0);
          return true;
        }
        this.encryptCertificate = this.certificateCollection.SelectCertificateDialog();
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    public override int CertInit(int d, string e, string i)
    {
      try
      {
        // The && short-circuits, so when no signing certificate loads, the encryption load and its
        // possible dialog never run. The result is 1 only when both loads succeed; the three
        // arguments are unused.
        return this.LoadSignCertificate() && this.LoadEncryptCertificate() ? 1 : 0;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3400898) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return 0;
      }
    }

    public override string GetCertSN()
    {
      try
      {
        // If the lazy load finds nothing, the field stays null, the property access throws, and
        // the catch logs and returns an empty string.
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        return this.signCertificate.SerialNumber;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3400930) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return "";
      }
    }

    public override string GetCertUnitName()
    {
      try
      {
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        return this.signCertificate.FriendlyName;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3400968) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return "";
      }
    }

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
        this.ShowLog(StringTable.StringTable.GetString2(3400968) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// The argument is ignored, and the value comes from the signing certificate's Issuer property.
    /// </summary>
    public override string GetCertDN(string d)
    {
      try
      {
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        return this.signCertificate.Issuer;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3400968) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return "";
      }
    }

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
        this.ShowLog(StringTable.StringTable.GetString2(3401008) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// The second argument is unused. On failure the log line includes the input data d.
    /// </summary>
    public override string SignData(string d, short e)
    {
      try
      {
        if (this.signCertificate == null)
          this.LoadSignCertificate();
        return this.signCertificate.PKCS1String((object) d);
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3401050) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d);
        return "";
      }
    }

    /// <summary>
    /// Only d, e and i are used. e is parsed as a Base64 certificate, and PKCS1Verify receives i
    /// first and d second.
    /// </summary>
    public override string DataVerify(
      string d,
      string e,
      string i,
      short o,
      string p,
      short t,
      short @as)
    {
      try
      {
        // The collection is created when it is null, meaning after CAClose or before CAInit, and
        // the signature is always checked against the supplied Base64 certificate.
        if (this.certificateCollection == null)
        {
          this.certificateCollection = (CertificateCollectionX) new CertificateCollectionXClass();
        }
        CertificateX verifyCertificate = this.certificateCollection.CreateCertificateBase64(e);
        // If the verification result's string equals table entry 69826, entry 11324 is returned;
        // any other result returns 69826. The method therefore yields one of exactly two strings,
        // with exceptions also giving 69826.
        return verifyCertificate.PKCS1Verify((object) i, (object) d).ToString() == StringTable.StringTable.GetString2(69826) ? StringTable.StringTable.GetString2(11324) : StringTable.StringTable.GetString2(69826);
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3401076) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
        return StringTable.StringTable.GetString2(69826);
      }
    }

    /// <summary>
    /// Ignores its arguments and returns the same entry that DataVerify gives for a non-matching
    /// result or an exception.
    /// </summary>
    public override string DataVerifyOnServer(string d, string e, string i)
    {
      return StringTable.StringTable.GetString2(69826);
    }

    public override string GetCertEncrypt()
    {
      try
      {
        // Same lazy pattern as the signing queries, here on encryptCertificate.
        if (this.encryptCertificate == null)
          this.LoadEncryptCertificate();
        return this.encryptCertificate.Content;
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3401102) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return "";
      }
    }

    public override string GetEncryptSK(string d, string e)
    {
      // When the second argument names an existing file, the public key comes from that
      // certificate file instead of the hardware key.
      if (File.Exists(e))
      {
        try
        {
          this.ShowLog(StringTable.StringTable.GetString2(3401144));
          // Five table strings are removed from the file text in two passes before the remainder
          // is parsed as Base64.
          string base64String = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
          string certBase64 = base64String.Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), "");
          // Uses the collection created by CAInit; unlike DataVerify, this branch does not create
          // one when it is null.
          CertificateX fileCertificate = this.certificateCollection.CreateCertificateBase64(certBase64);
          return fileCertificate.PublicEncrypt((object) d);
        }
        catch (Exception ex)
        {
          this.ShowLog(StringTable.StringTable.GetString2(3401176) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
          return "";
        }
      }
      try
      {
        this.ShowLog(StringTable.StringTable.GetString2(3401210));
        // Reloads on every call, so with several matching certificates the dialog reappears each
        // time. If nothing matches, the previously stored encryptCertificate is used.
        this.LoadEncryptCertificate();
        return this.encryptCertificate.PublicEncrypt((object) d);
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3401242) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return "";
      }
    }

    public override string GetDecryptSK(string d)
    {
      try
      {
        // Also reloads each time before PrivateDecrypt, with the same fallback to an earlier
        // certificate when the load finds nothing.
        this.LoadEncryptCertificate();
        return this.encryptCertificate.PrivateDecrypt((object) d);
      }
      catch (Exception ex)
      {
        this.ShowLog(StringTable.StringTable.GetString2(3401276) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3399270) + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Emits a fixed sequence of table lines. The only variable part is the app setting spliced
    /// into one line, which falls back to a table entry when it is missing or empty.
    /// </summary>
    public override StringBuilder EpClientJS()
    {
      StringBuilder sb = new StringBuilder();
      string configValue = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3401306)];
      if (string.IsNullOrEmpty(configValue))
        configValue = StringTable.StringTable.GetString2(2132304);
      sb.AppendLine(StringTable.StringTable.GetString2(1224254));
      sb.AppendLine(StringTable.StringTable.GetString2(3401342));
      sb.AppendLine(StringTable.StringTable.GetString2(3402102));
      sb.AppendLine(StringTable.StringTable.GetString2(1345148));
      sb.AppendLine(StringTable.StringTable.GetString2(1345434));
      sb.AppendLine(StringTable.StringTable.GetString2(3402856));
      sb.AppendLine(StringTable.StringTable.GetString2(1346122));
      sb.AppendLine(StringTable.StringTable.GetString2(1346454));
      sb.AppendLine(StringTable.StringTable.GetString2(1346788));
      sb.AppendLine(StringTable.StringTable.GetString2(1347168));
      sb.AppendLine(StringTable.StringTable.GetString2(1347530));
      sb.AppendLine(StringTable.StringTable.GetString2(1534276) + configValue + StringTable.StringTable.GetString2(3403202));
      sb.AppendLine(StringTable.StringTable.GetString2(1348160));
      sb.AppendLine(StringTable.StringTable.GetString2(1348578));
      sb.AppendLine(StringTable.StringTable.GetString2(1349220));
      sb.AppendLine(StringTable.StringTable.GetString2(3403738));
      sb.AppendLine(StringTable.StringTable.GetString2(1035426));
      sb.AppendLine(StringTable.StringTable.GetString2(1233652));
      return sb;
    }

    /// <summary>
    /// Four fixed table lines with no configuration input.
    /// </summary>
    public override StringBuilder EpClientObj()
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(StringTable.StringTable.GetString2(1350012));
      sb.AppendLine(StringTable.StringTable.GetString2(1038612));
      sb.AppendLine(StringTable.StringTable.GetString2(3404090));
      sb.AppendLine(StringTable.StringTable.GetString2(2575220));
      return sb;
    }

    /// <summary>
    /// This plugin returns an empty script fragment and an empty control name.
    /// </summary>
    public override StringBuilder EpClientJS4JS() => new StringBuilder();

    public override string EpClientAxdName() => "";

    public override string ZhengShuType() => StringTable.StringTable.GetString2(69820);

    /// <summary>
    /// Hosts the ActiveX control in a Form that is never shown. BeginInit, adding it to Controls
    /// and then EndInit is what lets the control initialise before CheckUserPin is called.
    /// </summary>
    public override int CheckUserPin(string d)
    {
      AxIWEBOALib.AxDocEdit axDocEdit = (AxIWEBOALib.AxDocEdit) null;
      Form form = (Form) null;
      try
      {
        axDocEdit = new AxIWEBOALib.AxDocEdit();
        form = new Form();
        axDocEdit.BeginInit();
        form.Controls.Add((Control) axDocEdit);
        axDocEdit.EndInit();
        // A result of 1 is returned at once. A result of 0 triggers a second check with mode 28,
        // whose result is returned unchanged, and any other value passes straight through.
        int pinResult = axDocEdit.CheckUserPin((short) 36, d, "");
        if (pinResult == 1)
          return 1;
        if (pinResult == 0)
        {
          return axDocEdit.CheckUserPin((short) 28, d, "");
        }
        return pinResult;
      }
      catch (Exception ex)
      {
        // Any exception, including failure to create the control, maps to 2, distinct from the
        // control's own 0 and 1 results.
        return 2;
      }
      finally
      {
        // Runs on every return path, including the early ones, so the form and control are
        // released after each check.
        form?.Close();
        axDocEdit?.Dispose();
      }
    }

    public override string GetDeviceNum() => "";

    public override int GetCerType() => 1;

    /// <summary>
    /// Builds three fixed key/value pairs from the string table. Dictionary.Add throws on a
    /// repeated key, so the three keys must stay distinct.
    /// </summary>
    public override Dictionary<string, string> T_SignInfo()
    {
      Dictionary<string, string> signInfo = new Dictionary<string, string>();
      signInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
      signInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1350574));
      signInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1353322));
      return signInfo;
    }

    public CertificateAuthorityPlugin3()
    {
      // GetProgID returns this array, two empty strings, unchanged.
      this.progIds = new string[2]{"", ""};
    }
  }
}
