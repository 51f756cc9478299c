/*
 * Codes for the access rights of a device object.
 */
namespace EldeTro.CANOpen.DeviceInfo
{
    public enum ObjectAccesType
    {
        oatNULL =  0,
        oatRW   =  1,
        oatWO   =  1,
        oatRO   =  2,
        oatCONST = 3,
    }
}
