/*
 * Wraps a COM certificate component behind the CertComAdapter contract, creating the object from a
 * class ID held in the string table and calling its methods by name through late binding. CAInit
 * creates the object and sends it an issuer filter. CertInit then reads a context from it, and the
 * query, sign, verify and encrypt methods all call the same shared object. The issuer list from
 * GetIssuer becomes a Base64 XML filter in two places: SetIssuerFilter passes it to the COM
 * object, and EpClientJS writes it into script text. Each method that calls the COM object catches
 * its own exceptions and returns an empty string, zero or a fixed string-table value instead of
 * throwing. Only CAInit and DataVerifyOnServer create the object, and CAClose drops it.
 */
using System;
using AxIWEBOALib;

namespace CaCertAdapter;

/// <summary>
/// Every certificate operation is a late-bound InvokeMember call on one shared COM object, with the
/// method name taken from the string table.
/// </summary>
internal class CertProvider3 : CaComBridge.CertComAdapter
{
    /// <summary>
    /// Holds the text read by LoadCertContext. The constructor and a successful SetIssuerFilter
    /// reset it to empty, and CertInit treats empty as no context.
    /// </summary>
    private string certContext;

    /// <summary>
    /// Stays null until CAInit or DataVerifyOnServer creates it, and becomes null again after
    /// CAClose. A call on null throws NullReferenceException, which each method's catch handles.
    /// </summary>
    private object certComObject;

    public override int CAType()
    {
        return 107;
    }

