using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Alvorio.XSDHelper;
using Xunit;

namespace Security.Tests.AlvorioXSDHelper
{
    [Collection("Alvorio engine")]
    public class XSDCommonHelperTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "xsd-" + Guid.NewGuid().ToString("N"));

        public XSDCommonHelperTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>A registration package (烟台, 370600): main file plus one XML attachment.</summary>
        private string MakePackage(string documentElement, string link = "单元.xml")
        {
            string zip = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".zip");
            using (ZipArchive a = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                Write(a, "不动产登记.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Doc><Content Version=\"1.0\">"
                    + "<" + documentElement + " Type=\"XML\" Name=\"单元\" Link=\"" + link + "\" /></Content></Doc>");
                Write(a, "单元.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><不动产登记><不动产单元号>370602001001GB00001F00010001</不动产单元号>"
                    + "<坐落>芝罘区南大街1号</坐落><权利人>张三</权利人><面积>88.50</面积></不动产登记>");
            }
            return zip;
        }

        private static void Write(ZipArchive a, string name, string text)
        {
            using (StreamWriter w = new StreamWriter(a.CreateEntry(name).Open(), new UTF8Encoding(false)))
                w.Write(text);
        }

        [Fact]
        public void CheckXSDIsOk_passes_a_valid_package_and_fails_one_with_a_wrong_element()
        {
            Assert.Equal("", InProgramFolder.Run(GetType(), nameof(Check), MakePackage("Document")));
            Assert.Equal("清单格式校验不通过,该清单不符合编制规范！", InProgramFolder.Run(GetType(), nameof(Check), MakePackage("Documnet")));
        }

        [Fact]
        public void CheckXSDIsOk_fails_a_package_whose_listed_attachment_is_missing()
        {
            Assert.Equal("清单格式校验不通过,该清单不符合编制规范！", InProgramFolder.Run(GetType(), nameof(Check), MakePackage("Document", "单元2.xml")));
        }

        public static string Check(string package)
        {
            return new XSDCommonHelper(package, "370600", "370600", "1", "01", "XSD\\DQShanDong").CheckXSDIsOk();
        }

        public static string CheckWithPlugin(string bill)
        {
            return new XSDCommonHelper(bill, "450100", "450100", "1", "zbqd", "").CheckXSDIsOk();
        }

        [Fact]
        public void A_Nanning_bill_is_checked_by_the_region_plugin_with_its_validator_code()
        {
            // 南宁: the Guangxi region class gives version 0.1 and validator code 257 to the plug-in.
            string good = Path.Combine(dir, "good.xml");
            File.WriteAllText(good, "<?xml version=\"1.0\"?><DirectLabour><Item Code=\"010101001001\" Name=\"挖一般土方\" Unit=\"m3\" Quantity=\"120\" UnitPrice=\"35.6\" /></DirectLabour>");
            string bad = Path.Combine(dir, "bad.xml");
            File.WriteAllText(bad, "<?xml version=\"1.0\"?><DirectLabour><Itme Code=\"010101001001\" Name=\"挖一般土方\" Unit=\"m3\" Quantity=\"120\" UnitPrice=\"35.6\" /></DirectLabour>");
            Assert.Equal("", InProgramFolder.Run(GetType(), nameof(CheckWithPlugin), good));
            Assert.Equal("清单格式校验不通过,该清单不符合编制规范！", InProgramFolder.Run(GetType(), nameof(CheckWithPlugin), bad));
        }

        [Fact]
        public void RequireQDVersion_reaches_the_region_class_of_the_city_code()
        {
            // A Guangxi bill whose DirectLabour names no schema gets the Guangxi default version; the empty
            // base class would answer "".
            string bill = Path.Combine(dir, "bill.xml");
            File.WriteAllText(bill, "<?xml version=\"1.0\"?><DirectLabour />");
            Assert.Equal("0.1", new XSDCommonHelper(bill, "450100", "45", "1", "zbqd", "").RequireQDVersion());
        }
    }
}
