/*
 * Turns slave descriptions into the comma-separated hex text of a slaves block. GeneraSlave
 * rebuilds one Ecs per SlaveCs, and each Ecs parses its addresses, identity, mailbox and DC
 * settings into numbers and flag bits. GeneraSlave then writes every Ecs record as a line, and
 * GetCfg returns the last text produced.
 */
using System;
using System.Collections.Generic;

namespace PxEtCatConfig
{
	internal class EcSlaves	
	{
		IList<Ecs>	MyEcs	= new List<Ecs>	();
		string		FileS;
		string[]	Cfg;
		public	bool	GeneraSlave	(IList<SlaveCs> StruSLave	)
		{
			// An empty list returns false before anything is touched, leaving the text of any
			// earlier run in place.
			if (StruSLave.Count == 0)
				return false;
			Cfg = new string[StruSLave.Count];
			MyEcs.Clear();
			for (int i = 0 ; i < StruSLave.Count ; i ++)
			{
				MyEcs.Add(new Ecs(StruSLave[i]));
			}
			FileS = string.Empty;
			for (int i = 0 ; i < StruSLave.Count ; i ++)
			{
				// Each line holds the low and high byte of the record length, then each byte as
				// unpadded "0x" hex with a trailing comma, ended by a bare "\n", while the markers
				// use "\r\n". A 36-byte record starts "0x24,0x0,".
				byte[]	B = MyEcs[i].GetBytes;
				string[]	Str;
				Str	=	GetStringHex(B.Length);			
				Cfg[i] = Str[0] + ","  + Str[1] + ",";
				for (int j = 0 ; j < B.Length ; j ++)
					Cfg[i] += GetStringHex(B[j]) + ",";
				Cfg[i] += "\n";
				FileS += Cfg[i];
			}
			FileS = "#SLAVES#" + "\r\n"	+ FileS + "0xFF,0xFF\r\n#ENDSLAVES#\r\n";
			return true;
		}
		public	string	GetCfg
		{get{return FileS;}}
		string	GetStringHex	(byte Value)
		{
			return "0x" + Value.ToString("X");
		}
		string[]	GetStringHex	(ushort Value)
		{
			string[]	Ris = new string[2];
			byte	L = (byte) Value;
			byte	H = (byte)(Value>>8);
			Ris[0] = "0x" + L.ToString("X");
			Ris[1] = "0x" + H.ToString("X");
			return Ris;
		}
		string[]	GetStringHex	(int Value)
		{				
			string[]	Ris = new string[4];
			byte	L = (byte) Value;
			byte	H = (byte)(Value>>8);
			byte	HH= (byte)(Value>>16);
			byte	HHH= (byte)(Value>>24);
			Ris[0] = "0x" + L.ToString("X");
			Ris[1] = "0x" + H.ToString("X");
			Ris[2] = "0x" + HH.ToString("X");
			Ris[3] = "0x" + HHH.ToString("X");
			return Ris;
		}		
	}

	/// <summary>
	/// One slave record. Flags bit 0x0004 marks mailbox data, 0x0008 DC data and 0x0010 a reference
	/// clock, and GetBytes writes the optional groups only for the first two.
	/// </summary>
	internal class Ecs
	{
		ushort Ad_Cfg, Ad_Pos, Flags;
		ushort Ad_Mbx_Tx, Ad_Mbx_Rx, L_Mbx_Tx, L_Mbx_Rx, Poll_Mbx;
		uint Vendor,Product;
		uint Dc_Cycle0, Dc_Cycle1, Dc_Shift;
		public	Ecs (SlaveCs StruSLave)
		{
			Ad_Cfg	=	ushort.Parse(StruSLave.Info.PhysAddr);
			Ad_Pos	=	ushort.Parse(StruSLave.Info.AutoIncAddr);
			Vendor	=	uint.Parse(StruSLave.Info.VendorId);
			Product	=	uint.Parse(StruSLave.Info.ProductCode);
			Flags   =   0x0000;
			if (StruSLave.MailBox != null)
			{
				Flags	|=	0x0004;
				Ad_Mbx_Tx=	ushort.Parse(StruSLave.MailBox.MySend.Start);
				L_Mbx_Tx=	ushort.Parse(StruSLave.MailBox.MySend.Length);
				Ad_Mbx_Rx=	ushort.Parse(StruSLave.MailBox.MyReceive.Start);
				L_Mbx_Rx=	ushort.Parse(StruSLave.MailBox.MyReceive.Length);
				// A poll time that is missing or does not parse is written as 0 rather than
				// failing the slave.
				try
				{
					Poll_Mbx=	ushort.Parse(StruSLave.MailBox.MyReceive.PollTime);
				}
				catch
				{
					Poll_Mbx=	0;
				}
			}
			if (StruSLave.DC != null)
			{
				Flags	|=	0x0008;
				if (StruSLave.DC.ReferenceClock != null)
				{
					Flags |= 0x0010;
				}
				// Any parse failure zeroes all three times, including ones already parsed.
				try
				{
					Dc_Cycle0 = uint.Parse(StruSLave.DC.CycleTime0);
					Dc_Cycle1 = uint.Parse(StruSLave.DC.CycleTime1);
					Dc_Shift = uint.Parse(StruSLave.DC.ShiftTime);
				}
				catch
				{
					Dc_Cycle0	=	0;
					Dc_Cycle1	=	0;
					Dc_Shift	=	0;
				}
			}
		}
		internal	void	AddBytes	(IList<byte> MyB,ushort Value)
		{
			MyB.Add ((byte) Value);
			MyB.Add ((byte)(Value>>8));
		}
		internal	void	AddBytes	(IList<byte> MyB,uint Value)
		{
			MyB.Add ((byte) Value);
			MyB.Add ((byte)(Value>>8));
			MyB.Add ((byte)(Value>>16));
			MyB.Add ((byte)(Value>>24));
		}

		/// <summary>
		/// Fourteen fixed bytes (addresses, vendor, product, flags), then 10 mailbox bytes and 12
		/// DC bytes when their flags are set, giving 14, 24, 26 or 36 bytes.
		/// </summary>
		public	byte[]	GetBytes
		{get{
				IList<byte>	MyBF	=	new List<byte>();
				AddBytes(MyBF,Ad_Cfg);
				AddBytes(MyBF,Ad_Pos);
				AddBytes(MyBF,Vendor);
				AddBytes(MyBF,Product);
				AddBytes(MyBF,Flags);
				if ((Flags & 0x0004) == 0x0004)
				{
					AddBytes(MyBF,Ad_Mbx_Tx);
					AddBytes(MyBF,L_Mbx_Tx);
					AddBytes(MyBF,Ad_Mbx_Rx);
					AddBytes(MyBF,L_Mbx_Rx);
					AddBytes(MyBF,Poll_Mbx);
				}
				if ((Flags & 0x0008) == 0x0008)
				{
					AddBytes(MyBF,Dc_Cycle0);
					AddBytes(MyBF,Dc_Cycle1);
					AddBytes(MyBF,Dc_Shift);
				}
				byte[]	Ris	=	new byte[MyBF.Count];
				for (int i = 0 ; i < MyBF.Count ; i ++)
				{
					Ris[i] = MyBF[i];
				}
				return Ris;
			}}	
	}
}
