// Stands in for SXHTV40, the vendor's multi-CA verification control (version 4.0) of the Shaanxi
// public-resource trading centre's keys, which the SXHTCA driver creates (it names the class without a
// namespace). The control and its USB key can't be had here: it answers as a machine with no key
// plugged in. CAInit finds no key and returns 0; every call that needs the key throws, and the
// driver's own error path runs. Only the members the driver calls.
using System;

public class SXHTV40
{
    /// <summary>Opens the key: 1 when a key is found, else 0 (no key is plugged in here).</summary>
    public int CAInit()
    {
        return 0;
    }

    public string GetCertSN() { throw NoKey(); }
    public string GetCertUnitName() { throw NoKey(); }
    public string GetCertValidDate() { throw NoKey(); }
    public string GetCertDN() { throw NoKey(); }
    public string GetCertConext() { throw NoKey(); }
    public string GetCertEncrypt() { throw NoKey(); }
    public string SignData(string data) { throw NoKey(); }
    public string DataVerify(string data, string signature) { throw NoKey(); }
    public string GetEncryptSK(string data) { throw NoKey(); }
    public string GetDecryptSK(string data) { throw NoKey(); }
    public string GetDeviceNum() { throw NoKey(); }

    /// <summary>1 when the PIN opens the key, else 0; with no key plugged in it never does.</summary>
    public int CheckUserPin(string pin)
    {
        return 0;
    }

    private static Exception NoKey()
    {
        return new InvalidOperationException("SXHTV40: no USB key is plugged in.");
    }
}
