/*
 * Holds a private copy of a segment's bytes, an optional mask and the resource location they
 * belong to, and converts to and from the native IMAGE_SEGMENT struct. The constructors copy the
 * data and mask arrays, so later changes to the caller's arrays don't reach the segment, but the
 * Data and Mask properties hand out the internal arrays themselves. Each read of AsNativeSegment
 * allocates new COM task memory, which the caller must release by passing the struct to
 * CleanupNative.
 */
using System;
using System.Runtime.InteropServices;
using WELROTRO.Interop.EtecHawk;

namespace WELROTRO.DownloadImageHelper
{
	/// <summary>
	/// <para>
	/// Wraps a segment, comprised of a memory space, a starting address and a length.
	/// The interface mimicks that of NPIASN1ADM1. Use this interface instead.
	/// </para>
	/// </summary>
	public class ImageSegment
	{
		private ResourceLocation _resourceLocation;
		private byte[] _mask;
		private byte[] _data;

		public ImageSegment(ResourceLocation resourceLocation, byte[] data)
		{
			_resourceLocation = resourceLocation;
			_data = new byte[data.GetLength(0)];
			Array.Copy(data, 0, _data, 0, data.GetLength(0));
		}

		/// <summary>
		/// The mask keeps its own length, which need not match the data length.
		/// </summary>
		public ImageSegment(ResourceLocation resourceLocation, byte[] data, byte[] mask)
		{
			_resourceLocation = resourceLocation;
			_data = new byte[data.GetLength(0)];
			_data.Initialize();
			Array.Copy(data, 0, _data, 0, data.GetLength(0));
			
			_mask = new byte[mask.GetLength(0)];
			_mask.Initialize();
			Array.Copy(mask, 0, _mask, 0, mask.GetLength(0));
		}

		/// <summary>
		/// Copies cbData bytes from the data pointer and, when the mask pointer is non-zero, the
		/// same count from the mask pointer; a zero mask pointer leaves Mask null.
		/// </summary>
		internal ImageSegment(IMAGE_SEGMENT nativeSegment)
		{
			_resourceLocation = new ResourceLocation(nativeSegment.loc.addrSpace, nativeSegment.loc.dwStartAddr, nativeSegment.loc.wObjectIdx, nativeSegment.loc.wPropertyId);
			_data = new byte[nativeSegment.cbData];
			_data.Initialize();
			Marshal.Copy(nativeSegment.pData, _data, 0, (int)nativeSegment.cbData);
			if( nativeSegment.pMask != IntPtr.Zero) 
			{
				_mask = new byte[nativeSegment.cbData];
				_mask.Initialize();
				Marshal.Copy(nativeSegment.pMask, _mask, 0, (int)nativeSegment.cbData);
			}
		}

		/// <summary>
		/// Allocates fresh task memory for the data and, only when a mask exists, for the mask, so
		/// pMask stays zero without one; every struct read here must later go to CleanupNative.
		/// </summary>
		internal IMAGE_SEGMENT AsNativeSegment
		{
			get
			{
				IMAGE_SEGMENT retval = new IMAGE_SEGMENT();
				retval.loc.addrSpace = _resourceLocation.AddressSpace;
				retval.loc.dwStartAddr = _resourceLocation.BaseAddress;
				retval.loc.wObjectIdx = _resourceLocation.ObjectIndex;
				retval.loc.wPropertyId = _resourceLocation.PropertyID;
				retval.cbData = (uint)_data.GetLength(0);
				retval.pData = Marshal.AllocCoTaskMem(_data.GetLength(0));
				CopyMemoryToNative(_data, retval.pData);
				if(_mask != null) 
				{
					retval.pMask = Marshal.AllocCoTaskMem(_mask.GetLength(0));
					CopyMemoryToNative(_mask, retval.pMask);
				}
				return retval;
			}
		}

		/// <summary>
		/// Does nothing when the segment has no mask.
		/// </summary>
		public void FillMask( byte fillValue )
		{
			if ( _mask != null ) 
			{
				for ( int i=0; i < _mask.GetLength(0); i++)
					_mask[i] = fillValue;
			}
		}

		/// <summary>
		/// Frees each pointer only when it is non-zero, so a struct without a mask can be passed.
		/// </summary>
		internal static void CleanupNative(IMAGE_SEGMENT nativeSegment)
		{
			if(nativeSegment.pData != IntPtr.Zero)
				Marshal.FreeCoTaskMem(nativeSegment.pData);
			if(nativeSegment.pMask != IntPtr.Zero)
				Marshal.FreeCoTaskMem(nativeSegment.pMask);
		}

		private void FillMask(IntPtr target)
		{
			// Fill the memory with the fill value, 
			// the data length gives us the number of bytes we need to copy
			byte[] copyArray = new byte[_data.GetLength(0)];

			for( int i=0; i < copyArray.GetLength(0); i++ )
				copyArray[i] = 255;

			CopyMemoryToNative(copyArray, target);
		}

		// Helper routine to copy into plattform native memory
		private static void CopyMemoryToNative(byte[] source, IntPtr nativeTarget)
		{
			Marshal.Copy(source, 0, nativeTarget, source.GetLength(0));
		}

		public ResourceLocation ResourceLocation
		{
			get { return _resourceLocation; }
		}

		public byte[] Mask
		{
			get { return _mask; }
		}

		public byte[] Data
		{
			get { return _data; }
		}

		// Returns data size in bytes
		public uint DataSize
		{
			get { return (uint)(_data.GetLength(0)); }
		}

		/// <summary>
		/// The copy gets its own data bytes and the same location but no mask, because the
		/// two-argument constructor is used.
		/// </summary>
		public object Clone()
		{
			return new ImageSegment(_resourceLocation, _data);
		}
	}
}
