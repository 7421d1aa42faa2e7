/*
 * Declares COM interop contracts and shared enums: two internal IUnknown interfaces that exchange
 * media data and an owner reference, the OLE property-page interface with its GUID array, and two
 * outgoing event interfaces exposed as .NET events through ComEventInterface and the handler
 * delegates. No method bodies are shown; all behaviour lives in the COM objects and the
 * runtime-generated event providers. Member order and marshalling attributes form the binary
 * contract, so reordering or retyping a member changes which native slot is called.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Quarinix.Common
{
	/// <summary>
	/// IUnknown-based, so calls bind by vtable slot in declaration order, not by name.
	/// </summary>
	[ComImport]
	[Guid("2716DF52-D42D-4134-8B15-CB2155409AB1")]
	[TypeLibType(0x190)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IGXMediaTemp
	{
		/// <summary>
		/// Data crosses as a VARIANT in both directions. Target comes first here but last in
		/// UpdateMediaData, so keep the argument order as declared.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[TypeLibFunc(0x440)]
		void GetMediaData([In] int Target, [In][Out][MarshalAs(UnmanagedType.Struct)] ref object Data);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[TypeLibFunc(0x440)]
		void UpdateMediaData([In][MarshalAs(UnmanagedType.Struct)] ref object Data, [In] int Target);
	}

	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeLibType(0x190)]
	[Guid("8803B076-9725-44C2-BAA7-DA91FCCEA469")]
	internal interface IGXObjectTemp
	{
		/// <summary>
		/// Marshalled as a raw IUnknown pointer, so any COM object can be assigned, not only an
		/// automation object.
		/// </summary>
		[DispId(1)]
		object Owner
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.IUnknown)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: MarshalAs(UnmanagedType.IUnknown)]
			set;
		}
	}

	[ComImport]
	[Guid("B196B28B-BAB4-101A-B69C-00AA00341D07")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISpecifyPropertyPages
	{
		/// <summary>
		/// The callee fills the struct; the caller reads cElems GUIDs starting at pElems.
		/// </summary>
		void GetPages(ref CAUUID pPages);
	}

	/// <summary>
	/// OLE counted array of GUIDs, as ISpecifyPropertyPages.GetPages fills it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CAUUID
	{
		public int cElems;
		/// <summary>
		/// Points to cElems consecutive 16-byte GUIDs; with cElems = 3 the block is 48 bytes, read
		/// by stepping the pointer 16 bytes each time.
		/// </summary>
		public IntPtr pElems;
	}

	/// <summary>
	/// Outgoing interface of a media component that raises only error and received events.
	/// </summary>
	[ComImport]
	[Guid("5E11FE91-C430-11D4-8EFB-00A024AB1498")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IGXEvents
	{
		void OnError(string error);

		/// <summary>
		/// isPacket crosses as a single byte (U1), not a 4-byte Win32 BOOL.
		/// </summary>
		void OnReceived(ref object data, [MarshalAs(UnmanagedType.U1)] bool isPacket, string senderInfo);
	}

	/// <summary>
	/// Outgoing interface of a media component. Member order fixes the vtable slots.
	/// </summary>
	[ComImport]
	[Guid("3A204D99-6402-4231-A24E-58107CAC6FB8")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IGXEvents2
	{
		void OnAcceptClient(MediaType mediaType, object info, out bool accept);

		void OnClientConnected(MediaType mediaType, object info);

		void OnClientDisconnected(MediaType mediaType, object info);

		void OnDirty(object sender, [MarshalAs(UnmanagedType.U1)] bool isDirty);

		void OnError(string error);

		void OnMediaStateChange(MediaState mediaState, ref bool result);

		void OnReceived(ref object data, [MarshalAs(UnmanagedType.U1)] bool isPacket, string senderInfo);
	}

	/// <summary>
	/// .NET events of IGXEvents. The runtime creates IGXEvents_EventProvider for the source.
	/// </summary>
	[ComEventInterface(typeof(IGXEvents), typeof(IGXEvents_EventProvider))]
	[ComVisible(false)]
	public interface GXEvents
	{
		/// <summary>
		/// Adding a handler makes the runtime provider connect to the source's connection point;
		/// removing the last handler disconnects it.
		/// </summary>
		event MediaErrorEventHandler OnError;

		event MediaReceivedEventHandler OnReceived;
	}

	/// <summary>
	/// .NET events of IGXEvents2. The runtime creates IGXEvents2_EventProvider for the source.
	/// </summary>
	[ComEventInterface(typeof(IGXEvents2), typeof(IGXEvents2_EventProvider))]
	[ComVisible(false)]
	public interface GXEvents2
	{
		event MediaAcceptClientEventHandler OnAcceptClient;

		event MediaClientConnectedEventHandler OnClientConnected;

		event MediaClientDisconnectedEventHandler OnClientDisconnected;

		event MediaDirtyEventHandler OnDirty;

		event MediaErrorEventHandler OnError;

		event MediaStateChangeEventHandler OnMediaStateChange;

		event MediaReceivedEventHandler OnReceived;
	}

	/// <summary>
	/// BugTrap report flags.
	/// </summary>
	[Flags]
	public enum FlagsType
	{
		/// <summary>
		/// Combine with |: DetailedMode | ScreenCapture gives 0x21.
		/// </summary>
		None = 0x0,
		DetailedMode = 0x1,
		EditMail = 0x2,
		AttachReport = 0x4,
		ListProcesses = 0x8,
		ShowAdvancedUI = 0x10,
		ScreenCapture = 0x20,
		NativeInfo = 0x40,
		InterceptSUEF = 0x80,
		DescribeError = 0x100,
		RestartApp = 0x200
	}

	public enum IdentificationModes
	{
		Active = 4,
		None = 0,
		Parent = -2,
		Protocol = 1,
		Query = 2
	}

	[ComVisible(false)]
	public delegate void MediaAcceptClientEventHandler(MediaType mediaType, object info, out bool accept);

	[ComVisible(false)]
	public delegate void MediaClientConnectedEventHandler(MediaType mediaType, object info);

	[ComVisible(false)]
	public delegate void MediaClientDisconnectedEventHandler(MediaType mediaType, object info);

	[ComVisible(false)]
	public delegate void MediaDirtyEventHandler(object sender, [MarshalAs(UnmanagedType.U1)] bool isDirty);

	[ComVisible(false)]
	public delegate void MediaErrorEventHandler(string error);

	[ComVisible(false)]
	public delegate void MediaReceivedEventHandler([In][MarshalAs(UnmanagedType.Struct)] ref object data, [In][MarshalAs(UnmanagedType.U1)] bool isPacket, [In][MarshalAs(UnmanagedType.BStr)] string senderInfo);

	/// <summary>
	/// States that a media reports in OnMediaStateChange.
	/// </summary>
	public enum MediaState
	{
		Closed = 0x0,
		Open = 0x1
	}

	[ComVisible(false)]
	public delegate void MediaStateChangeEventHandler(MediaState mediaState, out bool result);

	/// <summary>
	/// Not marked [Flags], and values share bits: Sms 0x22 contains Net's 0x2, so Sms.HasFlag(Net)
	/// is true. Compare with == instead.
	/// </summary>
	public enum MediaType
	{
		Canopen = 0x80,
		Dialup = 0x51,
		Email = 0x800,
		File = 0x100,
		Ftp = 0x400,
		Gprs = 0x31,
		Net = 0x2,
		None = 0x0,
		Ping = 0x200,
		Serial = 0x1,
		Sms = 0x22,
		Snmp = 0x11,
		Terminal = 0x42,
		Usb = 0x60
	}

	[Flags]
	public enum MinidumpType
	{
		/// <summary>
		/// Normal is 0, so x.HasFlag(Normal) is true for every x; test for Normal with ==.
		/// </summary>
		NoDump = 0x800,
		WithoutOptionalData = 0x400,
		WithPrivateReadWriteMemory = 0x200,
		WithProcessThreadData = 0x100,
		FilterModulePaths = 0x80,
		WithIndirectlyReferencedMemory = 0x40,
		WithUnloadedModules = 0x20,
		ScanMemory = 0x10,
		FilterMemory = 0x8,
		WithHandleData = 0x4,
		WithFullMemory = 0x2,
		WithDataSegs = 0x1,
		Normal = 0x0
	}

	public enum OperationModes
	{
		/// <summary>
		/// -1 has every bit set, so All &amp; Client gives Client and All &amp; Server gives
		/// Server.
		/// </summary>
		All = -1,
		Client = 0x1,
		None = 0x0,
		Server = 0x2
	}

	[Flags]
	public enum PacketParts
	{
		/// <summary>
		/// Header | Data | Markers gives 7, the value for a whole packet.
		/// </summary>
		Data = 0x2,
		Header = 0x1,
		Markers = 0x4
	}

	public enum PacketStates
	{
		DeviceError = 0x3,
		Ok = 0x0,
		SendFailed = 0x2,
		Timeout = 0x1
	}

	public enum VariantType
	{
		/// <summary>
		/// Array 0x2000 and VBArray 0x1000 are single high bits, while the other members sit below
		/// them. An or-ed value such as Array | Int32 = 0x2003 has no member name.
		/// </summary>
		Array = 0x2000,
		Bcd = 0x25,
		Bit = 0x24,
		Bool = 0xB,
		Date = 0x20,
		DateTime = 0x7,
		Double = 0x5,
		Float = 0x4,
		HexString = 0xFFF,
		Int16 = 0x2,
		Int32 = 0x3,
		Int64 = 0x14,
		Int8 = 0x10,
		IpAddress = 0x23,
		LsbHexString = 0x46,
		None = 0x0,
		OctetString = 0x22,
		String = 0x8,
		Time = 0x21,
		UInt16 = 0x12,
		UInt32 = 0x13,
		UInt64 = 0x15,
		UInt8 = 0x11,
		Variant = 0xC,
		VBArray = 0x1000
	}
}

namespace Quarinix.Common.LogWriter
{
	public enum LogSender
	{
		/// <summary>
		/// Powers of two but not [Flags]; Device | Media gives 0xA, which has no name, and ToString
		/// prints the number.
		/// </summary>
		Device = 0x2,
		DeviceList = 0x1,
		Media = 0x8,
		None = 0x0,
		Server = 0x4
	}

	public enum LogStates
	{
		/// <summary>
		/// Same layout as LogSender: each state is its own bit, so or-ed masks such as Error |
		/// Warning = 0x18 have no member name.
		/// </summary>
		Error = 0x10,
		Info = 0x4,
		None = 0x0,
		Receive = 0x20,
		Send = 0x40,
		Settings = 0x2,
		Warning = 0x8
	}
}
