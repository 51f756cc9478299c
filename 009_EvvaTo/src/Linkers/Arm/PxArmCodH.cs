/*
 * Defines integer codes for variable types used by the ARM linker. Most codes combine a category
 * base with a format value in the low bits. VAR_* repeat the FORM_* values, while ID_* form a
 * separate numbering of memory areas. Keeping the bases and formats in step keeps every combined
 * code consistent.
 */
namespace EvvaTo.Linkers.Arm
{
    public class PxArmCodH
    {
        #region "PxArmCodH"
        /// <summary>
        /// Category bases: VCB 16, constants 32, VSD 64, VSD arrays 80 and CAN 96. Adding a format
        /// gives the combined code, so VCB_INT = 16 + 5 = 21.
        /// </summary>
        public const int TIPO_VCB = 16;
        public const int FORM_K = 32;
        public const int TIPO_VSD = 64;
        public const int TIPO_VETVSD = 80;
        public const int TIPO_CANSDO = 96;
        /// <summary>
        /// Format values 1 to 8 sit below 16, so they never collide with a category base when added
        /// to it.
        /// </summary>
        public const int FORM_FLOAT = 1;
        public const int FORM_ULONG = 2;
        public const int FORM_LONG = 3;
        public const int FORM_UINT = 4;
        public const int FORM_INT = 5;
        public const int FORM_UCHAR = 6;
        public const int FORM_CHAR = 7;
        public const int FORM_STRING = 8;
        public const int VAR_FLOAT = 1;
        public const int VAR_ULONG = 2;
        public const int VAR_LONG = 3;
        public const int VAR_UINT = 4;
        public const int VAR_INT = 5;
        public const int VAR_UCHAR = 6;
        public const int VAR_CHAR = 7;
        public const int VAR_STR = 8;
        public const int K_FLOAT = 33;
        public const int K_ULONG = 34;
        public const int K_LONG = 35;
        public const int K_UINT = 36;
        public const int K_INT = 37;
        public const int K_UCHAR = 38;
        public const int K_CHAR = 39;
        public const int K_STR = 40;
        public const int VSD_FLOAT = 65;
        public const int VSD_ULONG = 66;
        public const int VSD_LONG = 67;
        public const int VSD_UINT = 68;
        public const int VSD_INT = 69;
        public const int VSD_UCHAR = 70;
        public const int VSD_CHAR = 71;
        /// <summary>
        /// VSD array codes exist only for the two char formats: 80 + 7 = 87 and 80 + 6 = 86.
        /// </summary>
        public const int VETVSD_CHAR = 87;
        public const int VETVSD_UCHAR = 86;
        public const int VCB_FLOAT = 17;
        public const int VCB_ULONG = 18;
        public const int VCB_LONG = 19;
        public const int VCB_UINT = 20;
        public const int VCB_INT = 21;
        public const int VCB_UCHAR = 22;
        public const int VCB_CHAR = 23;
        /// <summary>
        /// CAN codes start at format 2, so there is no float entry; CAN_ULONG = 96 + 2 = 98.
        /// </summary>
        public const int CAN_ULONG = 98;
        public const int CAN_LONG = 99;
        public const int CAN_UINT = 100;
        public const int CAN_INT = 101;
        public const int CAN_UCHAR = 102;
        public const int CAN_CHAR = 103;
        /// <summary>
        /// Area identifiers are a separate set from the type codes above.
        /// </summary>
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

        #endregion
    }
}
