/*
 * Gathers facts about the local Windows machine and carries out setup chores for the application.
 * Most checks open registry keys or query WMI and report presence, a version string or a path. The
 * Office helpers chain together: GetFilter relies on GetSupportOfficePrefx, which relies on
 * GetOfficeVersion, which tries Word detection before WPS. Service helpers start a service and
 * poll its state, while the repair and install helpers copy files or launch processes relative to
 * the application's startup folder, show any error in a message box and return false.
 * ModifyAppSettings writes the executable's configuration and then refreshes a cached
 * configuration section.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using lR2KGa6nQfEUU6ykRa;

namespace MessageObject.Helpers
{
  /// <summary>
  /// All members are static and keep no state between calls, so they may be called in any order.
  /// </summary>
  public class SysHelper
  {
    /// <summary>
    /// Asks WMI for the address width and keeps the value from the last object returned. If the
    /// query returns nothing, addressWidth stays empty and int.Parse throws, which lands in the
    /// catch. There the pointer size of the running process is used instead, so a 32-bit process on
    /// a 64-bit system reports 32 only when the WMI path fails.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int GetSysAddressWidth()
    {
      try
      {
        string addressWidth = string.Empty;
        foreach (ManagementObject managementObject in new ManagementObjectSearcher(new ManagementScope(StringDecoder.ikhQPQs4TM(11756), new ConnectionOptions()), new ObjectQuery(StringDecoder.ikhQPQs4TM(11782))).Get())
          addressWidth = managementObject[StringDecoder.ikhQPQs4TM(11866)].ToString();
        return int.Parse(addressWidth);
      }
      catch
      {
        // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one; any other size ends in a
        // DeException.
        if (IntPtr.Size == 4)
          return 32;
        if (IntPtr.Size == 8)
          return 64;
        throw new MessageObject.Bizlogic.DeException("", StringDecoder.ikhQPQs4TM(11894));
      }
    }

    /// <summary>
    /// Builds a path from one environment variable plus one of two suffixes, chosen by
    /// GetSysAddressWidth, so each call runs a WMI query.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetWinDir()
    {
      if (SysHelper.GetSysAddressWidth() == 64)
        return Environment.GetEnvironmentVariable(StringDecoder.ikhQPQs4TM(11932)) + StringDecoder.ikhQPQs4TM(11948);
      return Environment.GetEnvironmentVariable(StringDecoder.ikhQPQs4TM(11932)) + StringDecoder.ikhQPQs4TM(11970);
    }

    /// <summary>
    /// Word detection wins over WPS, so a machine with both reports only the Word result. Each
    /// found version is tagged with its own prefix, and the WPS prefix is the same string that
    /// GetSupportOfficePrefx later tests with StartsWith. Returns empty when neither is found.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetOfficeVersion()
    {
      string installWordVersion = SysHelper.GetInstallWordVersion();
      if (!string.IsNullOrEmpty(installWordVersion))
        return StringDecoder.ikhQPQs4TM(11992) + installWordVersion;
      string installWpsVersion = SysHelper.GetInstallWPSVersion();
      if (!string.IsNullOrEmpty(installWpsVersion))
        return StringDecoder.ikhQPQs4TM(12008) + installWpsVersion;
      return "";
    }

    /// <summary>
    /// Tries one current-user key and then four local-machine keys in a fixed order. It returns the
    /// label of the first key whose stored folder value, joined with a fixed file name, names an
    /// existing file. A missing value yields an empty path, which File.Exists rejects, so that key
    /// is skipped.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetInstallWordVersion()
    {
      RegistryKey localMachine = Registry.LocalMachine;
      RegistryKey registryKey1 = Registry.CurrentUser.OpenSubKey(StringDecoder.ikhQPQs4TM(12018));
      if (registryKey1 != null && File.Exists((registryKey1.GetValue(StringDecoder.ikhQPQs4TM(12092)) == null ? "" : registryKey1.GetValue(StringDecoder.ikhQPQs4TM(12092)).ToString() + StringDecoder.ikhQPQs4TM(12104))))
        return StringDecoder.ikhQPQs4TM(12130);
      RegistryKey registryKey2 = localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(12138));
      if (registryKey2 != null && File.Exists((registryKey2.GetValue(StringDecoder.ikhQPQs4TM(12092)) == null ? "" : registryKey2.GetValue(StringDecoder.ikhQPQs4TM(12092)).ToString() + StringDecoder.ikhQPQs4TM(12104))))
        return StringDecoder.ikhQPQs4TM(12238);
      RegistryKey registryKey3 = localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(12246));
      if (registryKey3 != null && File.Exists((registryKey3.GetValue(StringDecoder.ikhQPQs4TM(12092)) == null ? "" : registryKey3.GetValue(StringDecoder.ikhQPQs4TM(12092)).ToString() + StringDecoder.ikhQPQs4TM(12104))))
        return StringDecoder.ikhQPQs4TM(12346);
      RegistryKey registryKey4 = localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(12354));
      if (registryKey4 != null && File.Exists((registryKey4.GetValue(StringDecoder.ikhQPQs4TM(12092)) == null ? "" : registryKey4.GetValue(StringDecoder.ikhQPQs4TM(12092)).ToString() + StringDecoder.ikhQPQs4TM(12104))))
        return StringDecoder.ikhQPQs4TM(12454);
      // This last key maps to the same label as the second one.
      RegistryKey registryKey5 = localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(12462));
      if (registryKey5 != null && File.Exists((registryKey5.GetValue(StringDecoder.ikhQPQs4TM(12092)) == null ? "" : registryKey5.GetValue(StringDecoder.ikhQPQs4TM(12092)).ToString() + StringDecoder.ikhQPQs4TM(12104))))
        return StringDecoder.ikhQPQs4TM(12238);
      return "";
    }

    /// <summary>
    /// Reports the name of the first subkey as the version, in the order GetSubKeyNames returns
    /// them; a missing key or one without subkeys gives an empty string.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetInstallWPSVersion()
    {
      RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(12594));
      if (registryKey == null || registryKey.SubKeyCount == 0)
        return "";
      return registryKey.GetSubKeyNames()[0];
    }

    /// <summary>
    /// Maps the tagged version from GetOfficeVersion to a prefix. Three exact Word values share one
    /// prefix, a fourth has its own, and any WPS result matches the StartsWith test. An
    /// unrecognised or absent version returns empty, so GetFilter then uses otherFilter alone.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetSupportOfficePrefx()
    {
      string officeVersion = SysHelper.GetOfficeVersion();
      if (string.IsNullOrEmpty(officeVersion))
        return "";
      if (officeVersion == StringDecoder.ikhQPQs4TM(12648) || officeVersion == StringDecoder.ikhQPQs4TM(12668) || officeVersion == StringDecoder.ikhQPQs4TM(12688))
        return StringDecoder.ikhQPQs4TM(12708);
      if (officeVersion == StringDecoder.ikhQPQs4TM(12776))
        return StringDecoder.ikhQPQs4TM(12796);
      if (officeVersion.StartsWith(StringDecoder.ikhQPQs4TM(12008)))
        return StringDecoder.ikhQPQs4TM(12836);
      return "";
    }

    /// <summary>
    /// Joins the Office prefix with otherFilter and places the result twice in the output, once
    /// with a substring replaced and once unchanged, framed by fixed pieces.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetFilter(string otherFilter)
    {
      string filter = SysHelper.GetSupportOfficePrefx() + otherFilter;
      return StringDecoder.ikhQPQs4TM(12892) + filter.Replace(StringDecoder.ikhQPQs4TM(12910), StringDecoder.ikhQPQs4TM(12916)) + StringDecoder.ikhQPQs4TM(12922) + filter;
    }

    /// <summary>
    /// The first two checks pair the install-folder test used in GetInstallWordVersion with a
    /// lookup of a second local-machine key.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsWordSaveAsPdf()
    {
      RegistryKey localMachine = Registry.LocalMachine;
      RegistryKey registryKey1 = localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(12246));
      if (registryKey1 != null && File.Exists((registryKey1.GetValue(StringDecoder.ikhQPQs4TM(12092)) == null ? "" : registryKey1.GetValue(StringDecoder.ikhQPQs4TM(12092)).ToString() + StringDecoder.ikhQPQs4TM(12104))) && localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(12930)) != null)
        return true;
      RegistryKey registryKey2 = localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(12138));
      if (registryKey2 != null && File.Exists((registryKey2.GetValue(StringDecoder.ikhQPQs4TM(12092)) == null ? "" : registryKey2.GetValue(StringDecoder.ikhQPQs4TM(12092)).ToString() + StringDecoder.ikhQPQs4TM(12104))) && localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(13076)) != null)
        return true;
      RegistryKey registryKey3 = localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(12462));
      if (registryKey3 != null && File.Exists((registryKey3.GetValue(StringDecoder.ikhQPQs4TM(12092)) == null ? "" : registryKey3.GetValue(StringDecoder.ikhQPQs4TM(12092)).ToString() + StringDecoder.ikhQPQs4TM(12104))))
      {
        localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(13076));
        return true;
      }
      return true;
    }

    /// <summary>
    /// Only the existence of the key decides the result; its values are not read.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsRegedAccdb()
    {
      return Registry.LocalMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(13222)) != null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsSoapSDK()
    {
      return Registry.LocalMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(13310)) != null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsXccedZip()
    {
      return Registry.LocalMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(13446)) != null;
    }

    /// <summary>
    /// Reads the key's default value as a file path and compares that file's version with a fixed
    /// minimum. The using block disposes the key. A missing key, an empty value, a missing file or
    /// a lower version gives false, while a version string that Version cannot parse throws.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsOfficePatch()
    {
      using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(13582)))
      {
        if (registryKey != null)
        {
          string filePath = Convert.ToString(registryKey.GetValue(""));
          if (string.IsNullOrEmpty(filePath))
            return false;
          string fileVersion = SysHelper.GetFileVersion(filePath);
          if (string.IsNullOrEmpty(fileVersion) || new Version(fileVersion) < new Version(StringDecoder.ikhQPQs4TM(13748)))
            return false;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Joins two values from one local-machine key with fixed separators. A missing key or value
    /// raises NullReferenceException inside the try, and this is wrapped in a DeException that
    /// carries the original as its inner exception.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetProductName()
    {
      string str1 = "";
      string str2 = "";
      try
      {
        RegistryKey localMachine = Registry.LocalMachine;
        RegistryKey registryKey = localMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(13780));
        str1 = registryKey.GetValue(StringDecoder.ikhQPQs4TM(13872)).ToString();
        str2 = registryKey.GetValue(StringDecoder.ikhQPQs4TM(13898)).ToString();
      }
      catch (Exception ex)
      {
        throw new MessageObject.Bizlogic.DeException("", StringDecoder.ikhQPQs4TM(13926), ex);
      }
      return str1 + StringDecoder.ikhQPQs4TM(13966) + str2 + StringDecoder.ikhQPQs4TM(13972);
    }

    /// <summary>
    /// For each WMI instance whose boolean flag property is true, appends one property's text
    /// followed by a separator, so a non-empty result ends with a separator.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetMac()
    {
      string macAddresses = string.Empty;
      try
      {
        foreach (ManagementObject instance in new ManagementClass(StringDecoder.ikhQPQs4TM(13978)).GetInstances())
        {
          // The cast throws if the property is null, which sends control to the catch.
          if ((bool) instance[StringDecoder.ikhQPQs4TM(14048)])
            macAddresses = macAddresses + instance[StringDecoder.ikhQPQs4TM(14070)].ToString() + StringDecoder.ikhQPQs4TM(14094);
        }
      }
      catch (Exception ex)
      {
        macAddresses = "";
        throw ex;
      }
      return macAddresses;
    }

    /// <summary>
    /// Any failure, including a missing key or value, yields an empty string rather than an
    /// exception.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetMDAC()
    {
      string mdacVersion = "";
      try
      {
        mdacVersion = Registry.LocalMachine.OpenSubKey(StringDecoder.ikhQPQs4TM(14104)).GetValue(StringDecoder.ikhQPQs4TM(376)).ToString();
      }
      catch
      {
        mdacVersion = "";
      }
      return mdacVersion;
    }

    /// <summary>
    /// Returns an empty string for a missing file; otherwise passes the four numeric parts of the
    /// file version, in order, to a format string.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetFileVersion(string FileName)
    {
      if (!File.Exists(FileName))
        return "";
      FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(FileName);
      object[] versionParts = new object[4]{ versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart };
      return string.Format(StringDecoder.ikhQPQs4TM(14166), versionParts);
    }

    /// <summary>
    /// Every status other than Stopped counts as started, including pending and paused states. An
    /// unknown service name makes Status throw, and the error is rethrown as a plain Exception that
    /// carries only its message.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsServiceStart(string serviceName)
    {
      ServiceController serviceController = new ServiceController(serviceName);
      try
      {
        return !serviceController.Status.Equals(ServiceControllerStatus.Stopped);
      }
      catch (Exception ex)
      {
        throw new Exception(ex.Message);
      }
    }

    /// <summary>
    /// When the service is not installed, nothing is done and true is returned. Otherwise Start is
    /// issued unless the service is already running or starting. The status is then polled up to 60
    /// times about one second apart, and false is returned only when the last poll still does not
    /// see Running, which bounds the wait at roughly one minute.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool StartService(string serviceName)
    {
      bool started = true;
      if (SysHelper.ServiceIsExisted(serviceName))
      {
        ServiceController serviceController = new ServiceController(serviceName);
        if (serviceController.Status != ServiceControllerStatus.Running && serviceController.Status != ServiceControllerStatus.StartPending)
          serviceController.Start();
        for (int index = 0; index < 60; ++index)
        {
          serviceController.Refresh();
          Thread.Sleep(1000);
          if (serviceController.Status == ServiceControllerStatus.Running)
            break;
          if (index == 59)
            started = false;
        }
      }
      return started;
    }

    /// <summary>
    /// Matches against ServiceName with exact, case-sensitive string equality, so display names do
    /// not match.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ServiceIsExisted(string serviceName)
    {
      foreach (ServiceController service in ServiceController.GetServices())
      {
        if (service.ServiceName == serviceName)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Formats clsid into a key path under HKEY_CLASSES_ROOT and checks only that the key exists.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsRegistered(string clsid)
    {
      bool registered = false;
      if (Registry.ClassesRoot.OpenSubKey(string.Format(StringDecoder.ikhQPQs4TM(14200), clsid)) != null)
        registered = true;
      return registered;
    }

    /// <summary>
    /// Names other than two fixed values are resolved against the startup folder; those two are
    /// passed to Process.Start as given. The call blocks until the process exits and returns true
    /// whatever its exit code. A start failure is shown in a message box and gives false.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool InstallProcess(string strName, string arguments)
    {
      try
      {
        if (!strName.Equals(StringDecoder.ikhQPQs4TM(14230)) && !strName.Equals(StringDecoder.ikhQPQs4TM(14258)))
          strName = Application.StartupPath + StringDecoder.ikhQPQs4TM(14286) + strName;
        Process.Start(strName, arguments).WaitForExit();
        return true;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Copies strName into a location under the startup folder, overwriting any existing file. It
    /// takes the file from the first of two folders under the startup folder, or from the second
    /// when the first lacks it. If neither source exists, File.Copy throws and the method returns
    /// false through the message box path.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool RepairDllStatrup(string strName)
    {
      try
      {
        string sourceFileName = Application.StartupPath + StringDecoder.ikhQPQs4TM(14314) + strName;
        if (!File.Exists(sourceFileName))
          sourceFileName = Application.StartupPath + StringDecoder.ikhQPQs4TM(14334) + strName;
        File.Copy(sourceFileName, Application.StartupPath + StringDecoder.ikhQPQs4TM(9744) + strName, true);
        return true;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Uses the same source lookup as RepairDllStatrup, but the target lies under the path from
    /// GetWinDir, so the address-width query runs first.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool RepairDllSysWinDir(string strName)
    {
      try
      {
        string sourceFileName = Application.StartupPath + StringDecoder.ikhQPQs4TM(14314) + strName;
        if (!File.Exists(sourceFileName))
          sourceFileName = Application.StartupPath + StringDecoder.ikhQPQs4TM(14334) + strName;
        File.Copy(sourceFileName, SysHelper.GetWinDir() + StringDecoder.ikhQPQs4TM(9744) + strName, true);
        return true;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Opens the executable's configuration, sets an existing appSettings entry and saves only
    /// modified sections. The indexer returns null for an unknown key, so a missing keyName throws
    /// NullReferenceException. RefreshSection afterwards drops the cached copy of the named
    /// section, so the next read goes back to the file.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ModifyAppSettings(string keyName, string newKeyValue)
    {
      Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
      configuration.AppSettings.Settings[keyName].Value = newKeyValue;
      configuration.Save(ConfigurationSaveMode.Modified);
      ConfigurationManager.RefreshSection(StringDecoder.ikhQPQs4TM(2896));
    }

    /// <summary>
    /// True only when the setting equals a fixed value exactly; an absent setting reads as null and
    /// gives false.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ISzhCN()
    {
      return ConfigurationManager.AppSettings[StringDecoder.ikhQPQs4TM(14388)] == StringDecoder.ikhQPQs4TM(14408);
    }
  }
}
