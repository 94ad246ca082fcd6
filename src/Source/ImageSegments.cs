/*
 * Keeps a list of ImageSegment objects and finds the stored segment that contains a given resource
 * location. AddSegment uses FindImageSegment to refuse a segment whose start location already
 * falls inside a stored one. CleanupNative frees a native array of segment structs, releasing each
 * segment's buffers before the array itself.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using WELROTRO.Interop.EtecHawk;

namespace WELROTRO.DownloadImageHelper
{
	/// <summary>
	/// This class mimicks the segments interface from NpIASN1ADM1.
	/// </summary>
	public class ImageSegments
	{
		public ImageSegments()
		{
		}

		public void AddSegment( ImageSegment newSegment )
		{
			// Only the new segment's start location is checked against stored segments.
			if( FindImageSegment(newSegment.ResourceLocation) != null) 
				throw new ArgumentException(string.Format("ImageSegment (BaseAddress={0}, AddressSpace={1}, ObjectIndex={2}, PropertyID={3}) already added",newSegment.ResourceLocation.BaseAddress.ToString(),newSegment.ResourceLocation.AddressSpace.ToString(), newSegment.ResourceLocation.ObjectIndex.ToString(), newSegment.ResourceLocation.PropertyID.ToString()));

			_segments.Add(newSegment);
		}

		/// <summary>
		/// Returns the first stored segment that has the same address space and, for the DPROP,
		/// QPROP and WPROP spaces, the same object index and property ID, and whose range covers
		/// the address; returns null when none does.
		/// </summary>
		public ImageSegment FindImageSegment( ResourceLocation forThis )
		{
			foreach( ImageSegment segment in _segments )
			{
				if (segment.ResourceLocation.AddressSpace == forThis.AddressSpace)
				{
					if(segment.ResourceLocation.AddressSpace == ADDRESS_SPACE.ADDRESS_SPACE_DPROP
						|| segment.ResourceLocation.AddressSpace == ADDRESS_SPACE.ADDRESS_SPACE_QPROP
						|| segment.ResourceLocation.AddressSpace == ADDRESS_SPACE.ADDRESS_SPACE_WPROP) 
					{
						if(! (segment.ResourceLocation.ObjectIndex == forThis.ObjectIndex && segment.ResourceLocation.PropertyID == forThis.PropertyID) )
							continue;
					}

					// The offset from the segment base must be below its size, e.g. base 0x100,
					// size 16, address 0x108 gives offset 8, a match.
					if ((forThis.BaseAddress - segment.ResourceLocation.BaseAddress) < segment.DataSize) 
					{
						return segment;
					}
				}
			}
			return null;
		}

		internal static void CleanupNative(IMAGE_SEGMENTS nativeSegments)
		{
			// Reads each struct at the array pointer plus the index times the marshalled struct
			// size.
			for( int i=0; i<nativeSegments.cSegments; i++ ) 
			{
				IMAGE_SEGMENT seg = (IMAGE_SEGMENT)Marshal.PtrToStructure(
					new IntPtr( nativeSegments.pSegments.ToInt64() + i * Marshal.SizeOf(typeof(IMAGE_SEGMENT))), 
					typeof(IMAGE_SEGMENT));
				ImageSegment.CleanupNative(seg);					
			}
			Marshal.FreeCoTaskMem(nativeSegments.pSegments);
		}

		/// <summary>
		/// Returns the internal list itself, not a copy.
		/// </summary>
		public ICollection Segments
		{
			get { return _segments; }
		}

		/// <summary>
		/// Masks are not carried over, since ImageSegment.Clone leaves them out.
		/// </summary>
		public object Clone()
		{
			ImageSegments retval = new ImageSegments();
			foreach( ImageSegment segment in _segments ) 
			{
				retval.AddSegment( (ImageSegment) segment.Clone());
			}
			return retval;
		}

		private ArrayList _segments = new ArrayList();
	}
}
