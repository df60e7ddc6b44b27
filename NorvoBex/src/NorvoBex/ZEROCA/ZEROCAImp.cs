/*
 * Reports CA type 0 and certificate type 0, returns 2 from every PIN check, and gives null prog
 * IDs and empty strings for signing and unit name, without touching any device.
 */
namespace NorvoBex.ZEROCA
{
    using NorvoBex;

    internal class ZEROCAImp : CommonCA
    {
        public override int CAType() => 
            0;

        public override int CheckUserPin(string StrPwd) => 
            2;

        public override int GetCerType() => 
            0;

        public override string[] GetProgID() => 
            null;

        public override string SignData(string strData, short nDigest) => 
            "";

        public override string GetCertUnitName() => 
            "";
    }
}
