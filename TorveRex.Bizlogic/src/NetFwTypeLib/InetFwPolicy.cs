/*
 * Declares COM interop interfaces for the Windows Firewall manager, with only the members this
 * program calls. Access runs down a chain: INetFwMgr.LocalPolicy gives an INetFwPolicy, whose
 * CurrentProfile gives an INetFwProfile. That profile exposes the globally open ports and the
 * authorized applications. Each of these is an enumerable collection whose entries are added or
 * removed through Add and Remove. The TypeIdentifier attribute marks these as embedded interop
 * types, matched to the real COM types by GUID. Each declaration must therefore keep its GUID,
 * member order and DispId values exactly as they are.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections;

namespace NetFwTypeLib
{
    /// <summary>
    /// Entry reached from INetFwMgr.LocalPolicy; only the active profile is read from it.
    /// </summary>
    [ComImport, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), TypeIdentifier]
    public interface INetFwPolicy
    {
        [DispId(1)]
        INetFwProfile CurrentProfile { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    }

    [ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), TypeIdentifier]
    public interface INetFwProfile
    {
        /// <summary>
        /// Only the members used are declared; the gap methods hold the vtable slots of the others,
        /// so member order and gap sizes matter, as do the DispId values.
        /// </summary>
        void _VtblGap1_11();
        /// <summary>
        /// Declared after eleven reserved slots, so this getter lands in the twelfth vtable slot of
        /// the real interface.
        /// </summary>
        [DispId(8)]
        INetFwOpenPorts GloballyOpenPorts { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(8)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// The number after the last underscore is the count of slots skipped; one slot here
        /// separates the two getters.
        /// </summary>
        void _VtblGap2_1();
        [DispId(10)]
        INetFwAuthorizedApplications AuthorizedApplications { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(10)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7"), TypeIdentifier]
    public interface INetFwOpenPort
    {
        [DispId(1)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [param: MarshalAs(UnmanagedType.BStr), In] set; }
        /// <summary>
        /// Skips two slots between Name and Protocol, so DispId 2 has no member here.
        /// </summary>
        void _VtblGap1_2();
        [DispId(3)]
        NET_FW_IP_PROTOCOL_ Protocol { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [param: In] set; }
        [DispId(4)]
        int Port { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [param: In] set; }
        [DispId(5)]
        NET_FW_SCOPE_ Scope { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [param: In] set; }
        /// <summary>
        /// Skips two slots between Scope and Enabled.
        /// </summary>
        void _VtblGap2_2();
        [DispId(7)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] [param: In] set; }
    }

    [ComImport, Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), TypeIdentifier]
    public interface INetFwAuthorizedApplication
    {
        [DispId(1)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [param: MarshalAs(UnmanagedType.BStr), In] set; }
        [DispId(2)]
        string ProcessImageFileName { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] [param: MarshalAs(UnmanagedType.BStr), In] set; }
        /// <summary>
        /// Skips six slots, placing Enabled after the members between ProcessImageFileName and it.
        /// </summary>
        void _VtblGap1_6();
        [DispId(6)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [param: In] set; }
    }



    /// <summary>
    /// Collection of port entries; an entry is found again for removal by its port number and
    /// protocol together.
    /// </summary>
    [ComImport, Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2"), TypeIdentifier]
    public interface INetFwOpenPorts : IEnumerable
    {
        /// <summary>
        /// Reserves the slot ahead of Add.
        /// </summary>
        void _VtblGap1_1();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] INetFwOpenPort Port);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void Remove([In] int portNumber, [In] NET_FW_IP_PROTOCOL_ ipProtocol);
        void _VtblGap2_1();
        /// <summary>
        /// DispId -4 is the standard enumerator dispatch id; the custom marshaler turns the
        /// returned COM enumerator into an IEnumerator so foreach works.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Values are passed straight to the firewall, so they must keep their numbers.
    /// </summary>
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_PROTOCOL_")]
    public enum NET_FW_IP_PROTOCOL_
    {
        /// <summary>
        /// TCP and UDP use their IP protocol numbers, 6 and 17.
        /// </summary>
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        /// <summary>
        /// Lies above every one-byte protocol number, so it cannot clash with a real protocol.
        /// </summary>
        NET_FW_IP_PROTOCOL_ANY = 256,
    }

    /// <summary>
    /// Members take the implicit values 0 to 3 in declaration order, so reordering them changes
    /// what is sent.
    /// </summary>
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_")]
    public enum NET_FW_SCOPE_
    {
        NET_FW_SCOPE_ALL,
        NET_FW_SCOPE_LOCAL_SUBNET,
        NET_FW_SCOPE_CUSTOM,
        NET_FW_SCOPE_MAX
    }

    /// <summary>
    /// Root of the chain; LocalPolicy leads on to the current profile.
    /// </summary>
    [ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), TypeIdentifier]
    public interface INetFwMgr
    {
        [DispId(1)]
        INetFwPolicy LocalPolicy { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }


    [ComImport, Guid("644EFD52-CCF9-486C-97A2-39F352570B30"), TypeIdentifier]
    public interface INetFwAuthorizedApplications : IEnumerable
    {
        void _VtblGap1_1();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] INetFwAuthorizedApplication app);
        /// <summary>
        /// Entries here are identified by their image file name, not by their display name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void Remove([In, MarshalAs(UnmanagedType.BStr)] string imageFileName);
        void _VtblGap2_1();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

}
