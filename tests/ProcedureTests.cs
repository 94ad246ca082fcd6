/*
 * Tests the Procedure factories by comparing the bytes they lay out against the expected values.
 * It also checks the code each procedure reports, the hex text from ToString, and how data too
 * long for a procedure is cut and counted.
 */
using System;
using System.Linq;
using Xunit;
using EibAdm1Codes = WELROTRO.DownloadImageHelper.Procedure.EibAdm1Codes;
using EibAdm1ExtendedCodes = WELROTRO.DownloadImageHelper.Procedure.EibAdm1ExtendedCodes;

namespace WELROTRO.DownloadImageHelper.Tests
{
	public class ProcedureTests
	{
		/// <summary>
		/// The 16 bytes of a procedure, from the hex bytes given and zeros after them.
		/// </summary>
		private static byte[] Bytes(string hex)
		{
			// Every expected array is MaxProcedureLength bytes long, so unused bytes must be zero.
			byte[] bytes = new byte[Procedure.MaxProcedureLength];
			string[] values = hex.Split(' ');
			for (int i = 0; i < values.Length; i++)
				bytes[i] = Convert.ToByte(values[i], 16);
			return bytes;
		}

		/// <summary>
		/// The values run 1, 2, 3 and so on, so the last byte kept shows where the data was cut.
		/// </summary>
		private static byte[] Counting(int count)
		{
			return Enumerable.Range(1, count).Select(i => (byte)i).ToArray();
		}

		[Fact]
		public void FactoriesLayOutTheProcedureBytes()
		{
			Assert.Equal(Bytes("0E"), Procedure.CreateConnectProcedure().ProcedureData);
			// Both addresses are written as two bytes, high byte first, after the 0x08 code.
			Assert.Equal(Bytes("08 12 34 56 78"), Procedure.CreateWriteProcedure(0x1234, 0x5678).ProcedureData);
			// The argument lands in the high nibble of the first byte: 2 gives 0x21 and 5 gives
			// 0x52.
			Assert.Equal(Bytes("21"), Procedure.CreateLoadProcedure(2).ProcedureData);
			Assert.Equal(Bytes("52"), Procedure.CreateLoadCompletedProcedure(5).ProcedureData);
			Assert.Equal(Bytes("13 00 00 10 00 1F FF 01 02 03"), Procedure.CreateAbsDataSegmentProcedure(1, 0x1000, 0x1FFF, 1, 2, 3).ProcedureData);
			Assert.Equal(Bytes("F0 01 01"), Procedure.CreateEnableSegmentWriteProcedure(true).ProcedureData);
			Assert.Equal(Bytes("05 01 02 00 03 03 01 02 03"), Procedure.CreatePropWriteDirectProcedure(1, 2, 3, Counting(3)).ProcedureData);
		}

		[Fact]
		public void ProcedureTellsItsCodeAndBytes()
		{
			Assert.Equal(EibAdm1Codes.ADM1_Unload, Procedure.CreateUnloadProcedure(7).EibAdm1Code);
			Assert.Equal(EibAdm1Codes.ADM1_Segment, Procedure.CreateTaskPointerProcedure(2, 1, 2, 3).EibAdm1Code);
			Assert.Equal((EibAdm1Codes)EibAdm1ExtendedCodes.ADM1_ProgressText,
				Procedure.CreateProgressTextProcedure(Procedure.ProgressTextId.TextId_Reading).EibAdm1Code);
			Assert.Equal(EibAdm1Codes.ADM1_End, Procedure.CreateEndProcedure().EibAdm1Code);
			// 500 is 0x01F4, written high byte first. ToString prints all 16 bytes, each followed
			// by a space.
			Assert.Equal("0D 01 F4 00 00 00 00 00 00 00 00 00 00 00 00 00 ", Procedure.CreateDelayProcedure(500).ToString());
		}

		[Fact]
		public void DataLongerThanFitsIsCutAndCounted()
		{
			// Six header bytes leave ten of the sixteen for data. So twelve bytes are cut to ten,
			// and byte 5 holds the count 0x0A.
			Assert.Equal(Bytes("05 01 02 00 03 0A 01 02 03 04 05 06 07 08 09 0A"), Procedure.CreatePropWriteDirectProcedure(1, 2, 3, Counting(12)).ProcedureData);
			Assert.Equal(10, Procedure.CreatePropWriteVerifyDirectProcedure(1, 2, 3, Counting(12)).ProcedureData[5]);
			Assert.Equal(10, Procedure.CreatePropCompareDirectProcedure(1, 2, 3, Counting(12)).ProcedureData[5]);
			Assert.Equal(Bytes("F0 09 04 01 02 0A 01 02 03 04 05 06 07 08 09 0A"), Procedure.CreateInvokeFunctionPropDirectProcedure(1, 2, Counting(12)).ProcedureData);
			// This procedure has five header bytes and no count byte, so eleven data bytes fit,
			// from 01 to 0B.
			Assert.Equal(Bytes("0A 40 00 40 0B 01 02 03 04 05 06 07 08 09 0A 0B"), Procedure.CreateWriteDirectProcedure(0x4000, 0x400B, Counting(12)).ProcedureData);
		}
	}
}