    public override string GetIssuer()
    {
        // Reads the issuer list from app settings and falls back to a string-table default when
        // the setting is missing or empty. Callers split the result on ';', so one setting can
        // name several issuers.
        var appSetting = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1025770)];
        if (string.IsNullOrEmpty(appSetting))
        {
            appSetting = StringTable.StringTable.GetString2(1025790);
        }

        return appSetting;
    }

    /// <summary>
    /// Returns 1 only when the COM object is created and SetIssuerFilter succeeds. A failed
    /// creation is logged and gives 0. A failed filter also gives 0, but the object stays assigned.
    /// </summary>
    public override int CAInit(int type)
    {
        try
        {
            // If the class registered under this GUID cannot be created, Activator.CreateInstance
            // throws and the catch below logs it.
            var typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
            certComObject = Activator.CreateInstance(typeFromCLSID);
            if (SetIssuerFilter())
            {
                return 1;
            }

            return 0;
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028234) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return 0;
        }
    }

    public override void CAClose()
    {
        // Only drops the reference, with no explicit COM release. Later calls that use
        // certComObject fail into their catch blocks, except DataVerifyOnServer, which creates a
        // new object.
        certComObject = null;
    }

    /// <summary>
    /// Builds an XML list with one entry per issuer, each holding the issuer text and a fixed
    /// status value. It encodes the list and converts it to Base64, passes it to the COM object
    /// with a second argument of 0, and then makes one configuration call. Any exception is shown
    /// and gives false.
    /// </summary>
    private bool SetIssuerFilter()
    {
        try
        {
            // Split keeps empty segments. Example: "A;B" gives two entries, and "A;B;" gives
            // three, the last with empty text.
            var issuers = GetIssuer()
                .Split(new char[1] { ';' });
            var issuerListDoc = new System.Xml.XmlDocument();
            var certListElement = issuerListDoc.CreateElement(StringTable.StringTable.GetString2(1028294));
            issuerListDoc.AppendChild(certListElement);
            for (int i = 0; i < issuers.Length; i++)
            {
                var certElement = issuerListDoc.CreateElement(StringTable.StringTable.GetString2(1028322));
                certListElement.AppendChild(certElement);
                var idElement = issuerListDoc.CreateElement(StringTable.StringTable.GetString2(1028348));
                idElement.InnerText = issuers[i];
                certElement.AppendChild(idElement);
                var statusElement = issuerListDoc.CreateElement(StringTable.StringTable.GetString2(1028364));
                statusElement.InnerText = StringTable.StringTable.GetString2(69820);
                certElement.AppendChild(statusElement);
            }

            // The encoding name comes from the string table. Encoding.GetEncoding throws for an
            // unknown name, which fails the whole filter.
            var xmlBytes = System.Text.Encoding.GetEncoding(StringTable.StringTable.GetString2(1028376))
                .GetBytes(issuerListDoc.InnerXml.ToString());
            var issuerFilter = Convert.ToBase64String(xmlBytes, 0, xmlBytes.Length);
            var filterResult =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(1028392),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[2]
                    {
                        issuerFilter,
                        0
                    });
            // The text is discarded. Calling ToString makes a null return throw, so it is reported
            // as a failure.
            _ = filterResult.ToString();
            var configResult =
                certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(543636),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new string[1]
                        { StringTable.StringTable.GetString2(550934) });
            _ = configResult.ToString();
            // Clears any earlier context, so CertInit has to read a fresh one after each
            // successful filter.
            certContext = "";
            return true;
        }
        catch (Exception ex)
        {
            ShowLog(StringTable.StringTable.GetString2(1028432) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                    ex.StackTrace);
            return false;
        }
    }

    /// <summary>
    /// Returns 1 when LoadCertContext leaves a non-empty context and 0 when it leaves it empty.
    /// </summary>
    public override int CertInit(int type, string arg1, string arg2)
    {
        try
        {
            LoadCertContext();
            if (certContext == "")
            {
                return 0;
            }

            return 1;
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028464) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return 0;
        }
    }

    /// <summary>
    /// Calls the COM context method with no arguments and stores its text. Any failure, including a
    /// null object or a null result, leaves certContext empty instead of throwing.
    /// </summary>
    private void LoadCertContext()
    {
        try
        {
            var context =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114526),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null);
            certContext = context.ToString();
        }
        catch (Exception)
        {
            certContext = "";
        }
    }

    /// <summary>
    /// Returns the text of a no-argument COM call. Returns an empty string after logging when the
    /// call throws or returns null.
    /// </summary>
    public override string GetCertSN()
    {
        try
        {
            var serialNumber =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114184),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null);
            return serialNumber.ToString();
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028496) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return "";
        }
    }

    /// <summary>
    /// Chooses how to cut a name out of the subject by testing the upper-cased issuer for
    /// string-table markers. The first marker selects the third '@' field. A second marker returns
    /// the whole subject if a third marker is also present, and otherwise extracts one attribute
    /// from another subject form. Any other issuer gives the text before the first comma.
    /// </summary>
    public override string GetCertUnitName()
    {
        try
        {
            var subject =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114266),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null).ToString();
            var issuer =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114308),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null).ToString();
            var unitName = subject;
            if (issuer.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
            {
                // Index 2 needs at least two '@' in the subject. Example: "a@b@c@d" gives "c".
                // With fewer, the exception is caught below and the result is an empty string.
                unitName = subject.Split(new char[1] { '@' })[2];
                return unitName;
            }

            if (issuer.ToUpper().Contains(StringTable.StringTable.GetString2(1028532)))
            {
                if (issuer.ToUpper().Contains(StringTable.StringTable.GetString2(1028544)))
                {
                    unitName = subject;
                    return unitName;
                }

                // Reads the context from the COM object again instead of using certContext. It
                // then requests another subject form, passing that context and the fixed value 2.
                var context =
                    certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114526),
                        System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null).ToString();
                subject = certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(152712),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[2]
                    {
                        context,
                        2
                    }).ToString();
                // Keeps the text from the last occurrence of the marker to the end. If the marker
                // is absent, LastIndexOf returns -1, Substring throws, and the catch returns an
                // empty string.
                unitName = subject.Substring(subject.LastIndexOf(StringTable.StringTable.GetString2(293116)),
                    subject.Length - subject.LastIndexOf(StringTable.StringTable.GetString2(293116)));
                // Cuts at the first comma, and the next line drops the first two characters.
                // Example: a tail "ab Unit, cd" becomes "ab Unit" and then " Unit".
                unitName = unitName.Split(new char[1] { ',' })[0];
                unitName = unitName.Substring(2, unitName.Length - 2);
                // The issuer is passed as the first argument, so TrimUnitName tests its markers
                // against issuer text, not the subject.
                unitName = TrimUnitName(issuer.ToUpper(), unitName);
                return unitName;
            }

            // Returns the whole subject when it contains no comma.
            unitName = subject.Split(new char[1] { ',' })[0];
            return unitName;
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028566) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return "";
        }
    }

    /// <summary>
    /// Tests its first argument for two string-table markers. Only when neither is present do two
    /// regular expressions shorten the name from its end. Any exception returns the name as it
    /// stood before the failing step.
    /// </summary>
    private string TrimUnitName(string subject, string unitName)
    {
        try
        {
            if (!subject.ToUpper().Contains(StringTable.StringTable.GetString2(1028604)) && !subject.ToUpper().Contains(StringTable.StringTable.GetString2(1028616)))
            {
                var match = new System.Text.RegularExpressions.Regex(StringTable.StringTable.GetString2(1028628), System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                    .Match(unitName);
                if (match.Success)
                {
                    // A match removes exactly six characters from the end, whatever the match
                    // covered. Example: "ABCDEFGH" becomes "AB". A name shorter than six throws
                    // and comes back unchanged.
                    unitName = unitName.Substring(0, unitName.Length - 6);
                }

                match = new System.Text.RegularExpressions.Regex(StringTable.StringTable.GetString2(1028650), System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                    .Match(unitName);
                if (match.Success)
                {
                    var matchedText = match.Value;
                    if (!StringTable.StringTable.GetString2(1028706).Equals(matchedText))
                    {
                        // Unless the match equals one string-table value, this removes the match
                        // length plus two more characters from the end. Example: a 10-character
                        // name with a 4-character match keeps its first 4 characters.
                        unitName = unitName.Substring(0, unitName.Length - matchedText.Length - 2);
                    }
                }

                return unitName;
            }

            return unitName;
        }
        catch (Exception)
        {
            return unitName;
        }
    }

    /// <summary>
    /// Returns the COM result text as it is, without parsing it as a date. Returns an empty string
    /// after logging on failure.
    /// </summary>
    public override string GetCertValidDate()
    {
        try
        {
            var validDate =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114398),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null);
            return validDate.ToString();
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028718) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return "";
        }
    }

    /// <summary>
    /// Returns the text of the same COM call that GetCertUnitName uses for its issuer test, made on
    /// the current object.
    /// </summary>
    public override string GetCertDN(string cert)
    {
        try
        {
            var issuer =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114308),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null);
            return issuer.ToString();
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028758) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return "";
        }
    }

    /// <summary>
    /// Asks the COM object every time instead of returning the cached certContext.
    /// </summary>
    public override string GetCertConext()
    {
        try
        {
            var context =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114526),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null);
            return context.ToString();
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028798) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return "";
        }
    }

    /// <summary>
    /// Fetches a fresh context and passes it, with the data and the fixed values 0 and 1, to a COM
    /// method named by the string table. On failure the log line also contains the input data.
    /// </summary>
    public override string SignData(string data, short mode)
    {
        try
        {
            var context =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114526),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null);
            return certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114598),
                System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[4]
                {
                    data,
                    context.ToString(),
                    0,
                    1
                }).ToString();
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028840) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
            return "";
        }
    }

    /// <summary>
    /// Returns one string-table value (index 11324) when the COM check is true. It returns another
    /// (index 69826) when the check is false or anything throws. The log line includes the data,
    /// certificate and signature.
    /// </summary>
    public override string DataVerify(string data, string certData, string signedData, short mode,
        string extra, short flag1, short flag2)
    {
        try
        {
            // Convert.ToBoolean turns null into false and any non-zero number into true, and
            // accepts the strings "True" or "False". Other strings throw and reach the catch.
            if (Convert.ToBoolean(certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[3]
                        { data, signedData, 0 })))
            {
                return StringTable.StringTable.GetString2(11324);
            }

            return StringTable.StringTable.GetString2(69826);
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028866) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certData +
                StringTable.StringTable.GetString2(94796) + signedData);
            return StringTable.StringTable.GetString2(69826);
        }
    }

    /// <summary>
    /// Creates the COM object on demand, so it can run without CAInit. It configures the object
    /// from a server setting and runs a first verification. Only when that result is empty or
    /// differs from the 69826 value does it try a second COM class. It returns the same two values
    /// as DataVerify.
    /// </summary>
    public override string DataVerifyOnServer(string data, string certData, string signedData)
    {
        object secondVerifier = null;
        try
        {
            if (certComObject == null)
            {
                var typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
                certComObject = Activator.CreateInstance(typeFromCLSID);
            }

            var appSetting = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1028892)];
            // Uses the same configuration method as SetIssuerFilter, but passes the server app
            // setting, which may be null.
            certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod,
                null, certComObject, new string[1]
                {
                    appSetting
                });
            var verifyResult = certComObject.GetType().InvokeMember(
                StringTable.StringTable.GetString2(1028922),
                System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[4]
                {
                    data,
                    signedData,
                    certData,
                    0
                });
            // A null result makes ToString throw, which leads to the catch and the 69826 value. A
            // result equal to the 69826 value skips the fallback and returns that value below.
            if (string.IsNullOrEmpty(verifyResult.ToString()) ||
                verifyResult.ToString() != StringTable.StringTable.GetString2(69826))
            {
                // This object is created for this call only, from its own class ID, and its
                // reference is cleared in the finally block.
                secondVerifier = Activator.CreateInstance(
                    Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1028956))));
                // Arguments go in this order: certificate, data, the data's length in UTF-16
                // characters, then signature. A result other than the 11324 value returns the
                // 11324 value. A result equal to it falls through to the 69826 value.
                if (secondVerifier.GetType().InvokeMember(StringTable.StringTable.GetString2(80142),
                        System.Reflection.BindingFlags.InvokeMethod,
                        null, secondVerifier, new object[4]
                        {
                            certData,
                            data,
                            data.Length,
                            signedData
                        }).ToString() != StringTable.StringTable.GetString2(11324))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
            }

            return StringTable.StringTable.GetString2(69826);
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1028866) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return StringTable.StringTable.GetString2(69826);
        }
        finally
        {
            // Only clears the local reference; no explicit COM release is made.
            secondVerifier = null;
        }
    }

    /// <summary>
    /// Returns the text of a no-argument COM call. GetEncryptSK makes the same call when no
    /// certificate file is found.
    /// </summary>
    public override string GetCertEncrypt()
    {
        try
        {
            var encryptCert =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114750),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null);
            return encryptCert.ToString();
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1029032) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return "";
        }
    }

    /// <summary>
    /// If certFile names an existing file, its text minus five string-table substrings is used as
    /// the certificate. Otherwise the certificate comes from the same COM call as GetCertEncrypt.
    /// Both paths pass data, that certificate and 0 to one COM method, and return an empty string
    /// after logging on failure.
    /// </summary>
    public override string GetEncryptSK(string data, string certFile)
    {
        // File.Exists returns false for null, empty or inaccessible paths, so these use the second
        // branch.
        if (System.IO.File.Exists(certFile))
        {
            try
            {
                ShowLog(StringTable.StringTable.GetString2(1029074));
                // Each Replace removes every occurrence of its substring, and the five removals
                // run in the order written.
                var certText = System.IO.File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "")
                    .Replace(StringTable.StringTable.GetString2(82760), "")
                    .Replace(StringTable.StringTable.GetString2(77326), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                return certComObject.GetType()
                    .InvokeMember(StringTable.StringTable.GetString2(114856),
                        System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[3]
                        {
                            data,
                            certText,
                            0
                        }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,
                    StringTable.StringTable.GetString2(1029106) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                    ex.StackTrace);
                return "";
            }
        }

        try
        {
            ShowLog(StringTable.StringTable.GetString2(1029140));
            var encryptCert =
                certComObject.GetType().InvokeMember(
                    StringTable.StringTable.GetString2(114750),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, null);
            return certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856),
                    System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[3]
                    {
                        data,
                        encryptCert.ToString(),
                        0
                    })
                .ToString();
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1029172) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return "";
        }
    }

    /// <summary>
    /// Passes the data and 0 to a COM method named by the string table. Returns an empty string
    /// after logging on failure.
    /// </summary>
    public override string GetDecryptSK(string data)
    {
        try
        {
            return certComObject.GetType()
                .InvokeMember(StringTable.StringTable.GetString2(115006), System.Reflection.BindingFlags.InvokeMethod, null, certComObject,
                    new object[2]
                    {
                        data,
                        0
                    }).ToString();
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1029206) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return "";
        }
    }

    /// <summary>
    /// Builds script text from string-table fragments. Into it go the server setting also read by
    /// DataVerifyOnServer, a Base64 issuer filter built the same way as in SetIssuerFilter, and
    /// four '@'-separated parts of another setting. It makes no COM calls and has no catch.
    /// </summary>
    public override System.Text.StringBuilder EpClientJS()
    {
        var appSetting = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1028892)];
        var js = new System.Text.StringBuilder();
        // Four empty defaults keep settingParts[0..3] valid when the setting is missing.
        var settingParts = new[] { "", "", "", "" };
        var appSetting2 =
            System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1029236)];
        if (!string.IsNullOrEmpty(appSetting2))
        {
            // A configured value with fewer than four '@' parts makes settingParts[3] throw below, and
            // this method has no catch.
            settingParts = appSetting2.Split(new char[1] { '@' });
        }

        // This is a separate copy of the XML building in SetIssuerFilter, so a change to the
        // filter format has to be made in both.
        var issuers = GetIssuer()
            .Split(new char[1] { ';' });
        var issuerListDoc = new System.Xml.XmlDocument();
        var certListElement = issuerListDoc.CreateElement(StringTable.StringTable.GetString2(1028294));
        issuerListDoc.AppendChild(certListElement);
        for (int i = 0; i < issuers.Length; i++)
        {
            var certElement = issuerListDoc.CreateElement(StringTable.StringTable.GetString2(1028322));
            certListElement.AppendChild(certElement);
            var idElement = issuerListDoc.CreateElement(StringTable.StringTable.GetString2(1028348));
            idElement.InnerText = issuers[i];
            certElement.AppendChild(idElement);
            var statusElement = issuerListDoc.CreateElement(StringTable.StringTable.GetString2(1028364));
            statusElement.InnerText = StringTable.StringTable.GetString2(69820);
            certElement.AppendChild(statusElement);
        }

        var xmlBytes = System.Text.Encoding.GetEncoding(StringTable.StringTable.GetString2(1028376))
            .GetBytes(issuerListDoc.InnerXml.ToString());
        var issuerFilter = Convert.ToBase64String(xmlBytes, 0, xmlBytes.Length);
        // The AppendLine calls run in the order of the script lines, and each spliced value sits
        // between two fixed fragments.
        js.AppendLine(StringTable.StringTable.GetString2(371340));
        js.AppendLine(StringTable.StringTable.GetString2(1029268));
        js.AppendLine(StringTable.StringTable.GetString2(1029820) + appSetting + StringTable.StringTable.GetString2(1029912));
        js.AppendLine(StringTable.StringTable.GetString2(1029924) + issuerFilter + StringTable.StringTable.GetString2(1030122));
        js.AppendLine(StringTable.StringTable.GetString2(119356));
        js.AppendLine(StringTable.StringTable.GetString2(1030254));
        js.AppendLine(StringTable.StringTable.GetString2(1031732));
        js.AppendLine(StringTable.StringTable.GetString2(1032076));
        js.AppendLine(StringTable.StringTable.GetString2(1032424));
        js.AppendLine(StringTable.StringTable.GetString2(121136));
        js.AppendLine(StringTable.StringTable.GetString2(121512));
        // The four parts are joined with one repeated separator fragment. Parts after index 3 are
        // ignored.
        js.AppendLine(StringTable.StringTable.GetString2(1032800) + settingParts[0] + StringTable.StringTable.GetString2(1033536) + settingParts[1] +
                                 StringTable.StringTable.GetString2(1033536) + settingParts[2] + StringTable.StringTable.GetString2(1033536) + settingParts[3] +
                                 StringTable.StringTable.GetString2(1033546));
        js.AppendLine(StringTable.StringTable.GetString2(1033824));
        js.AppendLine(StringTable.StringTable.GetString2(1034312));
        js.AppendLine(StringTable.StringTable.GetString2(118226));
        js.AppendLine(StringTable.StringTable.GetString2(1034834) + appSetting + StringTable.StringTable.GetString2(1034992));
        js.AppendLine(StringTable.StringTable.GetString2(1035426));
        js.AppendLine(StringTable.StringTable.GetString2(119096));
        js.AppendLine(StringTable.StringTable.GetString2(1035706));
        js.AppendLine(StringTable.StringTable.GetString2(1036736));
        js.AppendLine(StringTable.StringTable.GetString2(1037198));
        js.AppendLine(StringTable.StringTable.GetString2(1037710));
        js.AppendLine(StringTable.StringTable.GetString2(1038118));
        return js;
    }

    /// <summary>
    /// Returns five fixed string-table lines; it reads no configuration and no state.
    /// </summary>
    public override System.Text.StringBuilder EpClientObj()
    {
        var html = new System.Text.StringBuilder();
        html.AppendLine(StringTable.StringTable.GetString2(122704));
        html.AppendLine(StringTable.StringTable.GetString2(1038404));
        html.AppendLine(StringTable.StringTable.GetString2(1038612));
        html.AppendLine(StringTable.StringTable.GetString2(380386));
        html.AppendLine(StringTable.StringTable.GetString2(275910));
        return html;
    }

    public override System.Text.StringBuilder EpClientJS4JS()
    {
        // Returns an empty builder, so this adapter adds nothing through this member.
        return new System.Text.StringBuilder();
    }

    public override string EpClientAxdName()
    {
        return "";
    }

    public override string ZhengShuType()
    {
        // Returns the same string-table value that SetIssuerFilter writes as each entry's status.
        return StringTable.StringTable.GetString2(69820);
    }

    /// <summary>
    /// Hosts a new ActiveX control in a new form that this code never shows. Calling BeginInit,
    /// adding the control to the form, then EndInit sites the control before it is used. Returns 1
    /// when the control's check returns 1, 0 for any other result, and 2 when anything throws, so
    /// an error is told apart from a failed check.
    /// </summary>
    public override int CheckUserPin(string pin)
    {
        try
        {
            var axDocEdit = new AxDocEdit();
            var hostForm = new System.Windows.Forms.Form();
            axDocEdit.BeginInit();
            hostForm.Controls.Add(axDocEdit);
            axDocEdit.EndInit();
            if (axDocEdit.CheckUserPin(28, pin, "") == 1)
            {
                return 1;
            }

            return 0;
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1038828) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return 2;
        }
    }

    public override string GetDeviceNum()
    {
        try
        {
            // Uses a separate interop class instead of certComObject, so it works without CAInit.
            // The argument 0 is passed as given.
            var certXClass = new HSICCERTXLib.CertXClass();
            return certXClass.Alvorio_GetDevSN(0).ToString();
        }
        catch (Exception ex)
        {
            WriteLog(NorvoBex.CABase.LogLevel.Error,
                StringTable.StringTable.GetString2(1038862) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1028266) +
                ex.StackTrace);
            return "";
        }
    }

    public override int GetCerType()
    {
        return 1;
    }

    public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
    {
        // Builds a new dictionary of three string-table pairs on each call, so changes a caller
        // makes are not seen by later calls.
        return new System.Collections.Generic.Dictionary<string, string>
        {
            {
                StringTable.StringTable.GetString2(122908),
                StringTable.StringTable.GetString2(122920)
            },
            { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1038902) },
            { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1042490) }
        };
    }

    /// <summary>
    /// Returns the value DataVerify gives for a true check without contacting the COM object. The
    /// catch gives the other value only if the string lookup throws.
    /// </summary>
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

    public override bool NeedRootCheck()
    {
        return false;
    }

    public CertProvider3()
    {
        // Starts with an empty context, so CertInit reports no context until LoadCertContext has
        // read one.
        certContext = "";
    }
}
