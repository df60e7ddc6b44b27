// Stands in for SoftKeyPWD, the wrapper of the soft-key (加密锁) dongle SDK that 027's GetHuiYuanInfo
// looks for a dongle with. The SDK and its driver can't be had here: the stand-in answers as a
// machine with no dongle plugged in (FindPort finds none) and grants nothing.
namespace TorveRex
{
    /// <summary>The soft-key dongle reader.</summary>
    public class SoftKeyPWD
    {
        /// <summary>Finds the dongle at <paramref name="start"/>; non-zero (not found) with no dongle,
        /// <paramref name="OutKeyPath"/> stays as passed.</summary>
        public int FindPort(int start, ref string OutKeyPath)
        {
            return -92;
        }

        /// <summary>Reads the dongle's two ids; with no dongle it fails and the ids stay as passed.</summary>
        public int GetID(ref int id_1, ref int id_2, string KeyPath)
        {
            return -92;
        }
    }
}
