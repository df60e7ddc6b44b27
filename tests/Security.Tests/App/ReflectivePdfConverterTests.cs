using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Alvorio.ZTB.QingBiao.Common;
using Security.Tests.Zenlanix;
using Xunit;

namespace Security.Tests.AppPart
{
    public class ReflectivePdfConverterTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "app017_" + Guid.NewGuid().ToString("N"));

        public ReflectivePdfConverterTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

        /// <summary>A region's PDF writer as the converter calls it: writes each XML element's text as a line.</summary>
        public class BillPdfWriter
        {
            public List<string[]> Calls = new List<string[]>();

            public void ConvertXML2PDF(string a0, string xml, string sm, string cover, string outPdf, string projectType, string sectionType, string dq)
            {
                Write(xml, outPdf);
                Calls.Add(new[] { a0, xml, sm, cover, outPdf, projectType, sectionType, dq });
            }

            public void ConvertXML2PDF(string a0, string xml, string sm, string cover, string outPdf, string projectType, string sectionType, string dq, string extra, string a9)
            {
                Write(xml, outPdf);
                Calls.Add(new[] { a0, xml, sm, cover, outPdf, projectType, sectionType, dq, extra, a9 });
            }

            static void Write(string xml, string outPdf)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(xml);
                TestFiles.WritePdf(outPdf, doc.SelectNodes("//*[not(*)]").Cast<XmlNode>().Select(n => n.Name + ": " + n.InnerText).ToList());
            }
        }

        static DocumentConverterBase ConverterFor(string areaCode)
        {
            Assembly app = Assembly.Load("App");
            Type type = app.GetTypes().Single(t => t.GetCustomAttributes(typeof(AreaIdentAttribute), false)
                .Cast<AreaIdentAttribute>().Any(a => a.AreaCode == areaCode));
            return (DocumentConverterBase)Activator.CreateInstance(type, true);
        }

        string MakeBill()
        {
            string xml = Path.Combine(dir, "bill.xml");
            File.WriteAllText(xml, "<Bill><Project>Road 7</Project><Item><Name>Earthwork</Name><Amount>1200.50</Amount></Item></Bill>");
            return xml;
        }

        [Fact]
        public void Region145_WithExtraArgs_CallsTheTenArgumentWriter_AndThePdfIsWritten()
        {
            string xml = MakeBill(), pdf = Path.Combine(dir, "bill.pdf");
            var writer = new BillPdfWriter();

            ConverterFor("145").ConvertXML2PDF(writer, writer.GetType(), xml, "", "", pdf, "SG", "1", "DQSHENFU", new[] { "extra" });

            Assert.Equal(new[] { "", xml, "", "", pdf, "SG", "1", "", "extra", "" }, writer.Calls.Single());
            string text = File.ReadAllText(pdf);
            Assert.StartsWith("%PDF", text);
            Assert.Contains("Amount: 1200.50", text);
        }

        [Fact]
        public void Region145_WithoutExtraArgs_TakesTheBasePath_WithArg7Cleared()
        {
            string xml = MakeBill(), pdf = Path.Combine(dir, "bill.pdf");
            var writer = new BillPdfWriter();

            ConverterFor("145").ConvertXML2PDF(writer, writer.GetType(), xml, "", "", pdf, "SG", "1", "DQSHENFU");

            Assert.Equal(new[] { "", xml, "", "", pdf, "SG", "1", "" }, writer.Calls.Single());
            Assert.True(File.Exists(pdf));
        }
    }
}
