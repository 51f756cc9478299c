/*
 * Enumerations for PDO direction, PDO modality and the PCFG bit flags. The generator tests the
 * COMM, INH_TIME and EVENT_TIME bits to decide which optional bytes to emit.
 */
namespace EldeTro.CANOpen
{
    public enum PDOType
    {
        Null  = -1,
        TX,
        RX,
    }

    public enum PDOModality
    {
        Manual = 0,
        Fast   = 1,
        Slow   = 2,
        Soft   = 3,
        NotConfigured = 4,
        Disabled = 5,
    }

    [System.Flags]
    public enum CANOpenPcfgFlag
    {
        COB_ID      = 0x0001,
        COMM        = 0x0002,
        INH_TIME    = 0x0004,
        EVENT_TIME  = 0x0008,
        RTR         = 0x0010,
    }
}
