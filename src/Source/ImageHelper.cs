/*
 * Moves a download image between its native interop form and managed lists, in both directions.
 * The native form is an IMAGE_SEGMENTS pointer array plus an IStream of procedures. Attach reads
 * each segment struct into an ImageSegment. It then reads the stream: first the interpreter CLSID
 * bytes, which must match the ADM1 class, then fixed-size procedure chunks until a read returns
 * nothing. Callers can edit both lists in between. CreateNativeSegments and CreateProcedureStream
 * rebuild the native forms, and Attach and Dispose both empty the lists first.
 */
using System.Runtime.InteropServices;
using System.Collections;
using System;
using WELROTRO.Interop.EtecHawk;

namespace WELROTRO.DownloadImageHelper
{
	public class ImageHelper : IDisposable
	{

		[DllImport("Ole32.dll")]
		public static extern int CreateStreamOnHGlobal(IntPtr hGlobal, bool bDeleteOnRelease, out IStream stream);

		[DllImport("Ole32.dll")]
		public static extern int GetHGlobalFromStream(IStream stream, out IntPtr hGlobal);

		[DllImport("Ole32.dll")]
		public static extern int GlobalSize(IntPtr hGlobal);


		private ImageSegments _segments = new ImageSegments();
		/// <summary>
		/// Procedure objects in stream order; CreateProcedureStream writes them back in this same
		/// order.
		/// </summary>
		private ArrayList _procedures = new ArrayList();

		public ImageSegment FindImageSegment(ResourceLocation resourceLocation)
		{
			return _segments.FindImageSegment(resourceLocation);
		}

		/// <summary>
		/// Replaces any earlier content rather than merging with it.
		/// </summary>
		public void Attach( IMAGE_SEGMENTS nativeSegments, IStream nativeProcedures )
		{
			ClearProcedures();
			ClearSegments();

			// Read out the segments
			if ( nativeSegments.pSegments != IntPtr.Zero ) 
			{
				for( int i=0; i<nativeSegments.cSegments; i++ ) 
				{
					// Segment i sits at pSegments plus i times the struct size, so segment 2
					// starts two struct sizes past the base pointer.
					IMAGE_SEGMENT seg = (IMAGE_SEGMENT)Marshal.PtrToStructure(
						new IntPtr( nativeSegments.pSegments.ToInt64() + i * Marshal.SizeOf(typeof(IMAGE_SEGMENT))), 
						typeof(IMAGE_SEGMENT));
					_segments.AddSegment(new ImageSegment(seg));
				}
			}
			if(nativeProcedures != null) 
			{
				UInt32 bytesRead = 0;
				byte[] clsidBytes = new byte[Procedure.SizeofInterpreterCLSID];
				// The first SizeofInterpreterCLSID bytes of the stream form the GUID checked
				// below, read one byte per call.
				for( int j=0; j<Procedure.SizeofInterpreterCLSID; j++) 
				{
					byte value;
					nativeProcedures.RemoteRead( out value, 1, out bytesRead);
					clsidBytes[j] = value;
				}
				// Check that this is a procedure
				if(new System.Guid(clsidBytes) != Procedure.Adm1InterpreterClass)
					throw new NotSupportedException("The procedures uses an unknown interpreter class. Only ADM1 interpreter is supported.");
				
				// Run as long as there is something to read
				do 
				{
					// read the next procedure into an array
					byte[] nextChunk = new byte[Procedure.MaxProcedureLength];
					// Each procedure is a fixed MaxProcedureLength block. bytesRead holds only the
					// result of the block's last one-byte read, so the loop stops after the first
					// block whose final read returns no data.
					for( int i=0; i<Procedure.MaxProcedureLength; i++) 
					{
						byte value;
						nativeProcedures.RemoteRead(out value, 1, out bytesRead);
						nextChunk[i] = value;
					}
					if(bytesRead > 0) _procedures.Add(new Procedure(nextChunk));
					
					// Check to see if we hit the end. 
				} while(bytesRead > 0) ;
			}
		}

		public void AddImageSegment(ImageSegment segment)
		{
			_segments.AddSegment(segment);
		}

