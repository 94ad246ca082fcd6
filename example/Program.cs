/*
 * Builds a download image from three procedures and two segments, exports it as native segments
 * plus a procedure stream, attaches both to a fresh helper, and prints what that helper reads
 * back.
 */
using System;
using WELROTRO.Interop.EtecHawk;

namespace WELROTRO.DownloadImageHelper.Example
{
	/// <summary>
	/// Composes a download image, exports it in the engine's native form, and attaches it again.
	/// </summary>
	class Program
	{
		static void Main()
		{
			ImageHelper image = new ImageHelper();
			image.AddProcedure(Procedure.CreateConnectProcedure());
			// The range 0x4000 to 0x4003 spans the four bytes of the absolute segment added below.
			image.AddProcedure(Procedure.CreateWriteProcedure(0x4000, 0x4003));
			image.AddProcedure(Procedure.CreateEndProcedure());
			image.AddImageSegment(new ImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_ABSOLUTE, 0x4000),
				new byte[] { 0x11, 0x22, 0x33, 0x44 }, new byte[] { 0xFF, 0xFF, 0x0F, 0x00 }));
			image.AddImageSegment(new ImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_DPROP, 1, 13), new byte[] { 0x01, 0x02 }));

			ImageHelper attached = new ImageHelper();
			// Both exports come from the first helper, and the second helper starts empty.
			attached.Attach(image.CreateNativeSegments(), image.CreateProcedureStream());
			foreach (Procedure procedure in attached.Procedures)
				Console.WriteLine("{0,-14}{1}", procedure.EibAdm1Code, procedure);

			// The address 0x4002 lies inside the segment that starts at 0x4000, not at its start.
			ImageSegment segment = attached.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_ABSOLUTE, 0x4002));
			Console.WriteLine("segment at 0x{0:X4}: data {1}, mask {2}", segment.ResourceLocation.BaseAddress,
				BitConverter.ToString(segment.Data), BitConverter.ToString(segment.Mask));
		}
	}
}
