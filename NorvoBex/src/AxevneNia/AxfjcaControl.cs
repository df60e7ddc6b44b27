/*
 * Hosts a COM/ActiveX control as a Windows Forms control by deriving from AxHost and passing each
 * public call on to the control's interface. When AxHost creates the underlying control,
 * AttachInterfaces stores it in the ocx field. CreateSink then connects an event multicaster to
 * the control's event interface through a connection point cookie, and DetachSink later
 * disconnects that cookie. Every public method follows one pattern: if ocx is set, it calls the
 * member of the same name on it and returns the result unchanged; otherwise it throws
 * InvalidActiveXStateException marked as a method invocation. Errors while attaching or sinking
 * are caught and discarded, so a missing control first shows up as that exception on a later call.
 */
namespace AxevneNia
{
  /// <summary>
  /// DesignTimeVisible lets the forms designer list the control. The GUID in ClsidAttribute is the
  /// same as the string passed to the base constructor, because both name the one COM class this
  /// wrapper hosts.
  /// </summary>
  [System.ComponentModel.DesignTimeVisible(true), System.Windows.Forms.AxHost.ClsidAttribute("{414c56ec-7370-48f1-9fb4-af4a40526463}")]
  public class AxfjcaControl : System.Windows.Forms.AxHost
  {
    /// <summary>
    /// The constructor only hands the class id to AxHost. The ocx field stays null until AxHost
    /// creates the control and calls AttachInterfaces.
    /// </summary>
    public AxfjcaControl() : base("414c56ec-7370-48f1-9fb4-af4a40526463") { }
    /// <summary>
    /// AxHost calls this once the underlying control exists. GetOcx returns the control object, and
    /// the cast binds it to the interface every wrapper method calls through. If GetOcx or the cast
    /// throws, the empty catch swallows the error and ocx keeps its earlier value, which is null
    /// unless it was set before. Later calls then throw InvalidActiveXStateException instead of
    /// reaching the control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void AttachInterfaces()
    {
      try 
      {
        ocx = (evneNia._DfjcaControl)GetOcx();
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// Returns the control's bool unchanged. Each wrapper method passes its own string table id to
    /// the exception, so the guard message differs per method.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool CloseUSBKey()
    {
      // The null check on ocx is the only precondition this wrapper enforces. Any exception raised
      // by the COM call itself propagates unchanged, because there is no catch here.
      if (ocx != null) return ocx.CloseUSBKey();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78210), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// This reads ocx, so it relies on AttachInterfaces having run first, and AxHost calls it in
    /// that order. It builds the multicaster around this instance and registers it with the
    /// control's event connection point. The cookie is kept so that DetachSink can later unregister
    /// the same connection.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void CreateSink()
    {
      try 
      {
        eventMulticaster = new AxfjcaControlEventMulticaster(this);
        // Advising the connection point throws if ocx is null or the control offers no matching
        // connection point. The catch discards that error, leaving eventMulticaster assigned but
        // cookie null, so no events arrive and nothing reports it.
        cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(evneNia._DfjcaControlEvents));
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// This undoes CreateSink when AxHost releases the control. Disconnect stops the control from
    /// calling into the multicaster.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void DetachSink()
    {
      try 
      {
        // If CreateSink never set cookie, this line throws NullReferenceException and the catch
        // absorbs it. DetachSink therefore completes whether or not a sink was ever connected.
        cookie.Disconnect();
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// This is a void pass-through, so the caller gets no success flag. Only an exception from the
    /// control can signal a failed close.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual void VALLEMEX_CloseKey()
    {
      if (ocx != null) ocx.VALLEMEX_CloseKey();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78236), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// certType is forwarded with no range check. Which values the control accepts is decided
    /// inside the control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string VALLEMEX_ExportUserCert(int certType)
    {
      if (ocx != null) return ocx.VALLEMEX_ExportUserCert(certType);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78266), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The password goes to the control exactly as given, null or empty included. The bool returned
    /// is the control's own result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool VALLEMEX_OpenKey(string password)
    {
      if (ocx != null) return ocx.VALLEMEX_OpenKey(password);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78308), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Returns the string the control produces. SignDataWithKey, by contrast, returns only a bool.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string VALLEMEX_SignData(string originData)
    {
      if (ocx != null) return ocx.VALLEMEX_SignData(originData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78336), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// No arguments are passed and the wrapper keeps no fields besides ocx, the sink and the
    /// cookie. Any data returned here is therefore determined entirely inside the control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string GetCertData()
    {
      if (ocx != null) return ocx.GetCertData();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78366), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Both strings are forwarded in order, cert first and id second. Because both parameters are
    /// strings, swapping them at a call site would still compile.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string GetCertExtensionInfoById(string cert, string id)
    {
      if (ocx != null) return ocx.GetCertExtensionInfoById(cert, id);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78392), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The name is read from the control on every call, and the wrapper caches nothing.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string GetCertName()
    {
      if (ocx != null) return ocx.GetCertName();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78444), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Each call crosses into the control again, since the result is not stored here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string GetCertSerial()
    {
      if (ocx != null) return ocx.GetCertSerial();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78470), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Unlike GetCertName and GetCertSerial, this getter receives the certificate as an argument
    /// instead of taking nothing.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string GetCertSignatureAlgorithmFromCert(string cert)
    {
      if (ocx != null) return ocx.GetCertSignatureAlgorithmFromCert(cert);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78500), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// When the control is missing, this throws rather than returning null or empty, so a null
    /// return can only come from the control itself.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string GetEncryptCertData()
    {
      if (ocx != null) return ocx.GetEncryptCertData();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78570), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Returns whatever string the control supplies. The wrapper keeps no copy of it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string GetLastSavedPassword()
    {
      if (ocx != null) return ocx.GetLastSavedPassword();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78610), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// A parameterless string getter that follows the same guard-then-forward pattern as the
    /// others.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string GetSignData()
    {
      if (ocx != null) return ocx.GetSignData();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78654), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// This is one of three open methods, alongside OpenUSBKey and OpenUSBKeyWithPassword. Each
    /// calls its own member on the control, and the wrapper does not coordinate between them.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool OpenFJCAUSBKey()
    {
      if (ocx != null) return ocx.OpenFJCAUSBKey();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78680), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Returns the control's bool as is. The wrapper records nothing about the result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool OpenUSBKey()
    {
      if (ocx != null) return ocx.OpenUSBKey();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78712), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Same pass-through as VALLEMEX_OpenKey. The wrapper does not track whether the key is open, so
    /// close calls are not ordered or guarded here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool OpenUSBKeyWithPassword(string password)
    {
      // The password is forwarded unchanged and is not validated here.
      if (ocx != null) return ocx.OpenUSBKeyWithPassword(password);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78736), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Only a bool comes back from this call. No certificate content is returned through it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool ReadCertFromKey()
    {
      if (ocx != null) return ocx.ReadCertFromKey();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78784), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Like ReadCertFromKey, this reports only whether the control's call succeeded.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool ReadCertNameFromKey()
    {
      if (ocx != null) return ocx.ReadCertNameFromKey();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78818), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// This is a bool-only read. It has no output parameters, so any data it loads stays inside the
    /// control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool ReadEncryptCertFromUsbKey()
    {
      if (ocx != null) return ocx.ReadEncryptCertFromUsbKey();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78860), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The input string is forwarded as is. Only a bool is returned, with no signature value.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SignDataWithKey(string originData)
    {
      if (ocx != null) return ocx.SignDataWithKey(originData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78914), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The three strings are passed in the order certID, old password, new password. All three
    /// share one type, so the compiler will not catch an argument-order mistake.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SOF_ChangePassWd(string certID, string oldPassWd, string newPassWd)
    {
      if (ocx != null) return ocx.SOF_ChangePassWd(certID, oldPassWd, newPassWd);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78948), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The int result is returned without interpretation. Its meaning is defined by the control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual int SOF_CheckSupport()
    {
      if (ocx != null) return ocx.SOF_CheckSupport();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(78984), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The arguments go in the order key first, then data, and the control returns the resulting
    /// string.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_DecryptData(string symmKey, string inData)
    {
      if (ocx != null) return ocx.SOF_DecryptData(symmKey, inData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79020), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The paths are passed as plain strings. Opening inFile and writing outFile happen inside the
    /// control, so file problems show up as its bool result or as a COM exception, never as .NET IO
    /// exceptions raised by this wrapper.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SOF_DecryptFile(string symmKey, string inFile, string outFile)
    {
      if (ocx != null) return ocx.SOF_DecryptFile(symmKey, inFile, outFile);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79054), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// This mirrors SOF_DecryptData, with the same argument order and a string result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_EncryptData(string symmKey, string inData)
    {
      if (ocx != null) return ocx.SOF_EncryptData(symmKey, inData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79088), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// This mirrors SOF_DecryptFile, and the control does all the file access.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SOF_EncryptFile(string symmKey, string inFile, string outFile)
    {
      if (ocx != null) return ocx.SOF_EncryptFile(symmKey, inFile, outFile);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79122), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Takes the same certID argument as SOF_ExportUserCert but calls a separate member on the
    /// control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_ExportExChangeUserCert(string certID)
    {
      if (ocx != null) return ocx.SOF_ExportExChangeUserCert(certID);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79156), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// certID is forwarded as given, and the exported string is returned unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_ExportUserCert(string certID)
    {
      if (ocx != null) return ocx.SOF_ExportUserCert(certID);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79212), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// randomLen is not range-checked here. Zero or a negative length goes straight to the control,
    /// which decides the outcome.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GenRandom(int randomLen)
    {
      if (ocx != null) return ocx.SOF_GenRandom(randomLen);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79252), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// infoType is an int selector passed through unchecked. Which values are valid is set by the
    /// control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GetCertInfo(string cert, int infoType)
    {
      if (ocx != null) return ocx.SOF_GetCertInfo(cert, infoType);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79282), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Only the certificate is passed to the control, with no second selector argument.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GetCertInfoByOid(string cert)
    {
      if (ocx != null) return ocx.SOF_GetCertInfoByOid(cert);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79316), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// A parameterless getter whose result comes entirely from the control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GetDeviceInfoOnUsbKey()
    {
      if (ocx != null) return ocx.SOF_GetDeviceInfoOnUsbKey();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79360), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// This returns a string, while SOF_SetEncryptMethod takes an int. The two forms are not
    /// converted into each other here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GetEncryptMethod()
    {
      if (ocx != null) return ocx.SOF_GetEncryptMethod();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79414), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// p7Data and infoType are forwarded in that order, and the string result is returned
    /// unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GetP7SignDataInfo(string p7Data, int infoType)
    {
      if (ocx != null) return ocx.SOF_GetP7SignDataInfo(p7Data, infoType);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79458), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Like SOF_GetEncryptMethod, this returns a string, while its setter takes an int.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GetSignMethod()
    {
      if (ocx != null) return ocx.SOF_GetSignMethod();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79504), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// certID comes first and the int selector second. Neither is checked by the wrapper.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GetUserInfo(string certID, int infoType)
    {
      if (ocx != null) return ocx.SOF_GetUserInfo(certID, infoType);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79542), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Returns the control's string unchanged. The wrapper does not parse it into separate entries.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GetUserList()
    {
      if (ocx != null) return ocx.SOF_GetUserList();
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79576), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// puiVersion is passed by ref, so a value written by the control is visible in the caller's
    /// variable after the call. The int return is a separate result from the control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual int SOF_GetVersion(ref uint puiVersion)
    {
      if (ocx != null) return ocx.SOF_GetVersion(ref puiVersion);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79610), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The signed XML and the selector are forwarded in order, and the string result is returned
    /// unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_GetXMLSignatureInfo(string xMLSignedData, int infoType)
    {
      if (ocx != null) return ocx.SOF_GetXMLSignatureInfo(xMLSignedData, infoType);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79642), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// nRetryCount is passed by ref, so the caller's variable receives whatever value the control
    /// writes, next to the bool result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SOF_Login(string certID, string passWd, ref int nRetryCount)
    {
      if (ocx != null) return ocx.SOF_Login(certID, passWd, ref nRetryCount);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79692), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// certID selects the key inside the control, and the wrapper only forwards the two strings.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_PriKeyDecrypt(string certID, string inData)
    {
      if (ocx != null) return ocx.SOF_PriKeyDecrypt(certID, inData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79714), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Has the same signature as SOF_PriKeyDecrypt but calls a separate member on the control. Any
    /// difference in how long input is handled lies inside the control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_PriKeyDecryptLongData(string certID, string inData)
    {
      if (ocx != null) return ocx.SOF_PriKeyDecryptLongData(certID, inData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79752), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Here the certificate itself is passed, rather than a certID, together with the data to
    /// encrypt.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_PubKeyEncrypt(string cert, string inData)
    {
      if (ocx != null) return ocx.SOF_PubKeyEncrypt(cert, inData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79806), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Has the same arguments as SOF_PubKeyEncrypt but calls a separate member on the control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_PubKeyEncryptLongData(string cert, string inData)
    {
      if (ocx != null) return ocx.SOF_PubKeyEncryptLongData(cert, inData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79844), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Changes nothing in the wrapper. Any effect of the new method value exists only inside the
    /// control.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual void SOF_SetEncryptMethod(int encryptMethod)
    {
      if (ocx != null) ocx.SOF_SetEncryptMethod(encryptMethod);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79898), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// This is void and unchecked, like SOF_SetEncryptMethod. The int goes to the control as given.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual void SOF_SetSignMethod(int signMethod)
    {
      if (ocx != null) ocx.SOF_SetSignMethod(signMethod);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79942), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// inDataLen is passed separately from inData, and the wrapper never compares it with
    /// inData.Length. For inData "abc", a caller passing 3 or 5 sends that number unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_SignData(string certID, string inData, int inDataLen)
    {
      if (ocx != null) return ocx.SOF_SignData(certID, inData, inDataLen);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(79980), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Returns the control's string for certID and inData, with no parameter for the data length.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_SignDataByP7(string certID, string inData)
    {
      if (ocx != null) return ocx.SOF_SignDataByP7(certID, inData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(80008), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Forwards the two strings and returns the control's result unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_SignDataXML(string certID, string inData)
    {
      if (ocx != null) return ocx.SOF_SignDataXML(certID, inData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(80044), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// inFile is a path that the control reads. Only the resulting string comes back through the
    /// wrapper.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual string SOF_SignFile(string certID, string inFile)
    {
      if (ocx != null) return ocx.SOF_SignFile(certID, inFile);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(80078), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The certificate string is passed on, and the control's bool is returned as is.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SOF_ValidateCert(string cert)
    {
      if (ocx != null) return ocx.SOF_ValidateCert(cert);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(80106), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// As in SOF_SignData, inDataLen is forwarded as given and is not checked against inData.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SOF_VerifySignedData(string cert, string inData, int inDataLen, string signValue)
    {
      if (ocx != null) return ocx.SOF_VerifySignedData(cert, inData, inDataLen, signValue);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(80142), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Takes a single p7Data string, and the control's bool is returned.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SOF_VerifySignedDataByP7(string p7Data)
    {
      if (ocx != null) return ocx.SOF_VerifySignedDataByP7(p7Data);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(80186), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Takes a single string argument and returns the control's bool.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SOF_VerifySignedDataXML(string inData)
    {
      if (ocx != null) return ocx.SOF_VerifySignedDataXML(inData);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(80238), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// The control reads inFile by path and checks it against cert and signValue. Only a bool comes
    /// back.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool SOF_VerifySignedFile(string cert, string inFile, string signValue)
    {
      if (ocx != null) return ocx.SOF_VerifySignedFile(cert, inFile, signValue);
      else throw new System.Windows.Forms.AxHost.InvalidActiveXStateException(StringTable.StringTable.GetString2(80288), System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }

    /// <summary>
    /// Set only in CreateSink and used only in DetachSink. It stays null whenever advising the
    /// connection point failed.
    /// </summary>
    private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
    /// <summary>
    /// Assigned in CreateSink before the cookie is created, so it can be non-null even when no
    /// connection was made.
    /// </summary>
    private AxfjcaControlEventMulticaster eventMulticaster;
    /// <summary>
    /// This is the single link to the hosted control and is assigned only in AttachInterfaces.
    /// While it is null, every public method throws InvalidActiveXStateException.
    /// </summary>
    private evneNia._DfjcaControl ocx;
  }

}
