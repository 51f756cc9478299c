using System;
using System.Threading;
using NgBoardStub;
using Velrazo.NGManager;

namespace DataManagerExample
{
    /// <summary>
    /// Connects a PxDataManager to the stand-in board on 127.0.0.1 (the one listening on the port
    /// given, else one started here) and runs its jobs: typed writes and reads, a bulk download, the
    /// flash sequence, a CallIfs and ReadParameter; then shows where the RS232 path ends here.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : new NgBoard(0).Start().Port;
            // The block events are sent through the creating thread's context (a form's, in a host).
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var dm = new PxDataManager { IpAddr = "127.0.0.1", IPPort = port };
            dm.Connect();
            Console.WriteLine("connected to 127.0.0.1:" + port);

            dm.WriteInt32(0x100, -123456);
            dm.WriteDouble(0x108, 3.25);
            Console.WriteLine("ReadInt32(0x100) = " + dm.ReadInt32(0x100) + ", ReadDouble(0x108) = " + dm.ReadDouble(0x108));

            dm.OnTxBlock += (s, e) => Console.WriteLine("  OnTxBlock " + e.PartialTx + " of " + e.TotalBytes + " bytes, " + e.PercentTx + "%");
            dm.OnEndBlock += (s, e) => Console.WriteLine("  OnEndBlock after " + e.TotalTimeMs.ToString("0.0") + " ms");
            int[] block = new int[600];
            for (int i = 0; i < block.Length; i++)
                block[i] = i * 10;
            dm.PuthEthBlock(0x1000, block, block.Length);
            Console.WriteLine("PuthEthBlock 600 int: value 599 reads " + dm.ReadInt32(0x1000 + 599 * 4));

            dm.OpenDeviceFlash(0x20);
            dm.WriteFlash(4, new byte[] { 1, 2, 3, 4 });
            dm.CloseDeviceFlash();
            dm.AutostartFlashPgm(0x20);
            Console.WriteLine("flash: 4 bytes written at 0x20, autostart sent");

            byte[] ret = dm.CallIfs(0x4000, 4, 2, BitConverter.GetBytes(40L + (2L << 32)), new byte[] { 4, 4 });
            Console.WriteLine("CallIfs(0x4000, 40, 2) = " + BitConverter.ToInt32(ret, 0));

            dm.AddrBaseParameters = 0x2000;
            dm.WriteInt32(0x2000 + 3 * 4, 1500);
            Console.WriteLine("ReadParameter(3) = " + dm.ReadParameter(3));
            dm.Close();

            dm.PortType = PxDataManager.TpcCon.RS232;
            dm.ComPort = 7;
            try { dm.Connect(); Console.WriteLine("COM7 opened"); dm.Close(); }
            catch (Exception e) { Console.WriteLine("RS232 COM7: " + e.GetType().Name + ": " + e.Message); }
        }
    }
}
