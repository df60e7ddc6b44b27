/*
 * Adapts the CaCustomized base class to one certificate provider by answering its queries with
 * fixed values, resource strings, or results from a COM component and a remote verification
 * service. DataVerifyOnServer reads a host:port setting, opens an SvsConnection for SvsVerifier,
 * and compares the data the server holds for a device number with the signed data it was given.
 * CheckUserPin and GetDeviceNum each create the COM object from a CLSID, make the same
 * three-argument setup call and then one further call, storing the instance in the shared
 * certComObject field. Errors are logged through WriteLog and turned into fallback return values
 * rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using SvsServices;
using CaCustomized = NorvoBex.BRAREREN.BRARERENImp;
using SvsConnections;
using NorvoBex;
using SvsResults;
using Resources;

namespace SignAdapters
{
    using ResourceStrings = global::Resources.ResourceStrings;
    internal class CaSignAdapter : CaCustomized
    {
        private string[] Signinfo;

        /// <summary>
        /// Holds the COM instance made by CheckUserPin or GetDeviceNum; each call replaces it with
        /// a new instance, and only GetDeviceNum resets it to null afterwards.
        /// </summary>
        private object certComObject;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaSignAdapter()
        {
            this.Signinfo = new string[2]
            {
        ResourceStrings.GetString(159050),
        ResourceStrings.GetString(316274)
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 146;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string signeddata, string oriData, string devicenum)
        {
            string host = ResourceStrings.GetString(159168);
            int port = 50010;
            string deviceNum = devicenum;
            string serverAddress = "";
            string result;
            try
            {
                // The setting must be "host:port": for example "svs:6000" splits into host "svs"
                // and port 6000. A value with no colon makes hostAndPort[1] throw, and a
                // non-numeric port makes Convert.ToInt32 throw; both land in the catch below.
                if (ConfigurationManager.AppSettings[ResourceStrings.GetString(159198)] != null)
                {
                    serverAddress = ConfigurationManager.AppSettings[ResourceStrings.GetString(159198)];
                    string[] hostAndPort = serverAddress.Split(':');
                    host = hostAndPort[0];
                    port = Convert.ToInt32(hostAndPort[1]);
                }
                else
                {
                    // A missing setting raises AlvorioCAException, which the catch block logs and
                    // turns into the 4400 result.
                    throw new AlvorioCAException(0, ResourceStrings.GetString(159224), null);
                }


                SvsConnection connection = SvsConnection.Create(host, port);

                SvsVerifier.SetConnection(connection);
                ///服务端验证
                SvsDataResult queryResult = SvsVerifier.QuerySignedData(deviceNum, "", false);
                // A positive code means the server returned data. Its bytes are decoded with the
                // system default encoding and compared exactly (case-sensitive) with signeddata. A
                // match gives resource 4504; a mismatch, a non-positive code or any exception
                // gives 4400. A null signeddata throws here and also ends as 4400.
                if (queryResult.GetResultCode() > 0)
                {
                    byte[] dataBytes = queryResult.GetData();
                    result = Encoding.Default.GetString(dataBytes);
                    result = ResourceStrings.GetString((signeddata.Equals(result) ? 4504 : 4400));
                }
                else
                {
                    result = ResourceStrings.GetString(4400);
                }


            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.GetString(159304) + ex.Message + Environment.NewLine + ResourceStrings.GetString(120120) + ex.StackTrace);
                result = ResourceStrings.GetString(4400);
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Appends 23 resource strings, each followed by a line break, so the order of the
            // calls is the order of lines in the returned text.
            StringBuilder script = new StringBuilder();
            script.AppendLine(ResourceStrings.GetString(161814));
            script.AppendLine(ResourceStrings.GetString(145922));
            script.AppendLine(ResourceStrings.GetString(432822));
            script.AppendLine(ResourceStrings.GetString(433446));
            script.AppendLine(ResourceStrings.GetString(434114));
            script.AppendLine(ResourceStrings.GetString(434736));
            script.AppendLine(ResourceStrings.GetString(148850));
            script.AppendLine(ResourceStrings.GetString(161948));
            script.AppendLine(ResourceStrings.GetString(149534));
            script.AppendLine(ResourceStrings.GetString(435254));
            script.AppendLine(ResourceStrings.GetString(162776));
            script.AppendLine(ResourceStrings.GetString(435628));
            script.AppendLine(ResourceStrings.GetString(163146));
            script.AppendLine(ResourceStrings.GetString(436098));
            script.AppendLine(ResourceStrings.GetString(163456));
            script.AppendLine(ResourceStrings.GetString(152516));
            script.AppendLine(ResourceStrings.GetString(161002));
            script.AppendLine(ResourceStrings.GetString(161456));
            script.AppendLine(ResourceStrings.GetString(436442));
            script.AppendLine(ResourceStrings.GetString(436872));
            script.AppendLine(ResourceStrings.GetString(154656));
            script.AppendLine(ResourceStrings.GetString(437422));
            script.AppendLine(ResourceStrings.GetString(164132));
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Same pattern as EpClientJS, with three lines.
            StringBuilder html = new StringBuilder();
            html.AppendLine(ResourceStrings.GetString(437836));
            html.AppendLine(ResourceStrings.GetString(438050));
            html.AppendLine(ResourceStrings.GetString(438258));
            return html;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return ResourceStrings.GetString(20854);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pinCode)
        {
            // The CLSID lookup and object creation sit outside the try block, so a failure here
            // reaches the caller instead of returning 2.
            Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.GetString(144338)));
            certComObject = Activator.CreateInstance(typeFromCLSID);
            int result;
            try
            {


                // Late-bound setup call, made with the same member name and arguments (a resource
                // string, 0, "") as in GetDeviceNum, before the PIN check.
                certComObject.GetType().InvokeMember(ResourceStrings.GetString(144512), BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public, null, certComObject, new object[3]
                {
            ResourceStrings.GetString(144738),
            0,
            ""
                });
                string pinReply = certComObject.GetType().InvokeMember(ResourceStrings.GetString(156046), BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public, null, certComObject, new object[1] { pinCode }).ToString();

                // Returns 1 when the reply text equals resource 4504 (the same string
                // DataVerifyOnServer returns on a match) and 0 otherwise. If any call throws,
                // including ToString on a null reply, the result is 2.
                result = ((pinReply.Equals(ResourceStrings.GetString(4504))) ? 1 : 0);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.GetString(120106) + ex.Message + Environment.NewLine + ResourceStrings.GetString(120120) + ex.StackTrace);
                result = 2;
            }

            return result;

        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            string result;
            try
            {
                // Here creation is inside the try block, so a missing COM class yields "" rather
                // than an exception.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.GetString(144338)));
                certComObject = Activator.CreateInstance(typeFromCLSID);

                certComObject.GetType().InvokeMember(ResourceStrings.GetString(144512), BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public, null, certComObject, new object[3]
                {
            ResourceStrings.GetString(144738),
            0,
            ""
                });

                // Late-bound call with no arguments; its reply, turned into a string, is the
                // device number that DataVerifyOnServer can then query the server with.
                string deviceNum = certComObject.GetType().InvokeMember(ResourceStrings.GetString(438462), BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, certComObject, new object[0]).ToString();
                result = deviceNum.ToString();

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.GetString(438514) + ex.Message + Environment.NewLine + ResourceStrings.GetString(120120) + ex.StackTrace);
                result = "";
            }
            finally
            {
                // Runs on success and failure alike, so certComObject is always null once this
                // method returns.
                certComObject = null;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call. Add throws ArgumentException if two of the key
            // resources resolve to the same string.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add(ResourceStrings.GetString(21008), ResourceStrings.GetString(21020));
            signInfo.Add(ResourceStrings.GetString(21032), ResourceStrings.GetString(438544));
            signInfo.Add(ResourceStrings.GetString(23024), ResourceStrings.GetString(440412));
            return signInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            return 9;
        }
    }
}
