using System;
using WELROTRO.Interop.EtecHawk;
using System.Text;
using System.Runtime.InteropServices;

namespace WELROTRO.DownloadImageHelper
{
	/// <summary>
	/// A resource is located either by base address or by object index plus property ID. Each
	/// public constructor zeroes the fields of the other form. The setters are protected, so only
	/// derived classes can move a location after construction.
	/// </summary>
	public class ResourceLocation
	{
		public ResourceLocation(ADDRESS_SPACE addressSpace, uint baseAddress)
		{
			_addressSpace = addressSpace;
			_baseAddress = baseAddress;
			_objectIndex = 0x0000;
			_propertyID = 0x0000;
		}
		public ResourceLocation(ADDRESS_SPACE addressSpace, ushort objectIndex, ushort propertyID)
		{
			_addressSpace = addressSpace;
			_baseAddress = 0x00000000;
			_objectIndex = objectIndex;
			_propertyID = propertyID;
		}

		/// <summary>
		/// Sets both forms at once, unlike the public constructors.
		/// </summary>
		internal ResourceLocation(ADDRESS_SPACE addressSpace, uint baseAddress, ushort objectIndex, ushort propertyID)
		{
			_addressSpace = addressSpace;
			_baseAddress = baseAddress;
			_objectIndex = objectIndex;
			_propertyID = propertyID;
		}

		protected void SetAddressSpace(ADDRESS_SPACE addressSpace)
		{
			_addressSpace = addressSpace;
		}

		protected void SetObjectIndex(ushort objectIndex)
		{
			_objectIndex = objectIndex;
		}

		protected void SetBaseAddress(uint baseAddress)
		{
			_baseAddress = baseAddress;
		}
		
		protected void SetPropertyID(ushort propertyID)
		{
			_propertyID = propertyID;
		}

		/// <summary>
		/// Builds a new RESOURCE_LOCATION from the current field values on each read. A change made
		/// through a protected setter shows up on the next read.
		/// </summary>
		internal RESOURCE_LOCATION AsNativeResourceLocation
		{
			get
			{
				RESOURCE_LOCATION resourceLocation = new RESOURCE_LOCATION();
				resourceLocation.addrSpace = this.AddressSpace;
				resourceLocation.dwStartAddr = this.BaseAddress;
				resourceLocation.wObjectIdx = this.ObjectIndex;
				resourceLocation.wPropertyId = this.PropertyID;

				return resourceLocation;
			}
		}

		public ADDRESS_SPACE AddressSpace
		{
			get{return _addressSpace;}
		}

		public uint BaseAddress
		{
			get{return _baseAddress;}
		}

		public ushort ObjectIndex
		{
			get{return _objectIndex;}
		}

		public ushort PropertyID
		{
			get{return _propertyID;}
		}
		private ADDRESS_SPACE _addressSpace;
		private uint _baseAddress;
		private ushort _objectIndex;
		private ushort _propertyID;
	}

	/// <summary>
	/// A single fixed-size ADM1 procedure record, created through the static Create methods. Its
	/// first byte or bytes identify the code, and the payload follows.
	/// </summary>
	public class Procedure
	{
		/// <summary>
		/// For callers that have already built the whole record, including the first byte, such as
		/// the packed state-machine procedures. Anything past 16 bytes is dropped.
		/// </summary>
		internal Procedure(byte[] data)
		{
			CopyDataWithTargetOffset(data, _procedureData, 0);
		}

		/// <summary>
		/// The code byte comes first and the data follows from byte 1. At most 15 data bytes are
		/// kept.
		/// </summary>
		protected Procedure(EibAdm1Codes code, byte[] data)
		{
			_procedureData.Initialize();
			_procedureData[0] = Convert.ToByte(code);
			CopyDataWithTargetOffset(data, _procedureData, 1);
		}

		protected Procedure(EibAdm1Codes code)
		{
			_procedureData.Initialize();
			_procedureData[0] = Convert.ToByte(code);
		}
		
		/// <summary>
		/// Extended layout: byte 0 is ADM1_Extended, byte 1 is the extended code, and the payload
		/// starts at byte 2. At most 14 payload bytes survive.
		/// </summary>
		protected Procedure(EibAdm1ExtendedCodes adm1ExtCode, byte[] data)
		{
			_procedureData.Initialize();
			_procedureData[0] = (byte)EibAdm1Codes.ADM1_Extended;
			_procedureData[1] = (byte)adm1ExtCode;
			CopyDataWithTargetOffset(data, _procedureData, 2);
		}

		/// <summary>
		/// Renders all 16 bytes as two-digit uppercase hex, each followed by a space. The result is
		/// always 48 characters and ends with a space.
		/// </summary>
		public override string ToString()
		{
			StringBuilder proc = new StringBuilder();
			// iterate over _procedureData
			foreach(byte b in _procedureData)
			{
				proc.AppendFormat("{0} ", b.ToString("X2"));
			}
			return proc.ToString();
		}

