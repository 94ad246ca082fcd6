/*
 * Converts a two-byte array into an unsigned 16-bit value, with the first byte as the high byte.
 */
using System;
 
namespace WELROTRO.DownloadImageHelper
{
	public class ArrayHelper
	{
		public static ushort ToUInt16( byte[] array )
		{
			if( array.GetLength( 0 ) != 2 )
				throw new ArgumentException( "Array size not 2 bytes" );

			return (ushort)( ( (uint)array[0] << 8 ) + array[1] );
		}
	}
}
