/*
 * Tests how ImageSegments finds segments and refuses new ones. A memory segment answers for every
 * address it covers. A property segment answers only to its exact space, object index and property
 * id. Clone copies the segments, and FillMask touches only segments that have a mask.
 */
using System;
using WELROTRO.Interop.EtecHawk;
using Xunit;

namespace WELROTRO.DownloadImageHelper.Tests
{
	public class ImageSegmentsTests
	{
		private static ResourceLocation Memory(uint address)
		{
			return new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_ABSOLUTE, address);
		}

		[Fact]
		public void SegmentIsFoundByTheLocationsItHolds()
		{
			// Four bytes at 0x100 cover 0x100 to 0x103, so 0x103 finds this segment, while 0x104
			// and 0xFF fall just outside it.
			ImageSegment memory = new ImageSegment(Memory(0x100), new byte[] { 1, 2, 3, 4 }, new byte[4]);
			ImageSegment property = new ImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_DPROP, 1, 13), new byte[] { 5 });
			ImageSegments segments = new ImageSegments();
			segments.AddSegment(memory);
			segments.AddSegment(property);

			Assert.Same(memory, segments.FindImageSegment(Memory(0x103)));
			Assert.Null(segments.FindImageSegment(Memory(0x104)));
			Assert.Null(segments.FindImageSegment(Memory(0xFF)));
			Assert.Same(property, segments.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_DPROP, 1, 13)));

			// The clone holds its own segment objects with equal data.
			ImageSegment copy = ((ImageSegments)segments.Clone()).FindImageSegment(Memory(0x100));
			Assert.NotSame(memory, copy);
			Assert.Equal(memory.Data, copy.Data);

			// FillMask sets each byte of an existing mask and leaves a null mask null.
			memory.FillMask(0xAA);
			property.FillMask(0xAA);
			Assert.Equal(new byte[] { 0xAA, 0xAA, 0xAA, 0xAA }, memory.Mask);
			Assert.Null(property.Mask);
		}

		[Fact]
		public void HeldLocationIsRefusedAndPropertyLocationsMustMatch()
		{
			ImageSegments segments = new ImageSegments();
			segments.AddSegment(new ImageSegment(Memory(0x100), new byte[4]));
			segments.AddSegment(new ImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_QPROP, 1, 13), new byte[2]));

			// 0x102 lies inside the held range 0x100 to 0x103, so adding a segment there throws.
			Assert.Throws<ArgumentException>(() => segments.AddSegment(new ImageSegment(Memory(0x102), new byte[1])));
			// Changing the property id, the object index or the address space alone is enough to
			// miss the held property.
			Assert.Null(segments.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_QPROP, 1, 14)));
			Assert.Null(segments.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_QPROP, 2, 13)));
			Assert.Null(segments.FindImageSegment(new ResourceLocation(ADDRESS_SPACE.ADDRESS_SPACE_WPROP, 1, 13)));
		}
	}
}
