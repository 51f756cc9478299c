/*
 * Defines integer codes for variable formats, variable classes and identifiers, plus two stack
 * base addresses. Several code groups are built by adding a class value in the high nibble to a
 * format number from 1 to 8.
 */
namespace EvvaTo.Linkers.ColdFire
{
	public class NorvaVanH
	{
		/// <summary>
		/// The TIPO_ values and FORM_K act as class bits in the high nibble; adding a FORM_ format
		/// gives the typed codes below.
		/// </summary>
		public const int TIPO_VCB = 16;
		public const int FORM_K = 32;
		public const int TIPO_VSD = 64;
		public const int TIPO_VETVSD = 0x50;
		public const int TIPO_CANSDO = 0x60;
		public const int FORM_FLOAT = 1;
		public const int FORM_ULONG = 2;
		public const int FORM_LONG = 3;
		public const int FORM_UINT = 4;
		public const int FORM_INT = 5;
		public const int FORM_UCHAR = 6;
		public const int FORM_CHAR = 7;
		public const int FORM_STRING = 8;

		/// <summary>
		/// The VAR_ codes equal the FORM_ codes, so a plain variable's code is its format alone.
		/// </summary>
		public const int VAR_FLOAT = 1;
		public const int VAR_ULONG = 2;
		public const int VAR_LONG = 3;
		public const int VAR_UINT = 4;
		public const int VAR_INT = 5;
		public const int VAR_UCHAR = 6;
		public const int VAR_CHAR = 7;
		public const int VAR_STR = 8;

		/// <summary>
		/// Each K_ code is FORM_K plus the format; for example, K_INT = 0x20 + 5 = 0x25.
		/// </summary>
		public const int K_FLOAT = 0x21;
		public const int K_ULONG = 0x22;
		public const int K_LONG = 0x23;
		public const int K_UINT = 0x24;
		public const int K_INT = 0x25;
		public const int K_UCHAR = 0x26;
		public const int K_CHAR = 0x27;
		public const int K_STR = 0x28;

		/// <summary>
		/// Each VSD_ code is TIPO_VSD plus the format; for example, VSD_UCHAR = 0x40 + 6 = 0x46.
		/// The VETVSD_ codes use 0x50 and exist only for the char formats.
		/// </summary>
		public const int VSD_FLOAT = 0x41;
		public const int VSD_ULONG = 0x42;
		public const int VSD_LONG = 0x43;
		public const int VSD_UINT = 0x44;
		public const int VSD_INT = 0x45;
		public const int VSD_UCHAR = 0x46;
		public const int VSD_CHAR = 0x47;
		public const int VETVSD_CHAR = 0x57;
		public const int VETVSD_UCHAR = 0x56;

		/// <summary>
		/// VCB_ codes use 0x10, and CAN_ codes use TIPO_CANSDO (0x60); for example, CAN_UINT = 0x60
		/// + 4 = 0x64. The CAN group has no float code.
		/// </summary>
		public const int VCB_FLOAT = 0x11;
		public const int VCB_ULONG = 0x12;
		public const int VCB_LONG = 0x13;
		public const int VCB_UINT = 0x14;
		public const int VCB_INT = 0x15;
		public const int VCB_UCHAR = 0x16;
		public const int VCB_CHAR = 0x17;
		public const int CAN_ULONG = 0x62;
		public const int CAN_LONG = 0x63;
		public const int CAN_UINT = 0x64;
		public const int CAN_INT = 0x65;
		public const int CAN_UCHAR = 0x66;
		public const int CAN_CHAR = 0x67;

		public const int ID_VAR = 1;
		public const int ID_VCB = 3;
		public const int ID_VSD = 4;
		public const int ID_VETVSD = 5;
		public const int ID_VSYS = 6;
		public const int ID_CANSDO = 7;
		public const int ID_VSTATIC = 8;
		public const int ID_VSTACK = 9;
		public const int ID_END = 10;

		public const int ID_SLOW = 18;
		public const int ID_FAST = 19;
		public const int ID_PAGE = 20;

		/// <summary>
		/// START_VSTACK_CMP lies exactly 0x10000 bytes below START_VSTACK.
		/// </summary>
		public const int START_VSTACK = 0x70000000;
		public const int START_VSTACK_CMP = 0x6fff0000;
	}
}
