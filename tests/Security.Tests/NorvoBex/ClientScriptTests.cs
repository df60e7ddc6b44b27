using System.Linq;
using NorvoBex;
using Xunit;

namespace Security.Tests.NorvoBex
{
    public class ClientScriptTests
    {
        [Fact]
        public void PictureSignScriptOfCaType82ClosesEveryBrace()
        {
            CABase driver = AlvoRioCA.GetCAInstance(82);
            string script = driver.EpClientJS().ToString();

            Assert.Contains("function EpPicObj(", script);
            Assert.Equal(script.Count(c => c == '{'), script.Count(c => c == '}'));
        }
    }
}
