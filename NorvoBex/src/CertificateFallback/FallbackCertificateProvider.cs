/*
 * Minimal NorvoBex.CommonCA provider that supplies only page-side pieces: the markup and epInit
 * script that create an EpKeyDevice object in the browser, fixed answers for CA type, PIN check
 * and certificate kind, and no extra script includes. It overrides none of the certificate,
 * signing or envelope members.
 */
using System.Text;
using System;

namespace CertificateFallback
{
    class FallbackCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Empty array, so GetProgID reports no ProgIDs.
        /// </summary>
        private string[] m_sProgid = { }; //取得Progid

        public override int CAType()
        {
            return 276;
        }

        public override string[] GetProgID()
        {
            return m_sProgid;
        }


        /// <summary>
        /// 省平台环境
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Same probing script as CertificateProvider13.EpClientJS, but for an EpKeyDevice
            // object with its own class id. d runs through 2, 4, … 2^64, and the first d for which
            // caInit is nonzero and certInit(d) is non-empty is returned; otherwise the script
            // returns 0.
            System.Text.StringBuilder vResult = new System.Text.StringBuilder();
            vResult.AppendLine("function epInit() {");
            vResult.AppendLine("    if(window.EpKeyDevice == null){");
            vResult.AppendLine("      var epSDObject = document.createElement(\"object\");");
            vResult.AppendLine("      epSDObject.name = \"EpKeyDevice\";");
            vResult.AppendLine("      epSDObject.id = \"EpKeyDevice\";");
            vResult.AppendLine("      epSDObject.width = 0;");
            vResult.AppendLine("      epSDObject.height = 0;");
            vResult.AppendLine("      epSDObject.classid = \"clsid:7506404F-B4D0-4ca6-AC72-42AEB75B22BA\";");
            vResult.AppendLine("      epSDObject.codebase = \"EpCabSetup.CAB#version=8,0,0,7902\";");
            vResult.AppendLine("      document.body.insertAdjacentElement(\"afterBegin\", epSDObject);");
            vResult.AppendLine("    }");
            vResult.AppendLine("    d = 1;");
            vResult.AppendLine("    for (var e = 0; e < 64; ++e) {");
            vResult.AppendLine("        d = d * 2;");
            vResult.AppendLine("        try {");
            vResult.AppendLine("            if (0 == EpKeyDevice.caInit(d))");
            vResult.AppendLine("                continue;");
            vResult.AppendLine("            if (certInit(d) != \"\")");
            vResult.AppendLine("                return d;");
            vResult.AppendLine("        } catch (f) {");
            vResult.AppendLine("            continue;");
            vResult.AppendLine("        }");
            vResult.AppendLine("    }");
            vResult.AppendLine("     return 0;");
            vResult.AppendLine("}");
            return vResult;
        }
        /// <summary>
        /// 省平台环境
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder vResult = new System.Text.StringBuilder();
            // Static markup for the same EpKeyDevice object that epInit creates.
            vResult.AppendLine("<object width=\"0\" height=\"0\" classid=\"clsid:7506404F-B4D0-4ca6-AC72-42AEB75B22BA\" id=\"EpKeyDevice\"></object>");
            return vResult;
        }
        /// <summary>
        /// 省平台环境
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "True";//True|File|Index
        }

        #region 具体服务用

        /// <summary>
        /// 验证PIN码
        /// </summary>
        /// <param name="CerDataText"></param>
        /// <returns></returns>
        public override int CheckUserPin(string CerDataText)
        {
            // Returns 2 without inspecting CerDataText.
            return 2;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 获取 IE导航至云签平台版本信息  用于兼容CAB版本定制化需求	
        /// </summary>
        /// <returns></returns>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // The SysIndex and ClassID values are the same as those
            // CertificateProvider13.T_SignInfo returns.
            return new System.Collections.Generic.Dictionary<string, string>() {
                { "CaTypeJS",""},
                {"SysIndex","8.0.0.10792"},
                {"ClassID","9B96E7B5-39A7-4A3B-B13E-1B9FE3974B69"}
            };
        }
        #endregion

        #region JS页面提交服务器数据源

        /// <summary>
        /// 页面引用的脚本
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so pages using this provider get no script tags.
            return new System.Text.StringBuilder();
        }
        #endregion
    }
}
