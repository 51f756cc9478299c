/*
 * Contract for a byte link: a connection string, connect and disconnect, and buffer reads and
 * writes with a length.
 */
namespace EldeTro.Velrazo.Communication
{
	public interface IPxCommunication
	{
        string ConnectionString { get; set; }
        bool Connected { set; }
        bool Connect();
        bool Disconnect();
        int WriteData(byte[] buff, int len);
        int ReadData(byte[] buff, int len);
    }
}
