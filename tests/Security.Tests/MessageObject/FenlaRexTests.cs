using System.Collections.Generic;
using System.Text;
using MessageObject.Bizlogic;
using MessageObject.Helpers;
using Xunit;

namespace Security.Tests.MessageObjectTests
{
    public class FenlaRexTests
    {
        [Fact]
        public void GetSign_is_the_SM3_hex_of_the_parameters_in_ordinal_order_and_the_secret()
        {
            var digest = new Org.BouncyCastle.Crypto.Digests.SM3Digest();
            byte[] text = Encoding.UTF8.GetBytes("MACAddress=00-11&TimeStamp=t1&appKey=k&AppSecret=s");
            digest.BlockUpdate(text, 0, text.Length);
            byte[] hash = new byte[32];
            digest.DoFinal(hash, 0);

            string sign = FenlaRexHelper.GetSign(new Dictionary<string, string> { { "appKey", "k" }, { "TimeStamp", "t1" }, { "MACAddress", "00-11" } }, "s");

            Assert.Equal(Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(hash), sign);
        }

        [Fact]
        public void GetIsLuckyMan_is_false_when_the_request_cannot_be_encrypted()
        {
            // GetData's SM2 public key in the parts is a placeholder, no point of the curve: the
            // request is never sent and the answer is "not a lucky man".
            Assert.False(SynFenlaRex.GetIsLuckyMan());
        }
    }
}
