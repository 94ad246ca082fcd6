/*
 * Tests ImageHelper, which keeps an ordered procedure list and a set of image segments. One helper
 * exports its segments and procedure stream, and a second helper takes them in through Attach. A
 * stream that does not start with the interpreter class id is refused, and edits to the procedure
 * list are traced to their final order.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using WELROTRO.Interop.EtecHawk;
using Xunit;

namespace WELROTRO.DownloadImageHelper.Tests
{
	public class ImageHelperTests
	{
		private static readonly byte[] s_data = { 0x11, 0x22, 0x33, 0x44 };
		private static readonly byte[] s_mask = { 0xFF, 0xFF, 0x0F, 0x00 };

		[Fact]
		public void ExportedImageAttachesIntoAnotherHelper()
		{
			ImageHelper image = new ImageHelper();
			image.AddProcedure(Procedure.CreateConnectProcedure());
			image.AddProcedure(Procedure.CreateWriteProcedure(0x4000, 0x4003));
			image.AddProcedure(Procedure.CreateEndProcedure());
			image.AddImageSegment(new ImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_ABSOLUTE, 0x4000), s_data, s_mask));
			image.AddImageSegment(new ImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_DPROP, 1, 13), new byte[] { 0x05 }));

			// what the second helper held before is cleared; a segment left over would refuse the one attached
			ImageHelper attached = new ImageHelper();
			attached.AddProcedure(Procedure.CreateRestartProcedure());
			attached.AddImageSegment(new ImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_ABSOLUTE, 0x4000), s_data));
			attached.Attach(image.CreateNativeSegments(), image.CreateProcedureStream());

			// ToString gives each procedure's bytes, so this compares both the order and every
			// byte after the round trip.
			Assert.Equal(image.Procedures.Cast<Procedure>().Select(p => p.ToString()), attached.Procedures.Cast<Procedure>().Select(p => p.ToString()));
			// 0x4003 is the last byte of the four-byte segment at 0x4000, so this lookup shows
			// that the segment's length came through intact.
			ImageSegment memory = attached.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_ABSOLUTE, 0x4003));
			Assert.Equal(s_data, memory.Data);
			Assert.Equal(s_mask, memory.Mask);
			ImageSegment property = attached.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_DPROP, 1, 13));
			Assert.Equal(new byte[] { 0x05 }, property.Data);
			Assert.Null(property.Mask);

			// After Dispose the helper holds no procedures or segments and gives no procedure
			// stream.
			attached.Dispose();
			Assert.Empty(attached.Procedures);
			Assert.Null(attached.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_ABSOLUTE, 0x4003)));
			Assert.Null(attached.CreateProcedureStream());
		}

		[Fact]
		public void AttachRefusesAStreamOfAnotherInterpreter()
		{
			// The stream starts with 16 random bytes instead of the Adm1InterpreterClass id. The
			// zero return asserted below is S_OK.
			IntPtr block = Marshal.AllocHGlobal(16);
			Marshal.Copy(Guid.NewGuid().ToByteArray(), 0, block, 16);
			IStream stream;
			Assert.Equal(0, ImageHelper.CreateStreamOnHGlobal(block, true, out stream));

			// The IMAGE_SEGMENTS value is empty, so the exception comes from the stream alone.
			Assert.Throws<NotSupportedException>(() => new ImageHelper().Attach(new IMAGE_SEGMENTS(), stream));
		}

		[Fact]
		public void ProceduresKeepTheOrderTheyWereEditedInto()
		{
			Procedure connect = Procedure.CreateConnectProcedure();
			Procedure write = Procedure.CreateWriteProcedure(0x4000, 0x4003);
			Procedure end = Procedure.CreateEndProcedure();
			Procedure restart = Procedure.CreateRestartProcedure();
			// The list goes connect, end, then connect, write, end, then restart is inserted
			// first. Removing index 0 drops restart again. Adding restart and removing it by
			// reference leaves connect, write, end.
			ImageHelper image = new ImageHelper();
			image.AddProcedure(connect);
			image.AddProcedure(end);
			image.InsertProcedure(1, write);
			image.InsertProcedure(0, restart);
			image.RemoveProcedureByIndex(0);
			image.AddProcedure(restart);
			image.RemoveProcedure(restart);

			Assert.Equal(new object[] { connect, write, end }, image.Procedures.ToArray());
			// Procedures is a read-only view, so edits must go through the helper's methods.
			Assert.Throws<NotSupportedException>(() => image.Procedures.Add(restart));
		}
	}
}
