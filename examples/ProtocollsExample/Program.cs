using System;
using System.IO;
using Velrazo.Protocolls;
using Velrazo.Protocolls.HW.CANOpen;

namespace ProtocollsExample
{
    /// <summary>
    /// Reads nodes.cop (or the .cop file given as argument), packs its nodes into the CAN data
    /// block and prints the block, the PLC variables found and the hex dump ByteList.Log writes.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string cop = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nodes.cop");
            CANOpenManager manager = new CANOpenManager();
            if (!manager.LoadCOPFile(cop))
            {
                Console.WriteLine("LoadCOPFile failed: " + cop);
                return 1;
            }
            Console.WriteLine("nodes: {0}, PLC variables: {1}", manager.NNodi, manager.NVarvcb);
            for (int i = 0; i < manager.NVarvcb; i++)
            {
                Varplc v = manager.Vvcb[i];
                Console.WriteLine("  {0} {1} page {2}", v.tipo, v.nome, v.Pag);
            }

            manager.CompilerPath = Path.GetTempPath();
            MemoryStream block = new MemoryStream();
            int addr = 0x100;
            int size = manager.RiempiDatiCan(new BinaryWriter(block), manager.NNodi, ref addr);
            Console.WriteLine("CAN block: {0} bytes, next address 0x{1:X}", size, addr);
            Console.WriteLine("  " + BitConverter.ToString(block.ToArray()));
            Console.WriteLine(File.ReadAllText(Path.Combine(manager.CompilerPath, "BuildCANData.log")));

            foreach (string s in new string[] { "0x1A", "250", "12.7", "-5", "abc" })
            {
                Console.WriteLine("Val(\"{0}\") = {1}", s, ValueConverter.Val(s));
            }
            return 0;
        }
    }
}