		public ArrayList Procedures
		{
			get 
			{
				// Read-only wrapper, so changes must go through the Add, Insert and Remove
				// methods.
				return ArrayList.ReadOnly(_procedures);
			}
		}

		public void RemoveProcedure( Procedure procedure )
		{
			_procedures.Remove( procedure );
		}

		public void InsertProcedure( int index, Procedure procedure )
		{
			_procedures.Insert( index, procedure );
		}
		
		public void RemoveProcedureByIndex( int index )
		{
			_procedures.RemoveAt( index );
		}

		public void AddProcedure( Procedure procedure )
		{
			_procedures.Add( procedure );
		}

		public IMAGE_SEGMENTS CreateNativeSegments()
		{
			IMAGE_SEGMENTS image = new IMAGE_SEGMENTS();
			image.cSegments = (uint)_segments.Segments.Count;
			if ( image.cSegments > 0 ) 
			{
				// The caller owns this CoTaskMem block; if there are no segments, none is
				// allocated.
				image.pSegments = Marshal.AllocCoTaskMem( _segments.Segments.Count * Marshal.SizeOf(typeof(IMAGE_SEGMENT)));
				int nativeOffset=0;
				foreach(ImageSegment segment in _segments.Segments) 
				{
					IMAGE_SEGMENT nativeSeg = segment.AsNativeSegment;
					int segSize = Marshal.SizeOf(typeof(IMAGE_SEGMENT));
					IntPtr source = new IntPtr(image.pSegments.ToInt64() + nativeOffset * segSize );
					// Reads the struct at this slot, copies each field from AsNativeSegment, then
					// writes it back to the same slot.
					IMAGE_SEGMENT dest = (IMAGE_SEGMENT)Marshal.PtrToStructure(source, typeof(IMAGE_SEGMENT));
					dest.cbData = nativeSeg.cbData;
					dest.loc.addrSpace = nativeSeg.loc.addrSpace;
					dest.loc.dwStartAddr = nativeSeg.loc.dwStartAddr;
					dest.loc.wObjectIdx = nativeSeg.loc.wObjectIdx;
					dest.loc.wPropertyId = nativeSeg.loc.wPropertyId;
					dest.pData = nativeSeg.pData;
					dest.pMask = nativeSeg.pMask;
					Marshal.StructureToPtr(dest, source, false);
					nativeOffset++;
				}
			}
			return image;
		}

		public IStream CreateProcedureStream()
		{
			// Create the stream containing the procedures
			if(_procedures.Count > 0) 
			{
				// Get memory for the number of procedures + clsid
				IntPtr handle = Marshal.AllocHGlobal( (int)(_procedures.Count * Procedure.MaxProcedureLength + Procedure.SizeofInterpreterCLSID));
				
				// Write the CLSID first
				Marshal.Copy(Procedure.Adm1InterpreterClass.ToByteArray(), 0, handle, (int)Procedure.SizeofInterpreterCLSID );
				
				// Write the procedures
				long nextBufferLocation = handle.ToInt64() + Procedure.SizeofInterpreterCLSID;
				for(int i=0; i<_procedures.Count; i++) 
				{
					Procedure p = (Procedure)_procedures[i];
					IntPtr writeLocation = new IntPtr(nextBufferLocation + i * Procedure.MaxProcedureLength);
					Marshal.Copy(p.ProcedureData, 0, writeLocation, (int)Procedure.MaxProcedureLength );
				}
				
				IStream retVal = null;
				int stat;
				// Generate the IStream wrapper
				stat = CreateStreamOnHGlobal(handle, true, out retVal);

				if(stat != HResults.S_OK) 
				{
					Marshal.FreeHGlobal(handle);
					Marshal.ThrowExceptionForHR(stat);
				}

				return retVal;
			}
			// No procedures yields null rather than an empty stream, matching Attach, which skips
			// a null stream.
			return null;
		}

		private void ClearProcedures()
		{
			_procedures.Clear();
		}

		private void ClearSegments()
		{
			// Replaced with a new instance rather than emptied in place.
			_segments = new ImageSegments();
		}

		public void Dispose()
		{
			ClearProcedures();
			ClearSegments();
		}
	}
}
