/*
 * Codes for the kind of a device object, such as variable, array or record.
 */
namespace EldeTro.CANOpen.DeviceInfo
{
    public enum ObjectType
    {
        otNULL      =  0,
        otDOMAIN    =  2,
        otDEFTYPE   =  5,
        otDEFSTRUCT =  6,
        otVAR       =  7,
        otARRAY     =  8,
        otRECORD    =  9
    }
}
