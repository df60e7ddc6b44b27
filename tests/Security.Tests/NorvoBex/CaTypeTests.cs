using System;
using NorvoBex;
using Xunit;

namespace Security.Tests.NorvoBex
{
    public class CaTypeTests
    {
        [Fact]
        public void ConvertTypeTurnsACaNameIntoItsDriverNumber()
        {
            Assert.Equal(17, AlvorioCAType.ConvertType("BJCA"));
            Assert.Equal(17, AlvorioCAType.ConvertType("bjca"));
            Assert.Equal(243, AlvorioCAType.ConvertType("HCDLCA"));
            Assert.Equal(16, AlvorioCAType.ConvertType("16"));
            Assert.Throws<ArgumentException>(() => AlvorioCAType.ConvertType("NOSUCHCA"));
        }
    }
}
