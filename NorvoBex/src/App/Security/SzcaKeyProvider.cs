/*
 * Adapts an ActiveX key device to the CertSignerProvider.CertAuthorityAdapter base by overriding
 * its hooks: a fixed type code, client script and object markup built from string table entries,
 * signing-info pairs, and two device operations. CheckUserPin and GetDeviceNum each build their
 * own AxSZCAPKIA control, host it on a new form between BeginInit and EndInit, select the same
 * provider name, then make one device call. No fields are kept, so calls share no state and need
 * no particular order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;

namespace App.Security
{
    class SzcaKeyProvider : CertSignerProvider.CertAuthorityAdapter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed code identifying this adapter kind to anything that reads CAType; it must stay
            // unique among adapters if callers switch on it.
            return 106;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbc = new StringBuilder();
            // The inherited UseCustomLayOut flag picks one of two script sequences. Both emit
            // exactly 20 lines, share the first two entries and entries 12 and 14 to 19, and
            // differ in entries 3 to 11, 13 and the last line, so edits to shared lines must be
            // made in both branches.
            if (UseCustomLayOut)
            {
                sbc.AppendLine(StringTable.StringTable.GetString2(502272));
                sbc.AppendLine(StringTable.StringTable.GetString2(502300));
                sbc.AppendLine(StringTable.StringTable.GetString2(1022020));
                sbc.AppendLine(StringTable.StringTable.GetString2(523134));
                sbc.AppendLine(StringTable.StringTable.GetString2(503316));
                sbc.AppendLine(StringTable.StringTable.GetString2(504154));
                sbc.AppendLine(StringTable.StringTable.GetString2(504654));
                sbc.AppendLine(StringTable.StringTable.GetString2(523660));
                sbc.AppendLine(StringTable.StringTable.GetString2(398994));
                sbc.AppendLine(StringTable.StringTable.GetString2(505574));
                sbc.AppendLine(StringTable.StringTable.GetString2(505876));
                sbc.AppendLine(StringTable.StringTable.GetString2(329266));
                sbc.AppendLine(StringTable.StringTable.GetString2(506402));
                sbc.AppendLine(StringTable.StringTable.GetString2(507042));
                sbc.AppendLine(StringTable.StringTable.GetString2(1022198));
                sbc.AppendLine(StringTable.StringTable.GetString2(1022914));
                sbc.AppendLine(StringTable.StringTable.GetString2(507518));
                sbc.AppendLine(StringTable.StringTable.GetString2(508076));
                sbc.AppendLine(StringTable.StringTable.GetString2(1023492));
                sbc.AppendLine(StringTable.StringTable.GetString2(1023912));
            }
            else
            {
                // Same opening two entries as the custom branch, so both scripts start alike and
                // only the middle and final lines change.
                sbc.AppendLine(StringTable.StringTable.GetString2(502272));
                sbc.AppendLine(StringTable.StringTable.GetString2(502300));
                sbc.AppendLine(StringTable.StringTable.GetString2(1024336));
                sbc.AppendLine(StringTable.StringTable.GetString2(509640));
                sbc.AppendLine(StringTable.StringTable.GetString2(510252));
                sbc.AppendLine(StringTable.StringTable.GetString2(511276));
                sbc.AppendLine(StringTable.StringTable.GetString2(511890));
                sbc.AppendLine(StringTable.StringTable.GetString2(1024512));
                sbc.AppendLine(StringTable.StringTable.GetString2(513040));
                sbc.AppendLine(StringTable.StringTable.GetString2(1024936));
                sbc.AppendLine(StringTable.StringTable.GetString2(513748));
                sbc.AppendLine(StringTable.StringTable.GetString2(329266));
                sbc.AppendLine(StringTable.StringTable.GetString2(514372));
                sbc.AppendLine(StringTable.StringTable.GetString2(507042));
                sbc.AppendLine(StringTable.StringTable.GetString2(1022198));
                sbc.AppendLine(StringTable.StringTable.GetString2(1022914));
                sbc.AppendLine(StringTable.StringTable.GetString2(507518));
                sbc.AppendLine(StringTable.StringTable.GetString2(508076));
                sbc.AppendLine(StringTable.StringTable.GetString2(1023492));
                sbc.AppendLine(StringTable.StringTable.GetString2(1025324));
            }
            // Lines come back in append order, each ended by AppendLine's newline, so moving a
            // call reorders the emitted script.
            return sbc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {

            StringBuilder sbc = new StringBuilder();
            // Object markup is two fixed entries that do not depend on UseCustomLayOut.
            sbc.AppendLine(StringTable.StringTable.GetString2(515180));
            sbc.AppendLine(StringTable.StringTable.GetString2(515394));
            return sbc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // No control name is supplied for this adapter, so callers get an empty string.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {

            // This adapter adds no extra script, so callers receive an empty builder rather than
            // null.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            AxSZCAPKIALib.AxSZCAPKIA m_axSZCAPKIA = null;
            try
            {
                // The control is added to a form between BeginInit and EndInit so it has a parent
                // when initialisation finishes, before any Ax call is made on it.
                m_axSZCAPKIA = new AxSZCAPKIALib.AxSZCAPKIA();
                ((System.ComponentModel.ISupportInitialize)(m_axSZCAPKIA)).BeginInit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                frm.Controls.Add((Control)m_axSZCAPKIA);
                ((System.ComponentModel.ISupportInitialize)(m_axSZCAPKIA)).EndInit();
                m_axSZCAPKIA.AxInit();
                // Same provider key as in GetDeviceNum, so both operations address one provider;
                // change them together.
                m_axSZCAPKIA.AxSetCSP(StringTable.StringTable.GetString2(999796));
                // Result mapping: AxLoginKey returning 0 gives 1, any other value gives 0, and an
                // exception gives 2, so callers get three distinct outcomes.
                if (m_axSZCAPKIA.AxLoginKey(pin) == 0)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception ex)
            {
                // Logs the exception text and stack trace, joined by a newline and prefixed by
                // string table entries; the stack-trace prefix is shared with GetDeviceNum.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1025678) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1025712) + ex.StackTrace);
                return 2;
            }
            finally
            {

            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> infolist = new Dictionary<string, string>();
            // Three fixed pairs; Dictionary.Add throws ArgumentException on a repeated key, so the
            // three key entries must stay distinct.
            infolist.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            infolist.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(999944));
            infolist.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1003252));
            return infolist;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxSZCAPKIALib.AxSZCAPKIA m_axSZCAPKIA = null;
            try
            {
                m_axSZCAPKIA = new AxSZCAPKIALib.AxSZCAPKIA();
                ((System.ComponentModel.ISupportInitialize)(m_axSZCAPKIA)).BeginInit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                frm.Controls.Add((Control)m_axSZCAPKIA);
                ((System.ComponentModel.ISupportInitialize)(m_axSZCAPKIA)).EndInit();
                // Only the provider is set here before reading the serial number; AxInit is called
                // in CheckUserPin but not in this path.
                m_axSZCAPKIA.AxSetCSP(StringTable.StringTable.GetString2(999796));
                // The device's serial value is converted to text with ToString before the control
                // is released.
                string result = m_axSZCAPKIA.AxGetKeySeriesNumber().ToString();
                // The control is disposed right after the read, so the result must be taken before
                // this line.
                m_axSZCAPKIA.Dispose();
                if (result == null)
                { result = ""; }
                return result;

            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as an empty string, so callers cannot tell a
                // failed read from an empty serial.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1025738) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1025712) + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Returning false tells the base adapter that this provider needs no root certificate
            // check.
            return false;
        }
    }
}
