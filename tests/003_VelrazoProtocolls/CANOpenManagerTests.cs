using System;
using System.IO;
using Velrazo.Protocolls;
using Velrazo.Protocolls.HW.CANOpen;
using Xunit;

namespace VTB2.Tests.VelrazoProtocolls
{
    public class CANOpenManagerTests
    {
        const string Cop = "NODO,3\nPDO,RX,1\nCOB-ID,203h\nMODO,FAST\nBYTE,4\nPCFG,Eh\nCOMM,FF\nINH_TIME,10\nEVENT_TIME,64\nNMAP,1\n" +
            "VCB,speed\nOBJECT,6040h,0\nLEN,16\nNPAR,1\nOBJ,1017h,0\nNBYTE,2\nVAL,3E8\n";

        [Fact]
        public void LoadsCopFileAndPacksTheCanBlockAndItsLog()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "nodes.cop");
            File.WriteAllText(file, Cop);
            CANOpenManager manager = new CANOpenManager();
            Assert.True(manager.LoadCOPFile(file));
            Assert.Equal(1, manager.NNodi);
            Assert.Equal("speed INT", manager.Vvcb[0].nome + " " + manager.Vvcb[0].tipo);

            manager.CompilerPath = dir;
            MemoryStream block = new MemoryStream();
            int addr = 0x100;
            Assert.Equal(23, manager.RiempiDatiCan(new BinaryWriter(block), manager.NNodi, ref addr));
            Assert.Equal(0x117, addr);
            Assert.Equal("01-03-02-24-0E-FF-10-00-64-00-01-40-60-00-10-00-01-17-10-00-02-E8-03", BitConverter.ToString(block.ToArray()));
            string[] log = File.ReadAllLines(Path.Combine(dir, "BuildCANData.log"));
            Assert.Equal("0000 - 01 03 02 24 0E FF 10 00 64 00 01 40 60 00 10 00 ", log[3]);
            Assert.Equal("0010 - 01 17 10 00 02 E8 03 ", log[4]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MalformedOrMissingCopFileFailsTheLoad()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "PDO,RX,1\n");
            Assert.False(new CANOpenManager().LoadCOPFile(file));
            File.WriteAllText(file, "NODO,three\n");
            Assert.False(new CANOpenManager().LoadCOPFile(file));
            File.Delete(file);
            Assert.False(new CANOpenManager().LoadCOPFile(file));
        }

        [Fact]
        public void ValConvertsHexDecimalAndFractions()
        {
            Assert.Equal(26, ValueConverter.Val("0x1A"));
            Assert.Equal(-5, ValueConverter.Val(" -5 "));
            Assert.Equal(12, ValueConverter.Val("12.7"));
            Assert.Equal(0, ValueConverter.Val("abc"));
        }
    }
}
