using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Alvorio.Data;
using DalleRen;
using NorvoBex;
using Security.Tests.ZaldaLioCommon;
using SoftwareUsbKey;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Entities;
using TorveRex.Bizlogic.@global;
using Xunit;
using ZaldaLio.Common;

namespace Security.Tests.DalleRenPart
{
    /// <summary>
    /// 027's jobs on a project database made from the printer's Template.db3: fetching the
    /// company's credit data (GetHuiYuanInfo), printing the chosen credit materials as one
    /// watermarked PDF (ZDYZiLiaoInfo) and choosing a project manager's performance records
    /// (PMYeJiSelector).
    /// </summary>
    public class DalleRenJobTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dalleren-jobs-" + Guid.NewGuid().ToString("N"));
        private readonly string oldWindir = Environment.GetEnvironmentVariable("windir");
        private readonly string project;

        private readonly string oldArea = ShippedBasicDB().SoftWareArea;

        /// <summary>
        /// The region database of the start folder, the shipped one beside the tests (as the
        /// program's context reads it), whichever test touches BasicDB first.
        /// </summary>
        private static BasicDB ShippedBasicDB()
        {
            TBContext.Instance.IsMock = true;
            TBContext.Instance.BinPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            return BasicDB.Instance;
        }

        public DalleRenJobTests()
        {
            Directory.CreateDirectory(dir);
            // The context loads a region's plug-ins from every DLL of the region's folder beside the
            // start folder (Application.StartupPath\..\<area>): here the area names an empty folder.
            string area = Path.Combine(dir, "area");
            Directory.CreateDirectory(area);
            string beside = Path.GetFullPath(Path.Combine(Application.StartupPath, "..")).TrimEnd('/') + "/";
            BasicDB.Instance.SoftWareArea = Uri.UnescapeDataString(new Uri(beside).MakeRelativeUri(new Uri(area)).ToString());
            project = Path.Combine(dir, "project.db3");
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "DalleRen", "Template", "Template.db3");
            File.Copy(template, project);
        }

        public void Dispose()
        {
            BasicDB.Instance.SoftWareArea = oldArea;
            Environment.SetEnvironmentVariable("windir", oldWindir);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private DB Db()
        {
            return new DB(project, "", ProviderType.SQLite);
        }

        private TBContext Context()
        {
            var ctx = new TBContext();
            ctx.TemplateTmpPath = dir + "/";
            ctx.ProjectFileInfo.ProjectFile = project;
            ctx.ProjectFileInfo.CurrentProject = new ProjectInfor();
            return ctx;
        }

        // ---- the credit server: a SOAP service stand-in whose WSDL names the operations called ----

        private static string Wsdl(int port, params string[][] operations)
        {
            var types = new StringBuilder();
            var rest = new StringBuilder();
            var ports = new StringBuilder();
            var binds = new StringBuilder();
            foreach (string[] op in operations)
            {
                string name = op[0];
                types.Append("<s:element name=\"" + name + "\"><s:complexType><s:sequence>");
                foreach (string p in op.Skip(1))
                    types.Append("<s:element minOccurs=\"0\" maxOccurs=\"1\" name=\"" + p + "\" type=\"s:string\"/>");
                types.Append("</s:sequence></s:complexType></s:element>");
                types.Append("<s:element name=\"" + name + "Response\"><s:complexType><s:sequence><s:element minOccurs=\"0\" maxOccurs=\"1\" name=\"" + name + "Result\" type=\"s:string\"/></s:sequence></s:complexType></s:element>");
                rest.Append("<wsdl:message name=\"" + name + "SoapIn\"><wsdl:part name=\"parameters\" element=\"tns:" + name + "\"/></wsdl:message>");
                rest.Append("<wsdl:message name=\"" + name + "SoapOut\"><wsdl:part name=\"parameters\" element=\"tns:" + name + "Response\"/></wsdl:message>");
                ports.Append("<wsdl:operation name=\"" + name + "\"><wsdl:input message=\"tns:" + name + "SoapIn\"/><wsdl:output message=\"tns:" + name + "SoapOut\"/></wsdl:operation>");
                binds.Append("<wsdl:operation name=\"" + name + "\"><soap:operation soapAction=\"http://tempuri.org/" + name + "\" style=\"document\"/><wsdl:input><soap:body use=\"literal\"/></wsdl:input><wsdl:output><soap:body use=\"literal\"/></wsdl:output></wsdl:operation>");
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><wsdl:definitions xmlns:soap=\"http://schemas.xmlsoap.org/wsdl/soap/\" xmlns:tns=\"http://tempuri.org/\" xmlns:s=\"http://www.w3.org/2001/XMLSchema\" xmlns:wsdl=\"http://schemas.xmlsoap.org/wsdl/\" targetNamespace=\"http://tempuri.org/\">"
                + "<wsdl:types><s:schema elementFormDefault=\"qualified\" targetNamespace=\"http://tempuri.org/\">" + types + "</s:schema></wsdl:types>"
                + rest + "<wsdl:portType name=\"WebServiceSoap\">" + ports + "</wsdl:portType>"
                + "<wsdl:binding name=\"WebServiceSoap\" type=\"tns:WebServiceSoap\"><soap:binding transport=\"http://schemas.xmlsoap.org/soap/http\"/>" + binds + "</wsdl:binding>"
                + "<wsdl:service name=\"WebService\"><wsdl:port name=\"WebServiceSoap\" binding=\"tns:WebServiceSoap\"><soap:address location=\"http://127.0.0.1:" + port + "/WebService.asmx\"/></wsdl:port></wsdl:service></wsdl:definitions>";
        }

        private static string SoapAnswer(string operation, string result)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + operation + "Response xmlns=\"http://tempuri.org/\"><" + operation + "Result>" + SecurityElementEscape(result) + "</" + operation + "Result></"
                + operation + "Response></soap:Body></soap:Envelope>";
        }

        private static string SecurityElementEscape(string s)
        {
            return System.Security.SecurityElement.Escape(s ?? "");
        }

        /// <summary>GetHuiYuanInfo with its download step (Do) and the serial numbers it holds.</summary>
        private sealed class FetchForm : GetHuiYuanInfo
        {
            public string Sn { get { return CertSN; } }
            public void RunDo() { Do(); }
            public RadioButton[] Types { get { return panUserList.Controls.OfType<RadioButton>().ToArray(); } }
        }

        /// <summary>
        /// Runs <paramref name="ui"/> on a UI thread (message boxes answered yes) with the credit
        /// server's settings pointing at a SOAP stand-in on 127.0.0.1, which knows the company by
        /// the key's serial number and checks the request's checksum over it: it answers the
        /// identity types, then the credit data of the type asked (each call is noted in asked).
        /// </summary>
        private static void WithCreditServer(X509Certificate2 cert, List<string> asked, Action<TBContext> ui, Func<TBContext> context)
        {
            int port = TestSupport.FreePort();
            string wsdl = Wsdl(port,
                new[] { "GetUserTypeList", "strVolidata", "sysCode", "pwd", "certSN", "loginID", "dogNum" },
                new[] { "GetAllQyInfo3", "strVolidata", "sysCode", "pwd", "certSN", "loginID", "danWeiType" });
            Func<HttpListenerRequest, string, string> server = (request, body) =>
            {
                if (request.HttpMethod == "GET")
                    return wsdl;
                var xml = new XmlDocument();
                xml.LoadXml(body);
                XmlElement call = (XmlElement)xml.GetElementsByTagName("soap:Body")[0].FirstChild;
                Func<string, string> arg = n => call[n, "http://tempuri.org/"] == null ? "" : call[n, "http://tempuri.org/"].InnerText;
                asked.Add(call.LocalName);
                string sn = arg("certSN");
                bool valid = arg("strVolidata") == TorveRex.Bizlogic.ComFunction.GetMD5("**ALVORIO" + sn + arg("loginID") + arg("dogNum") + "##")
                    || arg("strVolidata") == TorveRex.Bizlogic.ComFunction.GetMD5("**ALVORIO" + sn + arg("loginID") + "##");
                if (call.LocalName == "GetUserTypeList")
                    return SoapAnswer(call.LocalName, valid && sn == cert.SerialNumber ? "13;14" : "");
                string company = valid && sn == cert.SerialNumber
                    ? "<Item><DanWeiGuid>DW-" + sn + "★1</DanWeiGuid><DanWeiName>单位" + sn + "</DanWeiName><FaRen>法人" + arg("danWeiType") + "</FaRen>"
                      + "<DetailZheng mc=\"营业执照\" Type=\"A001\"><File FileID=\"F-" + sn + "\" FileGuid=\"G1\"/></DetailZheng></Item>"
                    : "<Item><DanWeiGuid></DanWeiGuid></Item>";
                return SoapAnswer(call.LocalName, "<ZhengType><Main Type=\"A0\" mc=\"投标人基本情况信息\">" + company + "</Main></ZhengType>");
            };

            BasicDB basic = BasicDB.Instance;
            string[] saved = { basic.WebServiceIP, basic.IsNeedCADogNum, basic.Bid_KeyType };
            int savedCa = basic.Bid_CAType;
            using (TestSupport.Serve(port, server, "text/xml; charset=utf-8"))
            {
                try
                {
                    basic.WebServiceIP = "http://127.0.0.1:" + port + "/WebService.asmx";
                    basic.IsNeedCADogNum = "1";
                    basic.Bid_KeyType = "1";
                    basic.Bid_CAType = AlvorioCAType.ConvertType("ZALDANIA");
                    TestSupport.RunOnSta(() =>
                    {
                        MsgBox.ZaldaLioMock = true;
                        ui(context());
                    });
                }
                finally
                {
                    SoftwareKey.Unplug();
                    MsgBox.ZaldaLioMock = false;
                    basic.WebServiceIP = saved[0];
                    basic.IsNeedCADogNum = saved[1];
                    basic.Bid_KeyType = saved[2];
                    basic.Bid_CAType = savedCa;
                }
            }
        }

        /// <summary>Opens the form on the context and fetches the credit data of the identity type it preselects.</summary>
        private static void Fetch(TBContext ctx)
        {
            using (var form = new FetchForm { TBContext = ctx })
            {
                form.Show();
                Application.DoEvents();
                form.RunDo();
            }
        }

        [Fact]
        public void GetHuiYuanInfo_WithTheCaKeyPluggedIn_FetchesTheCompanysCreditDataIntoTheProject()
        {
            var cert = NorvoBex.SoftwareKeyDriverTests.MakeKeyCertificate("测试投标单位");
            var asked = new List<string>();
            WithCreditServer(cert, asked, ctx =>
            {
                // Without a key the CA requirement holds: the form does not open.
                using (var refused = new FetchForm { TBContext = ctx })
                    Assert.False(refused.OnPrepareOpen());

                SoftwareKey.PlugIn(cert, "123456");
                using (var form = new FetchForm { TBContext = ctx })
                {
                    Assert.True(form.OnPrepareOpen());
                    Assert.Equal(cert.SerialNumber, form.Sn);
                    form.Show();
                    Application.DoEvents();
                    Assert.Equal(new[] { "施工单位", "监理单位" }, form.Types.Select(r => r.Text).ToArray());
                    Assert.True(form.Types[0].Checked);

                    form.RunDo();
                }
            }, Context);

            Assert.Equal(new[] { "GetUserTypeList", "GetAllQyInfo3" }, asked.ToArray());
            DB db = Db();
            try
            {
                Assert.Equal("13", db.ExecuteToString("select danwetype from ProjectInfor"));
                DataView company = db.ExecuteDataView("select DWName,FaDingDBR,Guid,DanWeiType from QyXinYongList where IsNode=0");
                Assert.Equal(1, company.Count);
                Assert.Equal("单位" + cert.SerialNumber, company[0]["DWName"]);
                Assert.Equal("法人13", company[0]["FaDingDBR"]);
                Assert.Equal("DW-" + cert.SerialNumber + "★13", company[0]["Guid"]);
                Assert.Equal("F-" + cert.SerialNumber, db.ExecuteToString("select FileId from QyXinYongList where IsNode=2 and Type='A001'"));
            }
            finally
            {
                db.CloseConn();
            }
        }

        [Fact]
        public void GetHuiYuanInfo_FetchingAgain_KeepsTheCompanysTickAndTheFieldsEditedThatTheServerLeavesEmpty()
        {
            var cert = NorvoBex.SoftwareKeyDriverTests.MakeKeyCertificate("测试投标单位");
            WithCreditServer(cert, new List<string>(), ctx =>
            {
                SoftwareKey.PlugIn(cert, "123456");
                Fetch(ctx);
                // The user ticks the company and fills in its contact, which the server does not send.
                ctx.ProjectFileInfo.ExecuteNonQuery("update QyXinYongList set IsChoose=1, LianXiRen='王五', FaDingDBR='本地法人' where IsNode=0");
                Fetch(ctx);
            }, Context);

            DB db = Db();
            try
            {
                DataView company = db.ExecuteDataView("select IsChoose,LianXiRen,FaDingDBR from QyXinYongList where IsNode=0");
                Assert.Equal(1, company.Count);
                Assert.True(Convert.ToBoolean(company[0]["IsChoose"]));
                Assert.Equal("王五", company[0]["LianXiRen"]);
                Assert.Equal("法人13", company[0]["FaDingDBR"]); // what the server sends wins
            }
            finally
            {
                db.CloseConn();
            }
        }

        private string MakeImage(string name, Color color, int width, int height)
        {
            string path = Path.Combine(dir, name);
            using (var bmp = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(color);
                bmp.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        [Fact]
        public void ZDYZiLiaoInfo_PrintsTheChosenScansAsOneWatermarkedPdfWithBookmarks()
        {
            // The code reads its font from %windir%\fonts\simsun.ttc: windir names a folder whose
            // simsun.ttc is the served CJK font collection (Debian's fonts-wqy-zenhei).
            string windir = Path.Combine(dir, "windows");
            Directory.CreateDirectory(Path.Combine(windir, "fonts"));
            File.Copy("/usr/share/fonts/truetype/wqy/wqy-zenhei.ttc", Path.Combine(windir, "fonts", "simsun.ttc"));
            Environment.SetEnvironmentVariable("windir", windir);

            // The company's record, its chosen licence group and two scans; a third scan of a group
            // that is not chosen stays out.
            DB db = Db();
            try
            {
                db.ExecuteNonQuery("insert into QyXinYongList (Guid,DWName,mc,Type,IsNode,IsChoose) values ('G1','测试单位','投标人基本情况信息','A0',0,1)");
                db.ExecuteNonQuery("insert into QyXinYongList (Guid,DWName,mc,Type,IsNode,IsChoose) values ('G1','测试单位','营业执照','A001',1,1)");
                db.ExecuteNonQuery("insert into QyXinYongList (Guid,DWName,mc,Type,IsNode,IsChoose) values ('G1','测试单位','资质证书','A002',1,0)");
                db.ExecuteNonQuery("insert into QyXinYongList (Guid,mc,Type,FileId,IsNode,IsChoose) values ('G1','营业执照','A001','F1',2,1)");
                db.ExecuteNonQuery("insert into QyXinYongList (Guid,mc,Type,FileId,IsNode,IsChoose) values ('G1','营业执照','A001','F2',2,1)");
                db.ExecuteNonQuery("insert into QyXinYongList (Guid,mc,Type,FileId,IsNode,IsChoose) values ('G1','资质证书','A002','F3',2,1)");
            }
            finally
            {
                db.CloseConn();
            }
            var scans = new Dictionary<string, string>();
            foreach (string id in new[] { "F1", "F2", "F3" })
            {
                string scan = Path.Combine(dir, id + ".pdf");
                new Alvorio.Common.ConvertToPDF().ConvertImage2PDF(MakeImage(id + ".jpg", Color.White, 595, 842), scan);
                scans.Add(id + "☆" + (id == "F3" ? "资质证书" : "营业执照") + "☆A0☆G1", scan);
            }
            string water = MakeImage("water.jpg", Color.LightGray, 64, 48);
            string output = Path.Combine(dir, "资格审查资料扫描件.pdf");

            TestSupport.RunOnSta(() =>
            {
                using (var page = new ZDYZiLiaoInfo())
                {
                    page.TBContext.ProjectFileInfo.ProjectFile = project;
                    page.MergePDFFiles(scans, output, false, water);
                }
            });

            // The merged file, read as written (its outline strings are UTF-16 with a byte-order mark).
            string pdf = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(output));
            Func<string, string> title = t => "\u00fe\u00ff" + Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.BigEndianUnicode.GetBytes(t));
            Assert.Equal(2, Regex.Matches(pdf, @"/Type\s*/Page[^s]").Count);
            // The watermark (64 x 48) is drawn under each page, beside the scans (595 x 842).
            Assert.Matches(@"/Width 64\b", pdf);
            Assert.Matches(@"/Height 48\b", pdf);
            Assert.Equal(1, Regex.Matches(pdf, Regex.Escape(title("投标人基本情况信息"))).Count);
            Assert.Equal(2, Regex.Matches(pdf, Regex.Escape(title("营业执照"))).Count);
            Assert.Equal(0, Regex.Matches(pdf, Regex.Escape(title("资质证书"))).Count);
        }

        [Fact]
        public void Program_WithAnyArgumentButGXQuality_ShowsThePurchaseNoticeAndExits()
        {
            var seen = new List<string>();
            TestSupport.RunOnSta(() =>
            {
                // The notice is a message box: it is read and closed once shown.
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        var text = open.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        seen.Add(open.GetType().Name + ":" + (text == null ? open.Text : text.GetValue(open)));
                        open.Close();
                    }
                };
                timer.Start();
                try
                {
                    typeof(ZDYZiLiaoInfo).Assembly.GetType("DalleRen.Program")
                        .GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                        .Invoke(null, new object[] { new[] { "Quality" } });
                }
                finally
                {
                    timer.Dispose();
                }
            });
            Assert.Equal(new[] { "MessageBoxForm:请购买诚信库打印服务！" }, seen.ToArray());
        }

        private sealed class YeJiForm : PMYeJiSelector
        {
            public ListView List { get { return listView1; } }
        }

        [Fact]
        public void PMYeJiSelector_ListsTheManagersRecordsAndKeepsTheTicks()
        {
            DB db = Db();
            try
            {
                db.ExecuteNonQuery("insert into QyPMList (Guid,PmName,DanWeiGuid,IsNode,IsChoose) values ('P1','张三','D1',0,1)");
                db.ExecuteNonQuery("insert into QyYeJiList (Guid,PGuid,PName,DanWeiGuid,XMname,ZhongBiaoDate,MyType,IsNode,IsChoose) values ('Y1','P1','张三','D1','一号楼','2020-05-01',1,0,0)");
                db.ExecuteNonQuery("insert into QyYeJiList (Guid,PGuid,PName,DanWeiGuid,XMname,ZhongBiaoDate,MyType,IsNode,IsChoose) values ('Y2','P1','张三','D1','二号楼','2021-06-01',1,0,1)");
                db.ExecuteNonQuery("insert into QyYeJiList (Guid,PGuid,PName,DanWeiGuid,XMname,ZhongBiaoDate,MyType,IsNode,IsChoose) values ('Y3','P9','李四','D1','三号楼','2021-06-01',1,0,1)");
            }
            finally
            {
                db.CloseConn();
            }

            TestSupport.RunOnSta(() =>
            {
                using (var form = new YeJiForm { TBContext = Context(), CLBM = "A1" })
                {
                    form.Show();
                    Application.DoEvents();
                    var group = Assert.Single(form.List.Groups.Cast<ListViewGroup>());
                    Assert.Equal("张三", group.Header);
                    Assert.Equal(new[] { "一号楼", "二号楼" }, form.List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
                    Assert.Equal(new[] { false, true }, form.List.Items.Cast<ListViewItem>().Select(i => i.Checked).ToArray());

                    form.List.Items[0].Checked = true;
                    form.List.Items[1].Checked = false;
                    form.btnOK_Click(form, EventArgs.Empty);
                }
            });

            db = Db();
            try
            {
                DataView dv = db.ExecuteDataView("select Guid,IsChoose from QyYeJiList order by Guid");
                Assert.Equal(new[] { "Y1:True", "Y2:False", "Y3:True" },
                    dv.Cast<DataRowView>().Select(r => r["Guid"] + ":" + Convert.ToBoolean(r["IsChoose"])).ToArray());

                // A project team member (QyXMManageList MyType 2) lists the records of MyType 4,
                // and the tick is saved on those records.
                db.ExecuteNonQuery("insert into QyXMManageList (Guid,Name,DanWeiGuid,IsNode,IsChoose,myType) values ('M1','王五','D1',0,1,2)");
                db.ExecuteNonQuery("insert into QyYeJiList (Guid,PGuid,PName,DanWeiGuid,XMname,ZhongBiaoDate,MyType,IsNode,IsChoose) values ('Y4','M1','王五','D1','四号楼','2022-07-01',4,0,0)");
            }
            finally
            {
                db.CloseConn();
            }

            TestSupport.RunOnSta(() =>
            {
                using (var form = new YeJiForm { TBContext = Context(), tbWhere = "and MyType=2" })
                {
                    form.Show();
                    Application.DoEvents();
                    Assert.Equal(new[] { "四号楼" }, form.List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
                    form.List.Items[0].Checked = true;
                    form.btnOK_Click(form, EventArgs.Empty);
                }
            });

            db = Db();
            try
            {
                Assert.True(Convert.ToBoolean(db.ExecuteDataView("select IsChoose from QyYeJiList where Guid='Y4'")[0]["IsChoose"]));
            }
            finally
            {
                db.CloseConn();
            }
        }
    }
}
