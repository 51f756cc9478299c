// Stand-in for NgProg.exe, the programming tool that sends a controller image to the board.
// The board and its tool are not here: this reads the image named by its argument and prints what
// it would send (file, byte count, checksum) instead of sending it.
using System;
using System.IO;

namespace NgProg
{
	class Program
	{
		static int Main(string[] args)
		{
			string file = String.Join(" ", args).Trim().Trim('"');
			if (!File.Exists(file)) {
				Console.WriteLine("NgProg: image file not found: '" + file + "'");
				return 1;
			}
			byte[] data = File.ReadAllBytes(file);
			uint sum = 0;
			foreach (byte b in data)
				sum += b;
			Console.WriteLine("NgProg: would send '" + file + "'");
			Console.WriteLine("NgProg: " + data.Length + " bytes, checksum 0x" + sum.ToString("X8"));
			return 0;
		}
	}
}
