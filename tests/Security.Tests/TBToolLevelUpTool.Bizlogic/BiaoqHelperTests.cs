using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using TBToolLevelUpTool.Bizlogic;
using ZaldaLio.Common.GMCryptoUti;
using Xunit;

namespace Security.Tests.TBToolLevelUpToolPart
{
    public class BiaoqHelperTests
    {
        /// <summary>Runs in the configured domain.</summary>
        public class Runner : MarshalByRefObject
        {
            public bool GetIsLuckyMan() { return BiaoqHelper.GetIsLuckyMan(); }

            public void PushUpdataStatus() { BiaoqHelper.PushUpdataStatus(); }
        }

        private static string Sm3Hex(string s)
        {
            byte[] data = Encoding.UTF8.GetBytes(s);
            Org.BouncyCastle.Crypto.Digests.SM3Digest d = new Org.BouncyCastle.Crypto.Digests.SM3Digest();
            d.BlockUpdate(data, 0, data.Length);
            byte[] hash = new byte[32];
            d.DoFinal(hash, 0);
            return Hex.ToHexString(hash);
        }

        [Fact]
        public void GetSignIsSm3OfTheParamsInOrdinalOrderPlusAppSecret()
        {
            // The example of GB/T 32905: SM3("abc").
            Assert.Equal("66c7f0f462eeedd9d1f2d46bdc10e4e24167c4875cf2f7a2297da02b8f4ba8e0",
                Hex.ToHexString(BiaoqHelper.SM3Hash(Encoding.ASCII.GetBytes("abc"))));

            Dictionary<string, string> dic = new Dictionary<string, string>
            {
                { "appKey", "k" }, { "TimeStamp", "2024-01-02 03:04:05" }, { "MACAddress", "" }, { "SoftGuid", "标" }
            };
            Assert.Equal(Sm3Hex("MACAddress=&SoftGuid=标&TimeStamp=2024-01-02 03:04:05&appKey=k&appSecret=s"),
                BiaoqHelper.GetSign(dic, "s"));
        }

        [Fact]
        public void NoRequestLeavesBecauseGetDatasSm2KeyIsNoPointOfTheCurve()
        {
            using (UpdateServer server = new UpdateServer())
            using (ConfiguredDomain domain = new ConfiguredDomain(server.RestUrl))
            {
                Runner runner = domain.Create<Runner>();
                Assert.False(runner.GetIsLuckyMan());
                runner.PushUpdataStatus();
                Assert.Empty(server.Requests);
            }
            // GetData's key: "04" and 118 hex digits, where a point needs 128.
            Assert.ThrowsAny<ArgumentException>(() => SM2Utils.EncryptNew("{}",
                "04931FB477E9F65E07FEE60EBB5AAB21F79FDA4F5B91773AB760BA9395497C8B98C666400D427E5B9EA6C5384E910400530A3C6E218E1EFD5F33C540"));
        }

        [Fact]
        public void EncryptNewGivesC1C3C2ThatThePrivateKeyOpens()
        {
            X9ECParameters x9 = GMNamedCurves.GetByName("SM2P256V1");
            ECKeyPairGenerator generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(new ECDomainParameters(x9.Curve, x9.G, x9.N, x9.H), new SecureRandom()));
            AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
            string publicKey = Hex.ToHexString(((ECPublicKeyParameters)pair.Public).Q.GetEncoded(false));

            byte[] c1c3c2 = Hex.Decode(SM2Utils.EncryptNew("{\"SoftGuid\":\"标\"}", publicKey));

            // Back to BouncyCastle's order C1 (65 bytes) C2 C3 (32 bytes); decryption checks C3.
            byte[] c1c2c3 = c1c3c2.Take(65).Concat(c1c3c2.Skip(97)).Concat(c1c3c2.Skip(65).Take(32)).ToArray();
            SM2Engine engine = new SM2Engine();
            engine.Init(false, pair.Private);
            Assert.Equal("{\"SoftGuid\":\"标\"}", Encoding.UTF8.GetString(engine.ProcessBlock(c1c2c3, 0, c1c2c3.Length)));
        }
    }
}
