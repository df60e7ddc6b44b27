/*
 * Data-contract record for one chunk: base64 text, an MD5 string, a 64-bit offset and a 32-bit
 * count, serialized in that order.
 */
using System;
using System.Runtime.Serialization;

namespace RalreMex.Update.Bizlogic
{
    [Serializable]
    [DataContract(Namespace ="")]
    public class Block
    {
        [DataMember(Order=1)]
        public string base64;

        [DataMember(Order = 2)]
        public string MD5;

        [DataMember(Order = 3)]
        public long Offset;

        [DataMember(Order = 4)]
        public int Count;
    }
}
