// STAND-IN for the Hawk download engine's COM interop assembly WELROTRO.Interop.EtecHawk,
// which is not available here. Declarations only: what WELROTRO.DownloadImageHelper uses.
using System;
using System.Runtime.InteropServices;

namespace WELROTRO.Interop.EtecHawk
{
	/// <summary>
	/// Address space of a resource on the device.
	/// </summary>
	public enum ADDRESS_SPACE
	{
		ADDRESS_SPACE_ABSOLUTE,
		ADDRESS_SPACE_DPROP,
		ADDRESS_SPACE_QPROP,
		ADDRESS_SPACE_WPROP
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct RESOURCE_LOCATION
	{
		public ADDRESS_SPACE addrSpace;
		public uint dwStartAddr;
		public ushort wObjectIdx;
		public ushort wPropertyId;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct IMAGE_SEGMENT
	{
		public RESOURCE_LOCATION loc;
		public uint cbData;
		public IntPtr pData;
		public IntPtr pMask;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct IMAGE_SEGMENTS
	{
		public uint cSegments;
		public IntPtr pSegments;
	}

	/// <summary>
	/// The COM stream, read byte by byte by the library.
	/// </summary>
	[ComImport, Guid("0000000C-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IStream
	{
		void RemoteRead(out byte pv, uint cb, out uint pcbRead);
	}

	/// <summary>
	/// The engine's ADM1 interpreter; its class id begins every procedure stream.
	/// </summary>
	[Guid("393C3151-0D34-460A-9EDF-1C17A6B7DA0A")]
	public class Adm1InterpreterClass
	{
	}
}
