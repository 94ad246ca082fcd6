/*
 * Checks that ToUInt16 reads its first byte as the high byte and refuses three bytes.
 */
using System;
using Xunit;

namespace WELROTRO.DownloadImageHelper.Tests
{
	public class ArrayHelperTests
	{
		[Fact]
		public void ToUInt16ReadsTwoBytesBigEndian()
		{
			Assert.Equal(0x1234, ArrayHelper.ToUInt16(new byte[] { 0x12, 0x34 }));
			// A three-byte array is refused rather than read in part.
			Assert.Throws<ArgumentException>(() => ArrayHelper.ToUInt16(new byte[3]));
		}
	}
}
