/*
 * Adapts a certificate device to the NorvoBex.CommonCA base by overriding its hooks with fixed
 * values or with text fetched from StringTable by numeric id. EpClientJS builds on the base
 * class's script and adds a fixed run of lines. GetDeviceNum is the only member that goes outside
 * the process: it creates a COM object by CLSID and calls one of its methods by name through
 * reflection.
 */
using System;
using System.Text;
using System.Collections.Generic;
using CaContracts;

namespace DeviceCertificates
{
    internal class CertDeviceProvider: NorvoBex.CommonCA 
    {
        /// <summary>
        /// Built once in the constructor, and GetProgID returns this same array rather than a copy,
        /// so a caller that writes into it changes what later calls see.
        /// </summary>
        private string[] progIds; 

        public CertDeviceProvider()
        {
            this.progIds = new string[] { StringTable.StringTable.GetString2(2619948), "" };
        }

        public override int CAType()
        {
            return 264;
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = base.EpClientJS();
            // Each id is appended as one line in array order, so reordering the ids reorders the
            // emitted script.
            int[] scriptLineIds =
            {
                1460464, 2620010, 2620394, 2620780, 2621156, 2621536, 2622004,
                2612186, 2612500, 2622354, 434806, 2622728, 2623096, 2623348,
                2623694, 2624112, 2624390, 1836446, 846156
            };
            foreach (int lineId in scriptLineIds)
            {
                sb.AppendLine(StringTable.StringTable.GetString2(lineId));
            }
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(2624594));
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string GetDeviceNum()
        {
            try
            {
                // Any exception raised here is caught and turned into an empty string, so callers
                // cannot tell a failed lookup from an empty device number. This covers a failed
                // COM creation, a failed member call, and a null result on ToString.
                Type deviceComponentType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2615568)));
                object deviceComponent = Activator.CreateInstance(deviceComponentType);
                return deviceComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(2615644), System.Reflection.BindingFlags.InvokeMethod, null, deviceComponent, null).ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override int CheckUserPin(string pin)
        {
            // The pin is not examined, so every input, including null, yields 1.
            return 1;
        }

        public override int GetCerType()
        {
            return 0;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2615668) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2619600) }
            };
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
    }
}