		/// <summary>
		/// Create the end procedure.
		/// </summary>
		/// <returns>End procedure created</returns>
		public static Procedure CreateEndProcedure()
		{
			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_End);
			return procedure;
		}
		/// <summary>
		/// Create the start procedure.
		/// </summary>
		/// <returns>Start procedure created</returns>
		public static Procedure CreateStartProcedure()
		{
			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_Start);
			return procedure;
		}
		/// <summary>
		/// Create an unload procedure for a certain state machine on the device.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device to unload</param>
		/// <returns>Unload procedure created</returns>
		public static Procedure CreateUnloadProcedure(byte stateMachineIndex)
		{
			byte[] data = new byte[1];
			
			// stateMachineIndex must be 0 to 15. The index is shifted into the high nibble, and
			// Convert.ToByte throws OverflowException once the value exceeds 255. Index 2 gives
			// 0x24, while index 16 gives 0x100 | 0x04 = 0x104 and throws.
			uint baseVal = (uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_Unload);
			data[0] = Convert.ToByte(baseVal);

			// The packed first byte already holds the code, so the constructor without a code byte
			// is used and the data lands at offset 0.
			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create a load procedure for a certain state machine on the device.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device to load</param>
		/// <returns>Load procedure created</returns>
		public static Procedure CreateLoadProcedure(byte stateMachineIndex)
		{
			byte[] data = new byte[1];
			
			// Same packing and the same 0 to 15 limit as CreateUnloadProcedure. Index 2 gives
			// 0x21.
			uint baseVal = (uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_Load);
			data[0] = Convert.ToByte(baseVal);

			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create a load completed procedure for a certain state machine on the device.
		/// This indictes that the loading process has been completed for
		/// the specified state machine.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device that was loaded</param>
		/// <returns>Load completed procedure created</returns>
		public static Procedure CreateLoadCompletedProcedure(byte stateMachineIndex)
		{
			byte[] data = new byte[1];
			
			// Same packing and the same 0 to 15 limit. Index 2 gives 0x22.
			uint baseVal = (uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_LoadCompleted);
			data[0] = Convert.ToByte(baseVal);

			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create an absolute segment procedure for creating a new data segment.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device that will receive the following segmented data</param>
		/// <param name="startAddress">Absolute start address of the data segment on the device</param>
		/// <param name="endAddress">Absolute end address of the data segment on the device</param>
		/// <param name="accessAttribute">Defines whether the segment is writable on the device</param>
		/// <param name="memoryType">Defines which type of memory to write to on the device during segment update, e.g. 'normal' memory, or for LON, 'configuration' or 'flash' memory</param>
		/// <param name="segmentFlags">A bit mask of certain flags that describe the attributes of the segment</param>
		/// <returns>Create an absolute segment procedure for creating a new data segment</returns>
		public static Procedure CreateAbsDataSegmentProcedure(byte stateMachineIndex, ushort startAddress, ushort endAddress, byte accessAttribute, byte memoryType, byte segmentFlags)
		{
			// 10 bytes including the packed code byte, because this constructor adds no header.
			byte[] data = new byte[10];
			
			// Index in the high nibble and ADM1_Segment in the low nibble. An index of 16 or more
			// makes Convert.ToByte throw OverflowException.
			data[0] = Convert.ToByte((uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_Segment));
			// The first byte is the same ADM1_Segment value for every segment builder. This byte
			// alone tells the kinds apart: 0x00 data, 0x01 stack, 0x02 task, 0x03 task pointer,
			// 0x04 and 0x05 task control tables, 0x0B relative.
			data[1] = 0x00;
			data[2] = 0x00;
			// Multi-byte values are stored big-endian, high byte first. Start 0x4000 gives 40 00.
			data[3] = (byte)(startAddress >> 8);
			data[4] = (byte)(startAddress & 0x00FF);
			data[5] = (byte)(endAddress >> 8);
			data[6] = (byte)(endAddress & 0x00FF);
			data[7] = accessAttribute;
			data[8] = memoryType;
			data[9] = segmentFlags;

			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create an absolute segment procedure for creating a new stack segment.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device that will receive the following segmented stack</param>
		/// <param name="startAddress">Absolute start address of the stack segment on the device</param>
		/// <param name="endAddress">Absolute end address of the stack segment on the device</param>
		/// <param name="accessAttribute">Defines whether the segment is writable on the device</param>
		/// <param name="memoryType">Defines which type of memory to write to on the device during segment update, e.g. 'normal' memory, or for LON, 'configuration' or 'flash' memory</param>
		/// <param name="segmentFlags">A bit mask of certain flags that describe the attributes of the segment</param>
		/// <returns>Create an absolute segment procedure for creating a new stack segment</returns>
		public static Procedure CreateAbsStackSegmentProcedure(byte stateMachineIndex, ushort startAddress, ushort endAddress, byte accessAttribute, byte memoryType, byte segmentFlags)
		{
			byte[] data = new byte[10];
			
			data[0] = Convert.ToByte((uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_Segment));
			data[1] = 0x01;
			data[2] = 0x00;
			data[3] = (byte)(startAddress >> 8);
			data[4] = (byte)(startAddress & 0x00FF);
			data[5] = (byte)(endAddress >> 8);
			data[6] = (byte)(endAddress & 0x00FF);
			data[7] = accessAttribute;
			data[8] = memoryType;
			data[9] = segmentFlags;

			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create a relative segment procedure for creating a new relative data segment.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device that will receive the following segmented updates</param>
		/// <param name="length">The length of the new relative data segment to create</param>
		/// <param name="mode">The relative memory mode, e.g. static (R/O), static (R/W), runtime (R/O), or runtime (R/W)</param>
		/// <param name="fillByte">The byte value to use when filling the RAM space for the new relative data segment</param>
		/// <returns>Create a relative segment procedure for creating a new relative data segment</returns>
		public static Procedure CreateRelativeSegmentProcedure(byte stateMachineIndex, uint length, byte mode, byte fillByte)
		{
			byte[] data = new byte[9];
			
			data[0] = Convert.ToByte((uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_Segment));
			data[1] = 0x0B;
			data[2] = 0x00;
			// The length is a 32-bit big-endian value, so 0x00012345 gives 00 01 23 45.
			data[3] = (byte)((length >> 24) & 0x000000FF);
			data[4] = (byte)((length >> 16) & 0x000000FF);
			data[5] = (byte)((length >> 8) & 0x000000FF);
			data[6] = (byte)(length & 0x000000FF);
			data[7] = mode;
			data[8] = fillByte;

			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create a task segment procedure for creating a new task segment.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device that will receive the following segmented task data</param>
		/// <param name="entry">The entry point for initializing the new task</param>
		/// <param name="peiType">Task type</param>
		/// <param name="manufacturerID">Manufacturer ID</param>
		/// <param name="deviceType">Task device type</param>
		/// <param name="version">Task version</param>
		/// <returns>Create a task segment procedure for creating a new task segment</returns>
		public static Procedure CreateTaskSegmentProcedure(byte stateMachineIndex, ushort entry, byte peiType, ushort manufacturerID, ushort deviceType, byte version)
		{
			// 11 bytes including the packed code byte. This is the largest segment record and
			// still fits within 16.
			byte[] data = new byte[11];
			
			data[0] = Convert.ToByte((uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_Segment));
			data[1] = 0x02;
			data[2] = 0x00;
			data[3] = (byte)((entry >> 8) & 0x00FF);
			data[4] = (byte)(entry & 0x00FF);
			data[5] = peiType;
			data[6] = (byte)((manufacturerID >> 8) & 0x00FF);
			data[7] = (byte)(manufacturerID & 0x00FF);
			data[8] = (byte)((deviceType >> 8) & 0x00FF);
			data[9] = (byte)(deviceType & 0x00FF);
			data[10] = version;

			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create a task pointer procedure for creating a new task pointer segment.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device that will receive the following segmented task pointer data</param>
		/// <param name="initEntry">Initialize entry point</param>
		/// <param name="saveEntry">Save entry point</param>
		/// <param name="serialPeiHandlerEntry">Serial PEI handler entry point</param>
		/// <returns>Create a task pointer procedure for creating a new task pointer segment</returns>
		public static Procedure CreateTaskPointerProcedure(byte stateMachineIndex, ushort initEntry, ushort saveEntry, ushort serialPeiHandlerEntry)
		{
			byte[] data = new byte[9];
			
			data[0] = Convert.ToByte((uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_Segment));
			data[1] = 0x03;
			data[2] = 0x00;
			data[3] = (byte)((initEntry >> 8) & 0x00FF);
			data[4] = (byte)(initEntry & 0x00FF);
			data[5] = (byte)((saveEntry >> 8) & 0x00FF);
			data[6] = (byte)(saveEntry & 0x00FF);
			data[7] = (byte)((serialPeiHandlerEntry >> 8) & 0x00FF);
			data[8] = (byte)(serialPeiHandlerEntry & 0x00FF);

			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create a task control table1 procedure for creating a new task control table1 segment.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device that will receive the following segmented task control table1 data</param>
		/// <param name="ioPointer">Task IO 'pointer'</param>
		/// <param name="count">Task IO count</param>
		/// <returns>Create a task control table1 procedure for creating a new task control table1 segment</returns>
		public static Procedure CreateTaskControl1Procedure(byte stateMachineIndex, ushort ioPointer, byte count)
		{
			byte[] data = new byte[6];
			
			data[0] = Convert.ToByte((uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_Segment));
			data[1] = 0x04;
			data[2] = 0x00;
			data[3] = (byte)((ioPointer >> 8) & 0x00FF);
			data[4] = (byte)(ioPointer & 0x00FF);
			data[5] = count;

			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create a task control table2 procedure for creating a new task control table2 segment.
		/// </summary>
		/// <param name="stateMachineIndex">Index of the state machine on the device that will receive the following segmented task control table2 data</param>
		/// <param name="callback">Task callback function</param>
		/// <param name="coTable">Task connection options table pointer</param>
		/// <param name="addressSegment0">Task address segment 0 protoype pointer</param>
		/// <param name="addressSegment1">Task address segment 1 protoype pointer</param>
		/// <returns>Create a task control table2 procedure for creating a new task control table2 segment</returns>
		public static Procedure CreateTaskControl2Procedure(byte stateMachineIndex, ushort callback, ushort coTable, ushort addressSegment0, ushort addressSegment1)
		{
			byte[] data = new byte[11];
			
			data[0] = Convert.ToByte((uint)(stateMachineIndex << 4) | (uint)(EibAdm1Codes.ADM1_Segment));
			data[1] = 0x05;
			data[2] = 0x00;
			data[3] = (byte)((callback >> 8) & 0x00FF);
			data[4] = (byte)(callback & 0x00FF);
			data[5] = (byte)((coTable >> 8) & 0x00FF);
			data[6] = (byte)(coTable & 0x00FF);
			data[7] = (byte)((addressSegment0 >> 8) & 0x00FF);
			data[8] = (byte)(addressSegment0 & 0x00FF);
			data[9] = (byte)((addressSegment1 >> 8) & 0x00FF);
			data[10] = (byte)(addressSegment1 & 0x00FF);

			Procedure procedure = new Procedure(data);
			return procedure;
		}
		/// <summary>
		/// Create a property write direct procedure for setting the value of a property.
		/// </summary>
		/// <param name="objectIndex">Object index</param>
		/// <param name="propertyID">Property ID</param>
		/// <param name="start">Start index in the property</param>
		/// <param name="data">Data to update into the property</param>
		/// <returns>Create a property write direct procedure for setting the value of a property</returns>
		public static Procedure CreatePropWriteDirectProcedure(byte objectIndex, byte propertyID, ushort start, byte[] data)
		{
			// 15 bytes, because the constructor prepends the code byte, which brings the total to
			// exactly MaxProcedureLength.
			byte[] procData = new byte[MaxProcedureLength - 1];

			procData[0] = objectIndex;
			procData[1] = propertyID;
			procData[2] = (byte)((start >> 8) & 0x00FF);
			procData[3] = (byte)(start & 0x00FF);
			// The count is measured against byte 6 of the finished procedure: one code byte plus
			// the five bytes here. It therefore matches what the copy below can place in the
			// remaining 10 bytes. Longer data is cut to 10 bytes and the count says 10.
			procData[4] = GetDataCount(data, 6);
			CopyDataWithTargetOffset(data, procData, 5);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_PropWrite, procData);
			return procedure;
		}
		/// <summary>
		/// Create a property write verify direct procedure for setting the value of a property.
		/// </summary>
		/// <param name="objectIndex">Object index</param>
		/// <param name="propertyID">Property ID</param>
		/// <param name="start">Start index in the property</param>
		/// <param name="data">Data to update into the property</param>
		/// <returns>Create a property write verify direct procedure for setting the value of a property</returns>
		public static Procedure CreatePropWriteVerifyDirectProcedure(byte objectIndex, byte propertyID, ushort start, byte[] data)
		{
			byte[] procData = new byte[MaxProcedureLength - 1];

			procData[0] = objectIndex;
			procData[1] = propertyID;
			procData[2] = (byte)((start >> 8) & 0x00FF);
			procData[3] = (byte)(start & 0x00FF);
			// Same count rule as CreatePropWriteDirectProcedure: at most 10 data bytes.
			procData[4] = GetDataCount(data, 6);
			CopyDataWithTargetOffset(data, procData, 5);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_PropWriteVerify, procData);
			return procedure;
		}
		/// <summary>
		/// Create a property compare direct procedure for comparing the value of a property with provided data.
		/// </summary>
		/// <param name="objectIndex">Object index</param>
		/// <param name="propertyID">Property ID</param>
		/// <param name="start">Start index in the property</param>
		/// <param name="data">Data to compare with the property</param>
		/// <returns>Create a property compare direct procedure for comparing the value of a property with provided data</returns>
		public static Procedure CreatePropCompareDirectProcedure(byte objectIndex, byte propertyID, ushort start, byte[] data)
		{
			byte[] procData = new byte[MaxProcedureLength - 1];

			procData[0] = objectIndex;
			procData[1] = propertyID;
			procData[2] = (byte)((start >> 8) & 0x00FF);
			procData[3] = (byte)(start & 0x00FF);
			// Same count rule as CreatePropWriteDirectProcedure: at most 10 data bytes.
			procData[4] = GetDataCount(data, 6);
			CopyDataWithTargetOffset(data, procData, 5);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_PropCompare, procData);
			return procedure;
		}
		/// <summary>
		/// Create a load image property procedure for saving the value of a property into the basis image.
		/// </summary>
		/// <param name="objectIndex">Object index</param>
		/// <param name="propertyID">Property ID</param>
		/// <param name="start">Start index in the property</param>
		/// <param name="count">Number of bytes to transfer</param>
		/// <returns>Create a load image property procedure for saving the value of a property into the basis image</returns>
		public static Procedure CreateLoadImagePropertyProcedure(byte objectIndex, byte propertyID, ushort start, byte count)
		{
			// 16 bytes although only six are set. The extended constructor copies only the first
			// 14, and the rest are zero in any case.
			byte[] procData = new byte[MaxProcedureLength];

			procData[0] = 0x04;
			procData[1] = objectIndex;
			procData[2] = propertyID;
			procData[3] = (byte)((start >> 8) & 0x00FF);
			procData[4] = (byte)(start & 0x00FF);
			procData[5] = count;

			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_LoadImage, procData);
			return procedure;
		}
		/// <summary>
		/// Create a load image application property procedure for saving the value of a property into the application basis image.
		/// </summary>
		/// <param name="objectIndex">Object index</param>
		/// <param name="propertyID">Property ID</param>
		/// <param name="start">Start index in the property</param>
		/// <param name="count">Number of bytes to transfer</param>
		/// <returns>Create a load image application property procedure for saving the value of a property into the application basis image</returns>
		public static Procedure CreateLoadImageAppPropertyProcedure(byte objectIndex, byte propertyID, ushort start, byte count)
		{
			byte[] procData = new byte[MaxProcedureLength];

			procData[0] = 0x05;
			procData[1] = objectIndex;
			procData[2] = propertyID;
			procData[3] = (byte)((start >> 8) & 0x00FF);
			procData[4] = (byte)(start & 0x00FF);
			procData[5] = count;

			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_LoadImage, procData);
			return procedure;
		}
		/// <summary>
		/// Create a write procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device.
		/// </summary>
		/// <param name="startAddress">Absolute start address of the memory to write on the device</param>
		/// <param name="endAddress">Absolute end address of the memory to write on the device</param>
		/// <returns>Create a write procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device</returns>
		public static Procedure CreateWriteProcedure(ushort startAddress, ushort endAddress)
		{
			// Four address bytes and no payload, big-endian: 0x4000 to 0x7FFF gives 40 00 7F FF.
			byte[] data = new byte[4];
			
			data[0] = (byte)((startAddress >> 8) & 0x00FF);
			data[1] = (byte)(startAddress & 0x00FF);
			data[2] = (byte)((endAddress >> 8) & 0x00FF);
			data[3] = (byte)(endAddress & 0x00FF);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_Write, data);
			return procedure;
		}
		/// <summary>
		/// Create a write verify procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device and then verify that the image was written correctly.
		/// </summary>
		/// <param name="startAddress">Absolute start address of the memory to write and then verify on the device</param>
		/// <param name="endAddress">Absolute end address of the memory to write and then verify on the device</param>
		/// <returns>Create a write verify procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device and then verify that the image was written correctly</returns>
		public static Procedure CreateWriteVerifyProcedure(ushort startAddress, ushort endAddress)
		{
			byte[] data = new byte[4];
			
			data[0] = (byte)((startAddress >> 8) & 0x00FF);
			data[1] = (byte)(startAddress & 0x00FF);
			data[2] = (byte)((endAddress >> 8) & 0x00FF);
			data[3] = (byte)(endAddress & 0x00FF);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteVerify, data);
			return procedure;
		}
		/// <summary>
		/// Create a write direct procedure to write the specified data starting at the specified start address to the device.
		/// </summary>
		/// <param name="startAddress">Absolute start address of the memory to write on the device</param>
		/// <param name="endAddress">Absolute end address of the memory to write on the device</param>
		/// <param name="data">The image data to write</param>
		/// <returns>Create a write direct procedure to write the specified data starting at the specified start address to the device</returns>
		public static Procedure CreateWriteDirectProcedure(ushort startAddress, ushort endAddress, byte[] data)
		{
			byte[] procData = new byte[MaxProcedureLength - 1];
			
			procData[0] = (byte)((startAddress >> 8) & 0x00FF);
			procData[1] = (byte)(startAddress & 0x00FF);
			procData[2] = (byte)((endAddress >> 8) & 0x00FF);
			procData[3] = (byte)(endAddress & 0x00FF);
			// Data starts at procData[4], so at most 11 bytes are sent. Longer data is cut without
			// error, and no count byte is written.
			CopyDataWithTargetOffset(data, procData, 4);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteDirect, procData);
			return procedure;
		}
		/// <summary>
		/// Create a compare direct procedure to compare the specified data starting at the specified start address and ending at the specified end address to the related device memory.
		/// </summary>
		/// <param name="startAddress">Absolute start address of the memory to compare</param>
		/// <param name="endAddress">Absolute end address of the memory to compare</param>
		/// <param name="data">The image data to compare</param>
		/// <returns>Create a compare direct procedure to compare the specified data starting at the specified start address and ending at the specified end address to the related device memory</returns>
		public static Procedure CreateCompareDirectProcedure(ushort startAddress, ushort endAddress, byte[] data)
		{
			byte[] procData = new byte[MaxProcedureLength - 1];
			
			procData[0] = (byte)((startAddress >> 8) & 0x00FF);
			procData[1] = (byte)(startAddress & 0x00FF);
			procData[2] = (byte)((endAddress >> 8) & 0x00FF);
			procData[3] = (byte)(endAddress & 0x00FF);
			// Data starts at procData[4], so at most 11 bytes are compared. The rest is dropped.
			CopyDataWithTargetOffset(data, procData, 4);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_CompareDirect, procData);
			return procedure;
		}
		/// <summary>
		/// Create a write user memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device.
		/// </summary>
		/// <param name="startAddress">Address offset in user memory to start address of channel</param>
		/// <param name="endAddress">Address offset in user memory to end address of channel</param>
		/// <returns>Create a write user memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device</returns>
		public static Procedure CreateWriteUserMemProcedure(uint startAddress, uint endAddress)
		{
			// Six bytes with five set. The sixth stays zero, as does the padding of the procedure.
			byte[] data = new byte[6];
			
			data[0] = (byte)((startAddress & 0x00FF00) >> 8);
			data[1] = (byte)(startAddress & 0x0000FF);
			data[2] = (byte)((endAddress & 0x00FF00) >> 8);
			data[3] = (byte)(endAddress & 0x0000FF);
			// Addresses here are 20 bits. Bits 8 to 15 and 0 to 7 of each address go into bytes 0
			// to 3. Bits 16 to 19 of both addresses share byte 4, with start in the high nibble
			// and end in the low nibble. Start 0x12345 and end 0x6789A give 23 45 78 9A 16. Bits
			// above 19 are dropped.
			data[4] = (byte)((((startAddress >> 16) & 0x0F) << 4) | ((endAddress >> 16) & 0x0F));

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteUserMem, data);
			return procedure;
		}
		/// <summary>
		/// Create a write verify user memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device and then verify that the image was written correctly.
		/// </summary>
		/// <param name="startAddress">Address offset in user memory to start address of channel</param>
		/// <param name="endAddress">Address offset in user memory to end address of channel</param>
		/// <returns>Create a write verify user memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device and then verify that the image was written correctly</returns>
		public static Procedure CreateWriteVerifyUserMemProcedure(uint startAddress, uint endAddress)
		{
			byte[] data = new byte[6];
			
			data[0] = (byte)((startAddress & 0x00FF00) >> 8);
			data[1] = (byte)(startAddress & 0x0000FF);
			data[2] = (byte)((endAddress & 0x00FF00) >> 8);
			data[3] = (byte)(endAddress & 0x0000FF);
			// Same 20-bit packing as CreateWriteUserMemProcedure.
			data[4] = (byte)((((startAddress >> 16) & 0x0F) << 4) | ((endAddress >> 16) & 0x0F));

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteVerifyUserMem, data);
			return procedure;
		}
		/// <summary>
		/// Create a write direct user memory procedure to write the specified data starting at the specified start address to the device.
		/// </summary>
		/// <param name="startAddress">Address offset in user memory to start address of channel</param>
		/// <param name="endAddress">Address offset in user memory to end address of channel</param>
		/// <param name="data">The image data to write</param>
		/// <returns>Create a write direct user memory procedure to write the specified data starting at the specified start address to the device</returns>
		public static Procedure CreateWriteDirectUserMemProcedure(uint startAddress, uint endAddress, byte[] data)
		{
			byte[] procData = new byte[MaxProcedureLength - 1];
			
			// This layout encodes only bits 0 to 15 of each address. There is no nibble byte, so
			// 0x12345 is sent as 23 45. Data starts at procData[4], which leaves room for 11
			// bytes.
			procData[0] = (byte)((startAddress & 0x00FF00) >> 8);
			procData[1] = (byte)(startAddress & 0x0000FF);
			procData[2] = (byte)((endAddress & 0x00FF00) >> 8);
			procData[3] = (byte)(endAddress & 0x0000FF);
			CopyDataWithTargetOffset(data, procData, 4);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteDirectUserMem, procData);
			return procedure;
		}
		/// <summary>
		/// Create a compare direct user memory procedure to compare the specified data starting at the specified start address and ending at the specified end address to the related device memory.
		/// </summary>
		/// <param name="startAddress">Address offset in user memory to start address of channel</param>
		/// <param name="endAddress">Address offset in user memory to end address of channel</param>
		/// <param name="data">The image data to compare</param>
		/// <returns>Create a compare direct user memory procedure to compare the specified data starting at the specified start address and ending at the specified end address to the related device memory</returns>
		public static Procedure CreateCompareDirectUserMemProcedure(uint startAddress, uint endAddress, byte[] data)
		{
			byte[] procData = new byte[MaxProcedureLength - 1];
			
			// Same layout as CreateWriteDirectUserMemProcedure: only bits 0 to 15 are encoded, and
			// at most 11 data bytes are kept.
			procData[0] = (byte)((startAddress & 0x00FF00) >> 8);
			procData[1] = (byte)(startAddress & 0x0000FF);
			procData[2] = (byte)((endAddress & 0x00FF00) >> 8);
			procData[3] = (byte)(endAddress & 0x0000FF);
			CopyDataWithTargetOffset(data, procData, 4);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_CompareDirectUserMem, procData);
			return procedure;
		}
		/// <summary>
		/// Create a write relative memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device.
		/// </summary>
		/// <param name="startAddress">Address offset in the channel of the NV's base to start address of channel to write</param>
		/// <param name="endAddress">Address offset in the channel of the NV's base to end address of channel to write</param>
		/// <param name="objectIndex">The object at the device for which this procedure applies</param>
		/// <returns>Create a write relative memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device</returns>
		public static Procedure CreateWriteRelMemProcedure(uint startAddress, uint endAddress, byte objectIndex)
		{
			// Eight bytes with seven set. The last byte stays zero.
			byte[] data = new byte[8];
			
			data[0] = (byte)((startAddress & 0x00FF00) >> 8);
			data[1] = (byte)(startAddress & 0x0000FF);
			data[2] = (byte)((endAddress & 0x00FF00) >> 8);
			data[3] = (byte)(endAddress & 0x0000FF);
			// Same 20-bit packing as CreateWriteUserMemProcedure, followed by the object index.
			data[4] = (byte)((((startAddress >> 16) & 0x0F) << 4) | ((endAddress >> 16) & 0x0F));
			data[5] = objectIndex;
			data[6] = 0x07; // RAM references only...

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteRelMem, data);
			return procedure;
		}
		/// <summary>
		/// Create a write verify relative memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device and then verify that the image was written correctly.
		/// </summary>
		/// <param name="startAddress">Address offset in the channel of the NV's base to start address of channel to write and then verify</param>
		/// <param name="endAddress">Address offset in the channel of the NV's base to end address of channel to write and then verify</param>
		/// <param name="objectIndex">The object at the device for which this procedure applies</param>
		/// <returns>Create a write verify relative memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the device and then verify that the image was written correctly</returns>
		public static Procedure CreateWriteVerifyRelMemProcedure(uint startAddress, uint endAddress, byte objectIndex)
		{
			byte[] data = new byte[8];
			
			data[0] = (byte)((startAddress & 0x00FF00) >> 8);
			data[1] = (byte)(startAddress & 0x0000FF);
			data[2] = (byte)((endAddress & 0x00FF00) >> 8);
			data[3] = (byte)(endAddress & 0x0000FF);
			// Same 20-bit packing as CreateWriteUserMemProcedure, followed by the object index.
			data[4] = (byte)((((startAddress >> 16) & 0x0F) << 4) | ((endAddress >> 16) & 0x0F));
			data[5] = objectIndex;
			data[6] = 0x07; // RAM references only...

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteVerifyRelMem, data);
			return procedure;
		}
		/// <summary>
		/// Create a write direct relative memory procedure to write the specified data starting at the specified start address to the device.
		/// </summary>
		/// <param name="startAddress">Address offset in the channel of the NV's base to start address of channel to write</param>
		/// <param name="endAddress">Address offset in the channel of the NV's base to end address of channel to write</param>
		/// <param name="objectIndex">The object at the device for which this procedure applies</param>
		/// <param name="data">The image data to write</param>
		/// <returns>Create a write direct relative memory procedure to write the specified data starting at the specified start address to the device</returns>
		public static Procedure CreateWriteDirectRelMemProcedure(uint startAddress, uint endAddress, byte objectIndex, byte[] data)
		{
			byte[] procData = new byte[MaxProcedureLength - 1];
			
			procData[0] = (byte)((startAddress & 0x00FF00) >> 8);
			procData[1] = (byte)(startAddress & 0x0000FF);
			procData[2] = (byte)((endAddress & 0x00FF00) >> 8);
			procData[3] = (byte)(endAddress & 0x0000FF);
			procData[4] = (byte)((((startAddress >> 16) & 0x0F) << 4) | ((endAddress >> 16) & 0x0F));
			procData[5] = objectIndex;
			procData[6] = 0x07; // RAM references only...
			// Data starts at procData[7], leaving 15 - 7 = 8 bytes. Longer data is truncated, and
			// no count byte records the length.
			CopyDataWithTargetOffset(data, procData, 7);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteDirectRelMem, procData);
			return procedure;
		}
		/// <summary>
		/// Create a compare direct relative memory procedure to compare the specified data starting at the specified start address and ending at the specified end address to the related device memory.
		/// </summary>
		/// <param name="startAddress">Address offset in the channel of the NV's base to start address of channel to compare</param>
		/// <param name="endAddress">Address offset in the channel of the NV's base to end address of channel to compare</param>
		/// <param name="objectIndex">The object at the device for which this procedure applies</param>
		/// <param name="data">The image data to compare</param>
		/// <returns>Create a compare direct relative memory procedure to compare the specified data starting at the specified start address and ending at the specified end address to the related device memory</returns>
		public static Procedure CreateCompareDirectRelMemProcedure(uint startAddress, uint endAddress, byte objectIndex, byte[] data)
		{
			byte[] procData = new byte[MaxProcedureLength - 1];
			
			procData[0] = (byte)((startAddress & 0x00FF00) >> 8);
			procData[1] = (byte)(startAddress & 0x0000FF);
			procData[2] = (byte)((endAddress & 0x00FF00) >> 8);
			procData[3] = (byte)(endAddress & 0x0000FF);
			procData[4] = (byte)((((startAddress >> 16) & 0x0F) << 4) | ((endAddress >> 16) & 0x0F));
			procData[5] = objectIndex;
			procData[6] = 0x07; // RAM references only...
			// Data starts at procData[7], so at most 8 bytes are compared. Longer data is
			// truncated without a count byte.
			CopyDataWithTargetOffset(data, procData, 7);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_CompareDirectRelMem, procData);
			return procedure;
		}
		/// <summary>
		/// Create a copy segment to image procedure to add the basis image memory to the environment image starting at the specified start address into the environment image to address 0x000xFFFF.
		/// </summary>
		/// <param name="startAddress">64 KB Address within target channel to be loaded</param>
		/// <param name="endAddress">64 KB Absolute end address of the data segment on the target channel</param>
		/// <returns>Create a copy segment to image procedure to add the basis image memory to the environment image starting at the specified start address into the environment image to address 0x000xFFFF.</returns>
		public static Procedure CreateLoadImageMemoryProcedure(uint startAddress, uint endAddress)
		{
			byte[] data = new byte[5];
			
			data[0] = 0x00; // type 00 means 64 KB LOAD_IMAGE_MEMORY
			// Only the low 16 bits of each uint address are encoded here, so 0x1FFFF becomes FF
			// FF.
			data[1] = (byte)((startAddress & 0x00FF00) >> 8);
			data[2] = (byte)(startAddress & 0x0000FF);
			data[3] = (byte)((endAddress & 0x00FF00) >> 8);
			data[4] = (byte)(endAddress & 0x0000FF);

			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_LoadImage, data);
			return procedure;
		}
		/// <summary>
		/// Create a copy segment to image procedure to add to the environment image starting at the specified start address all user memory of the basis image.
		/// </summary>
		/// <param name="startAddress">Address offset in user memory to start address of channel</param>
		/// <param name="endAddress">Address offset in user memory to end address of channel</param>
		/// <returns>Create a copy segment to image procedure to add to the environment image starting at the specified start address all user memory of the basis image.</returns>
		public static Procedure CreateLoadImageUserMemoryProcedure(uint startAddress, uint endAddress)
		{
			byte[] data = new byte[7];
			
			data[0] = 0x03; // type 03 means LOAD_USER_MEMORY
			data[1] = (byte)((startAddress & 0x00FF00) >> 8);
			data[2] = (byte)(startAddress & 0x0000FF);
			data[3] = (byte)((endAddress & 0x00FF00) >> 8);
			data[4] = (byte)(endAddress & 0x0000FF);
			// Same 20-bit packing as CreateWriteUserMemProcedure. The unset byte 6 stays zero.
			data[5] = (byte)((((startAddress >> 16) & 0x0F) << 4) | ((endAddress >> 16) & 0x0F));

			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_LoadImage, data);
			return procedure;
		}
		/// <summary>
		/// Create a copy segment to image procedure to add to the environment image starting at the specified start address all NV's base &amp; RAM memory that belongs to the device of the basis image.
		/// </summary>
		/// <param name="startAddress">Channel NV base relative start location</param>
		/// <param name="endAddress">Channel NV base relative end location</param>
		/// <param name="objectIndex">The object at the device for which this procedure applies</param>
		/// <returns>Create a copy segment to image procedure to add to the environment image starting at the specified start address all NV's base &amp; RAM memory that belongs to the device of the basis image.</returns>
		public static Procedure CreateLoadImageRelMemoryProcedure(uint startAddress, uint endAddress, byte objectIndex)
		{
			byte[] data = new byte[9];
			
			data[0] = 0x03; // type 03 means LOAD_USER_MEMORY
			//so that we can use the same routine that we used for LOAD_USER_MEMORY
			data[1] = (byte)((startAddress & 0x00FF00) >> 8);
			data[2] = (byte)(startAddress & 0x0000FF);
			data[3] = (byte)((endAddress & 0x00FF00) >> 8);
			data[4] = (byte)(endAddress & 0x0000FF);
			// Same 20-bit packing as CreateWriteUserMemProcedure.
			data[5] = (byte)((((startAddress >> 16) & 0x0F) << 4) | ((endAddress >> 16) & 0x0F));
			data[6] = objectIndex;
			data[7] = 0x07; // RAM references only...

			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_LoadImage, data);
			return procedure;
		}
		
		//Only used for legacy LC3000i products.
		/// <summary>
		/// Create a write verify LC slave memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the LC device.
		/// </summary>
		/// <param name="startAddress">Absolute start address of the memory to write on the LC device</param>
		/// <param name="endAddress">Absolute end address of the memory to write on the LC device</param>
		/// <returns>Create a write verify LC slave memory procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the LC device</returns>
		public static Procedure CreateWriteVerifyLCSlaveMemProcedure(ushort startAddress, ushort endAddress)
		{
			byte[] data = new byte[4];
			
			data[0] = (byte)((startAddress >> 8) & 0x00FF);
			data[1] = (byte)(startAddress & 0x00FF);
			data[2] = (byte)((endAddress >> 8) & 0x00FF);
			data[3] = (byte)(endAddress & 0x00FF);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteVerifyLCSlaveMem, data);
			return procedure;
		}
		//Only used for legacy LC3000i products.
		/// <summary>
		/// Create a write direct LC slave memory procedure to write the specified data starting at the specified start address to the LC device.
		/// </summary>
		/// <param name="startAddress">Absolute start address of the memory to write on the LC device</param>
		/// <param name="endAddress">Absolute end address of the memory to write on the LC device</param>
		/// <param name="data">The image data to write</param>
		/// <returns>Create a write direct LC slave memory procedure to write the specified data starting at the specified start address to the LC device</returns>
		public static Procedure CreateWriteDirectLCSlaveMemProcedure(ushort startAddress, ushort endAddress, byte[] data)
		{
			byte[] procData = new byte[MaxProcedureLength - 1];
			
			procData[0] = (byte)((startAddress >> 8) & 0x00FF);
			procData[1] = (byte)(startAddress & 0x00FF);
			procData[2] = (byte)((endAddress >> 8) & 0x00FF);
			procData[3] = (byte)(endAddress & 0x00FF);
			// Data starts at procData[4], so at most 11 bytes are sent. Longer data is truncated.
			CopyDataWithTargetOffset(data, procData, 4);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteDirectLCSlaveMem, procData);
			return procedure;
		}
		//Only used for legacy LC3000i products.
		/// <summary>
		/// Create a write verify LC filter table procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the LC device.
		/// </summary>
		/// <param name="startAddress">Absolute start address of the memory to write on the LC device</param>
		/// <param name="endAddress">Absolute end address of the memory to write on the LC device</param>
		/// <returns>Create a write verify LC filter table procedure to write all accumulated image segments starting at the specified start address and ending at the specified end address to the LC device</returns>
		public static Procedure CreateWriteVerifyLCFilterTableProcedure(ushort startAddress, ushort endAddress)
		{
			byte[] data = new byte[4];
			
			data[0] = (byte)((startAddress >> 8) & 0x00FF);
			data[1] = (byte)(startAddress & 0x00FF);
			data[2] = (byte)((endAddress >> 8) & 0x00FF);
			data[3] = (byte)(endAddress & 0x00FF);

			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_WriteVerifyLCFilterTable, data);
			return procedure;
		}
		/// <summary>
		/// Create a connect procedure.
		/// </summary>
		/// <returns>Connect procedure created</returns>
		public static Procedure CreateConnectProcedure()
		{
			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_Connect);
			return procedure;
		}
		/// <summary>
		/// Create a disconnect procedure.
		/// </summary>
		/// <returns>Disconnect procedure created</returns>
		public static Procedure CreateDisconnectProcedure()
		{
			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_Disconnect);
			return procedure;
		}
		/// <summary>
		/// Create a restart procedure.
		/// </summary>
		/// <returns>Restart procedure created</returns>
		public static Procedure CreateRestartProcedure()
		{
			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_Restart);
			return procedure;
		}
		/// <summary>
		/// Create a delay procedure.
		/// </summary>
		/// <param name="milliseconds">Time to wait for in milliseconds</param>
		/// <returns>Delay procedure created</returns>
		public static Procedure CreateDelayProcedure(ushort milliseconds)
		{
			byte[] data = new byte[2];
			// Big-endian, so 500 ms gives 01 F4. The ushort caps the delay at 65535 ms.
			data[0] = (byte)((milliseconds & 0xFF00) >> 8);
			data[1] = (byte)(milliseconds & 0x00FF);
			Procedure procedure = new Procedure(EibAdm1Codes.ADM1_Delay, data);
			return procedure;
		}
		/// <summary>
		/// Create an enable segment write procedure.
		/// </summary>
		/// <param name="enable">Status for enable</param>
		/// <returns>Enable segment write procedure created</returns>
		public static Procedure CreateEnableSegmentWriteProcedure(bool enable)
		{
			byte[] data = new byte[1];
			// Convert.ToByte(bool) gives 1 for true and 0 for false.
			data[0] = Convert.ToByte(enable);
			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_EnableSegmentWrite, data);
			return procedure;
		}
		/// <summary>
		/// Create an enable verify on write direct procedure.
		/// </summary>
		/// <param name="enable">Status for enable</param>
		/// <returns>Enable verify on write direct procedure created</returns>
		public static Procedure CreateEnableVerifyOnWriteDirectProcedure(bool enable)
		{
			byte[] data = new byte[1];
			data[0] = Convert.ToByte(enable);
			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_EnableVerifyOnWriteDirect, data);
			return procedure;
		}
		/// <summary>
		/// Create an enable optimistic write procedure.
		/// </summary>
		/// <param name="enable">Status for enable</param>
		/// <returns>Enable optimistic write procedure created</returns>
		public static Procedure CreateEnableOptimisticWriteProcedure(bool enable)
		{
			byte[] data = new byte[1];
			data[0] = Convert.ToByte(enable);
			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_EnableOptimisticWrite, data);
			return procedure;
		}		
		/// <summary>
		/// Create an enable memory auto verify procedure.
		/// </summary>
		/// <param name="enable">Status for enable</param>
		/// <returns>Enable memory auto verify procedure created</returns>
		public static Procedure CreateEnableMemoryAutoVerifyProcedure(bool enable)
		{
			byte[] data = new byte[1];
			data[0] = Convert.ToByte(enable);
			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_EnableMemoryAutoVerify, data);
			return procedure;
		}
		/// <summary>
		/// Create a map error procedure.
		/// </summary>
		/// <param name="adm1Code">ADM1 procedure that generated the following address map error</param>
		/// <param name="original">Pre-mapping address</param>
		/// <param name="mapped">Post-mapping address</param>
		/// <returns>Map error procedure created</returns>
		public static Procedure CreateMapErrorProcedure(EibAdm1Codes adm1Code, uint original, uint mapped)
		{
			byte[] data = new byte[12];

			// The byte of the triggering code is followed by three zero bytes, then both addresses
			// as 32-bit big-endian values. The 12 bytes plus the two extended header bytes make
			// 14, within the 16-byte limit.
			data[0] = (byte)adm1Code;
			data[1] = 0x00;
			data[2] = 0x00;
			data[3] = 0x00;
			data[4] = (byte)((original & 0xFF000000) >> 24);
			data[5] = (byte)((original & 0x00FF0000) >> 16);
			data[6] = (byte)((original & 0x0000FF00) >> 8);
			data[7] = (byte)((original & 0x000000FF) >> 0);
			data[8] = (byte)((mapped & 0xFF000000) >> 24);
			data[9] = (byte)((mapped & 0x00FF0000) >> 16);
			data[10] = (byte)((mapped & 0x0000FF00) >> 8);
			data[11] = (byte)((mapped & 0x000000FF) >> 0);
            
			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_MapError, data);
			return procedure;
		}
		/// <summary>
		/// Member values are copied unchanged into CreateProgressTextProcedure output. Renumbering
		/// a member changes the bytes produced.
		/// </summary>
		public enum ProgressTextId
		{
			TextId_Programming = 111,
			TextId_Restarting = 112,
			TextId_Reading = 120,
		}
		/// <summary>
		/// Create a progress text procedure.
		/// </summary>
		/// <param name="idText">Progress text to indicate</param>
		/// <returns>Progress text procedure created</returns>
		public static Procedure CreateProgressTextProcedure(ProgressTextId idText)
		{
			// The id is sent as a 32-bit big-endian value, so TextId_Programming (111) gives 00 00
			// 00 6F.
			uint dwIdText = (uint)idText;

			byte[] data = new byte[4];
			data[0] = (byte)((dwIdText & 0xFF000000) >> 24);
			data[1] = (byte)((dwIdText & 0x00FF0000) >> 16);
			data[2] = (byte)((dwIdText & 0x0000FF00) >> 8);
			data[3] = (byte)(dwIdText & 0x000000FF);

			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_ProgressText, data);
			return procedure;
		}

		/// <summary>
		/// Create an invoke function property procedure.
		/// </summary>
		/// <param name="objectIndex">Object index</param>
		/// <param name="propertyID">Property ID</param>
		/// <returns>Create an invoke function property procedure</returns>
		public static Procedure CreateInvokeFunctionPropProcedure(byte objectIndex, byte propertyID)
		{
			// The same constant leads the payload of all three function-property builders.
			const byte c_nvt_size = 4;

			byte[] data = new byte[3];

			data[0] = c_nvt_size;
			data[1] = objectIndex;
			data[2] = propertyID;

			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_InvokeFunctionProp, data);
			return procedure;
		}
		/// <summary>
		/// Create a read function property procedure.
		/// </summary>
		/// <param name="objectIndex">Object index</param>
		/// <param name="propertyID">Property ID</param>
		/// <returns>Create a read function property procedure</returns>
		public static Procedure CreateReadFunctionPropProcedure(byte objectIndex, byte propertyID)
		{
			const byte c_nvt_size = 4;

			byte[] data = new byte[3];

			data[0] = c_nvt_size;
			data[1] = objectIndex;
			data[2] = propertyID;

			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_ReadFunctionProp, data);
			return procedure;
		}
		/// <summary>
		/// Create an invoke function property direct procedure.
		/// </summary>
		/// <param name="objectIndex">Object index</param>
		/// <param name="propertyID">Property ID</param>
		/// <param name="data">Data to set for the function</param>
		/// <returns>Create an invoke function property direct procedure</returns>
		public static Procedure CreateInvokeFunctionPropDirectProcedure(byte objectIndex, byte propertyID, byte[] data)
		{
			const byte c_nvt_size = 4;

			// 14 bytes, because the extended constructor prepends ADM1_Extended and the extended
			// code to reach 16.
			byte[] procData = new byte[MaxProcedureLength - 2];

			procData[0] = c_nvt_size;
			procData[1] = objectIndex;
			procData[2] = propertyID;
			// Offset 6 is procData[4] plus the two extended header bytes. At most 10 data bytes
			// are sent, and the count never exceeds what is copied.
			procData[3] = GetDataCount(data, 6);
			CopyDataWithTargetOffset(data, procData, 4);

			Procedure procedure = new Procedure(EibAdm1ExtendedCodes.ADM1_InvokeFunctionPropDirect, procData);
			return procedure;
		}

		/// <summary>
		/// Marshal.SizeOf of a Guid is 16 bytes.
		/// </summary>
		internal static uint SizeofInterpreterCLSID 
		{
			get {return s_sizeOfCLSID;}
		}

		/// <summary>
		/// Returns how many bytes of sourceData fit when the payload starts at
		/// offsetInProcedureData within the full 16-byte procedure, counting the header bytes the
		/// constructors prepend. Offset 6 leaves 16 - 6 = 10, so a 12-byte array yields 10, a
		/// 3-byte array yields 3, and an empty one yields 0. A null array throws
		/// NullReferenceException.
		/// </summary>
		private static byte GetDataCount(byte[] sourceData, int offsetInProcedureData)
		{
			int dataCount = (int)(MaxProcedureLength - (uint)offsetInProcedureData);

			if(sourceData.GetLength(0) < dataCount)
				return  (byte)sourceData.GetLength(0);
			else
				return (byte)dataCount;
		}

		/// <summary>
		/// Copies as much of source as fits into target from targetOffset and drops the rest.
		/// Oversized payloads are therefore truncated without any error. An empty source copies
		/// nothing. A null source throws NullReferenceException. An offset past the end of target
		/// makes length negative, and Array.Copy then throws.
		/// </summary>
		private static void CopyDataWithTargetOffset(byte[] source, byte[] target, int targetOffset)
		{
			int length = source.GetLength(0);
			if(target.GetLength(0) - targetOffset < length)
				length = target.GetLength(0) - targetOffset;

			Array.Copy(source, 0, target, targetOffset, length);
		}

		/// <summary>
		/// The fixed procedure size. Array sizes in the builders depend on it: MaxProcedureLength -
		/// 1 leaves room for the code byte, and - 2 leaves room for the extended header.
		/// </summary>
		public static uint MaxProcedureLength
		{
			get{return 16;}
		}
		
		public static Guid Adm1InterpreterClass
		{
			get{return s_adm1Interpreter;}
		}

		/// <summary>
		/// Returns the internal array itself. Writes through it change this procedure and what
		/// EibAdm1Code reports.
		/// </summary>
		public byte[] ProcedureData
		{
			get{return _procedureData;}
		}

		/// <summary>
		/// The code is derived from the raw bytes on every read rather than stored. It therefore
		/// follows whatever ProcedureData currently holds.
		/// </summary>
		public EibAdm1Codes EibAdm1Code 
		{
			get 
			{
				// Load, Segment and Unload procedures carry the state machine index in the high
				// nibble of the first byte, so only the low nibble is compared here. This works
				// only because no other defined code has 1, 3 or 4 in its low nibble. A new code
				// such as 0x13 would be reported as ADM1_Segment. The nibble test runs before the
				// extended test. ADM1_Extended (0xF0) has a low nibble of 0, so the two tests
				// never overlap.
				if((_procedureData[0] & 0x0F) == (byte)EibAdm1Codes.ADM1_Load ||
					(_procedureData[0] & 0x0F) == (byte)EibAdm1Codes.ADM1_Segment ||
					(_procedureData[0] & 0x0F) == (byte)EibAdm1Codes.ADM1_Unload)
				{
					return (EibAdm1Codes)(_procedureData[0] & 0x0F);
				}
                
				// For extended procedures the value returned is the EibAdm1ExtendedCodes number
				// from byte 1, cast to EibAdm1Codes. It has to be read as an extended code. For
				// example, an ADM1_LoadImage procedure comes back as 4, which is the same number
				// as ADM1_Unload.
				if(_procedureData[0] == (byte)EibAdm1Codes.ADM1_Extended)
					return (EibAdm1Codes)_procedureData[1];

				return (EibAdm1Codes)(_procedureData[0]);
			}
		}

		/// <summary>
		/// Returns an HRESULT instead of throwing, so the result has to be checked. With hGlobal
		/// set to IntPtr.Zero the function allocates its own memory, and bDeleteOnRelease true
		/// frees that memory when the stream is released.
		/// </summary>
		[DllImport("Ole32.dll")]
		public static extern int CreateStreamOnHGlobal(IntPtr hGlobal, bool bDeleteOnRelease, out IStream stream);

		/// <summary>
		/// Also returns an HRESULT. ppvObj is meaningful only when the result indicates success.
		/// </summary>
		[DllImport("ole32.dll")]
		public static extern int OleLoadFromStream(System.Runtime.InteropServices.UCOMIStream pStm, ref System.Guid iidInterface, [MarshalAs(UnmanagedType.Interface)] out object ppvObj);

		/// <summary>
		/// Values are written straight into procedure bytes, so renumbering changes the output.
		/// Load, LoadCompleted, Segment and Unload share the first byte with a state machine index
		/// in the high nibble, so they must stay below 0x10. EibAdm1Code relies on no other code
		/// having a low nibble of 1, 3 or 4.
		/// </summary>
		public enum EibAdm1Codes
		{
			ADM1_Start = 0x00,
			ADM1_Load = 0x01,		//addition to download image specification, supporting state machines
			ADM1_LoadCompleted = 0x02,
			ADM1_Segment = 0x03,	//addition to download image specification, supporting state machines
			ADM1_Unload = 0x04,		//addition to download image specification, supporting state machines
			ADM1_PropWrite = 0x05,
			ADM1_PropWriteVerify = 0x06,
			ADM1_PropCompare = 0x07,
			
			ADM1_Write = 0x08,
			ADM1_WriteVerify = 0x09,
			ADM1_WriteDirect = 0x0A,
			ADM1_CompareDirect = 0x0B,

			ADM1_WriteUserMem			= 0x38,
			ADM1_WriteVerifyUserMem		= 0x39,
			ADM1_WriteDirectUserMem		= 0x3A,
			ADM1_CompareDirectUserMem	= 0x3B,

			ADM1_WriteRelMem			= 0x78,
			ADM1_WriteVerifyRelMem		= 0x79,
			ADM1_WriteDirectRelMem		= 0x7A,
			ADM1_CompareDirectRelMem	= 0x7B,

			//Only used for legacy LC3000i products.
			ADM1_WriteVerifyLCSlaveMem	= 0x19,
			//Only used for legacy LC3000i products.
			ADM1_WriteDirectLCSlaveMem	= 0x1A,
			//Only used for legacy LC3000i products.
			ADM1_WriteVerifyLCFilterTable = 0x29,

			ADM1_Restart				= 0x0C,
			ADM1_Delay					= 0x0D,
			ADM1_Connect				= 0x0E,
			ADM1_Disconnect				= 0x0F,
            
			ADM1_End = 0xFF,
			ADM1_Extended = 0xF0 //Ext code uses F0 as extension code operation
		};

		/// <summary>
		/// These values go in byte 1, after ADM1_Extended in byte 0. Members are not declared in
		/// numeric order, so any new value has to be checked against all existing ones for
		/// duplicates.
		/// </summary>
		public enum EibAdm1ExtendedCodes
		{
			ADM1_EnableSegmentWrite = 0x01,
			ADM1_EnableVerifyOnWriteDirect = 0x03,
			ADM1_EnableOptimisticWrite = 0x05,
			ADM1_LoadImage = 0x04,
			ADM1_MapError = 0x06,
			ADM1_InvokeFunctionProp = 0x07,
			ADM1_ReadFunctionProp = 0x08,
			ADM1_InvokeFunctionPropDirect = 0x09,
			ADM1_EnableMemoryAutoVerify = 0x0C,
			ADM1_ProgressText = 0x0D
		};

		/// <summary>
		/// Every procedure is exactly MaxProcedureLength bytes, and bytes beyond the payload stay
		/// zero. As a result, builder arrays sized larger than the bytes they set produce the same
		/// output as exact-sized ones.
		/// </summary>
		private byte[] _procedureData = new byte[MaxProcedureLength];
		private static uint s_sizeOfCLSID = (uint)Marshal.SizeOf(typeof(System.Guid));

		/// <summary>
		/// GenerateGuidForType returns the GUID the runtime associates with the interop type, which
		/// is its GuidAttribute value when one is declared.
		/// </summary>
		private static Guid s_adm1Interpreter = Marshal.GenerateGuidForType(typeof(WELROTRO.Interop.EtecHawk.Adm1InterpreterClass));

	}
}
