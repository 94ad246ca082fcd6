namespace WELROTRO.DownloadImageHelper
{
	/// <summary>
	/// All possible HRESULT that may be returned from the code.
	/// </summary>
	public class HResults
	{
		public static uint S_OK { get { return 0x00000000; } }
		public static uint S_FALSE { get { return 0x00000001; } }

		/* Hawk HRESULTs */

		/* Failed HRESULTs */
		public static uint HAWK_E_INCOMPATIBLE_MANUFACTURER { get { return 0xC0042B13; } }
		public static uint HAWK_E_DIFFERENT_PROGRAM_LOADED { get { return 0xC0042B15; } }

		/* Success HRESULTs */
		public static uint HAWK_S_EXECUTE_FINAL { get { return 0x00042B01; } }

		/* OLE HRESULTs*/
		public static uint E_ABORT { get { return 0x80004004; } }
		public static uint E_ACCESSDENIED { get { return 0x80070005; } }

	}
}
