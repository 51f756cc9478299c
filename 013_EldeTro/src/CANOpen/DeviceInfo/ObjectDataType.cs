/*
 * Codes for the data type of a device object, from boolean and signed or unsigned integers to
 * real.
 */
namespace EldeTro.CANOpen.DeviceInfo
{
    public enum ObjectDataType
    {
        odtNULL     =   0,
        odtBOOL     =   1,
        odtCHAR     =   2,
        odtINT      =   3,
        odtLONG     =   4,
        odtUCHAR    =   5,
        odtUINT     =   6,
        odtULONG    =   7,
        odtREAL     =   8,
    }
}
