/*
 * Reports whether CANOpen configuration is enabled and exposes its node data.
 */
namespace EldeTro.CANOpen
{
    public interface IVTBCANOpenInfo
    {
        bool IsCANOpenCfgEnabled { get; }
        VTBObjectCANOpenNodeData CANOpenData { get; }
    }
}
