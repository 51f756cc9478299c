/*
 * Turns init command definitions into the comma-separated hex text of an init-command block.
 * ECInitCmd collects one EcsCmd per definition through GeneraCmd and GeneraCmdMailBox, which only
 * append. GeneraFileInit then serializes every collected command, and GetCfg returns the result,
 * which stays null until GeneraFileInit has run. Each EcsCmd parses its definition's strings once,
 * in a constructor, into numeric fields and bit masks. Its GetBytes packs them little-endian in a
 * fixed order that differs for plain and mailbox commands.
 */
using System;
using System.Collections.Generic;

namespace PxEtCatConfig
{
	internal class ECInitCmd
	{
		/// <summary>
		/// Never cleared, so a second GeneraCmd call adds to the commands already held, and a rerun
		/// of GeneraFileInit writes them all.
		/// </summary>
		IList<EcsCmd>	MyCmd	= new List<EcsCmd>();
		string[]	Cfg;
		string		FileS;
		/// <summary>
		/// Writes one line per command: the low and high byte of its byte count, then every byte,
		/// each as unpadded "0x" hex with a trailing comma, ending in CRLF. A 13-byte command
		/// starts "0xD,0x0,". The block is wrapped in #INIT_CMD# markers and closed by a 0xFF,0xFF
		/// line. Always returns true.
		/// </summary>
		public	bool	GeneraFileInit	()
		{
			FileS = string.Empty;
			Cfg = new string[MyCmd.Count];
			for (int i = 0 ; i < MyCmd.Count ; i ++)
			{
				byte[]	B = MyCmd[i].GetBytes;
				string[]	Str;
				// B.Length is an int, so the four-string overload runs and only its two low bytes
				// are used.
				Str	=	GetStringHex(B.Length);			
				Cfg[i] = Str[0] + ","  + Str[1] + ",";
				for (int j = 0 ; j < B.Length ; j ++)
					Cfg[i] += GetStringHex(B[j]) + ",";
				Cfg[i] += "\r\n";
				FileS += Cfg[i];
			}
			FileS = "#INIT_CMD#" + "\r\n"	+ FileS + "0xFF,0xFF\r\n#ENDINIT_CMD#\r\n";
			return true;
		}
		public	string	GetCfg	
		{get{return FileS;}}
		public	void	GeneraCmd	(IList<InitCmd> StruCmd)
		{
			for (int i = 0 ; i < StruCmd.Count ; i ++)			
			{
				MyCmd.Add(new EcsCmd(StruCmd[i]));
			}
		}
		public	void	GeneraCmdMailBox	(IList<InitCmdS> StruCmd,int IdxSlave)
		{
			for (int i = 0 ; i < StruCmd.Count ; i ++)			
			{
				MyCmd.Add(new EcsCmd(StruCmd[i],IdxSlave));
			}
		}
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
	/// Holds one parsed init command; IsMailBox records which constructor filled it and selects
	/// which layout GetBytes writes.
	/// </summary>
	internal class EcsCmd
	{
		ushort	Transition;
		ushort	Flag;
		byte	Cmd;
		ushort	Adp;
		ushort	Ado;
		/// <summary>
		/// int.MinValue marks that no Addr was given, and GetBytes then writes Adp and Ado instead
		/// of a four-byte address.
		/// </summary>
		int     Addr    = -2147483648;// int.MinValue;
		ushort  Retries;
		ushort	LenData;
		byte[]	Data;
		ushort	Cnt;
		byte[]	ValData;
		byte[]	ValDataMask;
		ushort	ValTime0;		
		
		ushort	Sdo_Time0;
		ushort	Id_Slave;

		ushort	Index;
		byte	SubIndex;
		ushort	Len_Sdo;		
		bool 	CntPres		=	false;
		bool	ValTime0Pres=	false;
		bool	IsMailBox = false;
        /// <summary>
        /// Each recognised transition code sets one bit, from IP at 0x0001 to SS at 0x2000. Unknown
        /// codes are ignored and repeats change nothing, so {"PS","SO"} gives 0x0012. Flag then
        /// records BeforeSlave, Requires, which optional fields are non-empty, and the Ccs value.
        /// </summary>
        public  EcsCmd(InitCmd MyCmd)
		{
			Flag		=	0x00;
			Transition	=	0x00;
			for (int i = 0 ; i < MyCmd.Transition.Length ; i ++)
			{
				if (MyCmd.Transition[i] == "IP")
					Transition |= 0x0001;
				if (MyCmd.Transition[i] == "PS")
					Transition |= 0x0002;
				if (MyCmd.Transition[i] == "PI")
					Transition |= 0x0004;
				if (MyCmd.Transition[i] == "SP")
					Transition |= 0x0008;
				if (MyCmd.Transition[i] == "SO")
					Transition |= 0x0010;					
				if (MyCmd.Transition[i] == "SI")
					Transition |= 0x0020;								
				if (MyCmd.Transition[i] == "OS")
					Transition |= 0x0040;								
				if (MyCmd.Transition[i] == "OP")
					Transition |= 0x0080;								
				if (MyCmd.Transition[i] == "OI")
					Transition |= 0x0100;				
				if (MyCmd.Transition[i] == "IB")
					Transition |= 0x0200;								
				if (MyCmd.Transition[i] == "BI")
					Transition |= 0x0400;								
				if (MyCmd.Transition[i] == "II")
					Transition |= 0x0800;				
				if (MyCmd.Transition[i] == "PP")  
					Transition |= 0x1000;				
				if (MyCmd.Transition[i] == "SS")  
					Transition |= 0x2000;																											
			}
			//
			if (MyCmd.BeforeSlave == "0")		Flag |= 0x0001;
			if (MyCmd.BeforeSlave == "1")		Flag |= 0x0002;

			if (MyCmd.Requires == "frame")		Flag |= 0x0004;
			if (MyCmd.Requires == "cycle")		Flag |= 0x0008;
			if (MyCmd.Data != string.Empty)		Flag |= 0x0010;
			if (MyCmd.Cnt  != string.Empty)		Flag |= 0x0020;

			// 0x0040 marks any validate field present, even an empty one, while 0x0080 needs a
			// non-empty mask.
			if (MyCmd.ValidateData != null || MyCmd.ValidateDataMask != null || MyCmd.ValidateTimeOut != null)
			{
								Flag |= 0x0040;
				if (MyCmd.ValidateDataMask != null && MyCmd.ValidateDataMask != string.Empty)
								Flag |= 0x0080;
			}

			if (MyCmd.Ccs != string.Empty)
			{
            	if (MyCmd.Ccs == "1")
					Flag |= 0x0100;
				if (MyCmd.Ccs == "2")
					Flag |= 0x0200;
			}
			// Parse failures throw out of the constructor, so a bad Cmd, Addr, Adp, Ado or Retries
			// string aborts the whole command.
			Cmd				=	byte.Parse(MyCmd.Cmd);
            if (MyCmd.Addr != string.Empty)
            {
                Addr = int.Parse(MyCmd.Addr);
            }
            else
            {
                Adp				=	ushort.Parse(MyCmd.Adp);
                Ado				=	ushort.Parse(MyCmd.Ado);
            }
			Retries			=	ushort.Parse(MyCmd.Retries);			
			//
			if (MyCmd.DataLength != string.Empty)
				LenData			=	ushort.Parse(MyCmd.DataLength);
			else
			{
				// With no DataLength, Data is read as hex pairs and its byte count becomes
				// LenData, so "0A1B" gives LenData 2 and Data {0x0A, 0x1B}. When DataLength is
				// given, Data stays null and GetBytes writes no data bytes.
				LenData			=	(ushort)(MyCmd.Data.Length / 2);
				string[]	StrData = new string[MyCmd.Data.Length / 2];
				int	IdxStr = 0;
				for (int i = 0 ; i < MyCmd.Data.Length ; i += 2)
					StrData[IdxStr++] = MyCmd.Data.Substring(i,2);
						
				Data = new byte[StrData.Length];
				for (int i = 0 ; i < StrData.Length ; i ++)
					Data[i] = Convert.ToByte(StrData[i],16);				
			}
			//
			if (MyCmd.Cnt != string.Empty)
			{
				Cnt			=	ushort.Parse(MyCmd.Cnt);
				CntPres		=	true;
			}
			if (MyCmd.ValidateData != null && MyCmd.ValidateData != string.Empty)
			{
				string[]	StrData = new string[MyCmd.ValidateData.Length/2];
				int	IdxStr = 0;
				for (int i = 0 ; i < MyCmd.ValidateData.Length ; i += 2)
					StrData[IdxStr++] = MyCmd.ValidateData.Substring(i,2);
				ValData = new byte[StrData.Length];
				for (int i = 0 ; i < StrData.Length ; i ++)
					ValData[i] = Convert.ToByte(StrData[i],16);				
			}
			if (MyCmd.ValidateDataMask != null && MyCmd.ValidateDataMask != string.Empty)
			{
				string[]	StrData = new string[MyCmd.ValidateDataMask.Length/2];
				int	IdxStr = 0;
				// The i + 1 bound skips a trailing unpaired character, so "FFF" yields the single
				// byte 0xFF.
				for (int i = 0 ; i + 1 < MyCmd.ValidateDataMask.Length ; i += 2)
					StrData[IdxStr++] = MyCmd.ValidateDataMask.Substring(i,2);
				ValDataMask = new byte[StrData.Length];
				for (int i = 0 ; i < StrData.Length ; i ++)
					ValDataMask[i] = Convert.ToByte(StrData[i],16);				
			}
			if (MyCmd.ValidateTimeOut != null && MyCmd.ValidateTimeOut != string.Empty)
			{
				ValTime0	=	ushort.Parse(MyCmd.ValidateTimeOut);
				ValTime0Pres=	true;
			}								
		}
		/// <summary>
		/// Mailbox form: Transition bits as above, and 0x0080 here is set by any non-null mask. It
		/// then takes the SDO timeout, the slave index, Index and SubIndex, with Data always parsed
		/// from hex pairs and Len_Sdo set to its byte count.
		/// </summary>
		public EcsCmd(InitCmdS MyCmd,int IdxSlave)
		{
			Flag		=	0x00;
			Transition	=	0x00;
			IsMailBox	=	true;
			for (int i = 0 ; i < MyCmd.Transition.Length ; i ++)
			{
				if (MyCmd.Transition[i] == "IP")
					Transition |= 0x0001;
				if (MyCmd.Transition[i] == "PS")
					Transition |= 0x0002;
				if (MyCmd.Transition[i] == "PI")
					Transition |= 0x0004;
				if (MyCmd.Transition[i] == "SP")
					Transition |= 0x0008;
				if (MyCmd.Transition[i] == "SO")
					Transition |= 0x0010;					
				if (MyCmd.Transition[i] == "SI")
					Transition |= 0x0020;								
				if (MyCmd.Transition[i] == "OS")
					Transition |= 0x0040;								
				if (MyCmd.Transition[i] == "OP")
					Transition |= 0x0080;								
				if (MyCmd.Transition[i] == "OI")
					Transition |= 0x0100;				
				if (MyCmd.Transition[i] == "IB")
					Transition |= 0x0200;								
				if (MyCmd.Transition[i] == "BI")
					Transition |= 0x0400;								
				if (MyCmd.Transition[i] == "II")
					Transition |= 0x0800;				
				if (MyCmd.Transition[i] == "PP")  
					Transition |= 0x1000;				
				if (MyCmd.Transition[i] == "SS")  
					Transition |= 0x2000;				
			}
			//
			if (MyCmd.BeforeSlave == "0")
				Flag |= 0x0001;
			if (MyCmd.BeforeSlave == "1")
				Flag |= 0x0002;

			if (MyCmd.Requires == "frame")
				Flag |= 0x0004;
			if (MyCmd.Requires == "cycle")
				Flag |= 0x0008;
			if (MyCmd.Data != string.Empty)
				Flag |= 0x0010;
			if (MyCmd.Cnt != string.Empty)
				Flag |= 0x0020;

			if (MyCmd.ValidateData != null || MyCmd.ValidateDataMask != null || MyCmd.ValidateTimeOut != null)
				Flag |= 0x0040;
			if (MyCmd.ValidateDataMask != null)
				Flag |= 0x0080;

			if (MyCmd.Ccs != string.Empty)
			{
            			if (MyCmd.Ccs == "1")
					Flag |= 0x0100;
				if (MyCmd.Ccs == "2")
					Flag |= 0x0200;
			}
			//
			//
			Sdo_Time0	=	ushort.Parse(MyCmd.Timeout);
			Id_Slave	=	(ushort)IdxSlave;
			Index		=	ushort.Parse(MyCmd.Index);
			SubIndex	=	byte.Parse(MyCmd.SubIndex);
			Len_Sdo		=	(ushort)(MyCmd.Data.Length / 2);
			string[]	StrData = new string[MyCmd.Data.Length / 2];
			int	IdxStr = 0;
			for (int i = 0 ; i < MyCmd.Data.Length ; i += 2)
			StrData[IdxStr++] = MyCmd.Data.Substring(i,2);
						
			Data = new byte[StrData.Length];
			for (int i = 0 ; i < StrData.Length ; i ++)
				Data[i] = Convert.ToByte(StrData[i],16);				
		}		
		
		/// <summary>
		/// Every AddBytes overload appends low byte first, so 0x1234 becomes 0x34, 0x12.
		/// </summary>
		internal	void	AddBytes	(IList<byte> MyB,ushort Value)
		{
			MyB.Add ((byte) Value);
			MyB.Add ((byte)(Value>>8));
		}		
		internal	void	AddBytes	(IList<byte> MyB,byte Value)
		{
			MyB.Add ((byte) Value);
		}		
		internal	void	AddBytes	(IList<byte> MyB,byte[] Value)
		{
			for (int i = 0 ; i < Value.Length ; i ++)
				MyB.Add ((byte) Value[i]);
		}		
		internal	void	AddBytes	(IList<byte> MyB,uint Value)
		{
			MyB.Add ((byte) Value);
			MyB.Add ((byte)(Value>>8));
			MyB.Add ((byte)(Value>>16));
			MyB.Add ((byte)(Value>>24));
		}		
		/// <summary>
		/// Builds the record fresh on each read, and both layouts begin with Transition and Flag. A
		/// plain command adds Cmd, either Adp and Ado or the four-byte Addr, Retries and LenData,
		/// then Data, Cnt, ValData, ValDataMask and ValTime0 only when present. A mailbox command
		/// adds timeout, slave id, Index, one SubIndex byte, Len_Sdo and Data. Either layout is at
		/// least 13 bytes.
		/// </summary>
		public	byte[]	GetBytes
		{get{
				IList<byte>	MyBF	=	new List<byte>();
				AddBytes	(MyBF,Transition);
				AddBytes	(MyBF,Flag);
				if (IsMailBox == false)
				{
					AddBytes	(MyBF,Cmd);
                    if (Addr == int.MinValue)
                    {
                        AddBytes(MyBF, Adp);
                        AddBytes(MyBF, Ado);
                    }
                    else
                    {
                        // The cast keeps the int's bit pattern, so a negative address is written
                        // as its two's-complement bytes.
                        AddBytes(MyBF, (uint)Addr);
                    }
					AddBytes	(MyBF,Retries);
					AddBytes	(MyBF,LenData);
					if (Data != null)
							AddBytes(MyBF,Data);
					if (CntPres == true)
						AddBytes(MyBF,Cnt);
					if (ValData != null)
						AddBytes(MyBF,ValData);
					if (ValDataMask != null)
						AddBytes(MyBF,ValDataMask);
					if (ValTime0Pres == true)
						AddBytes(MyBF,ValTime0);
				}
				else
				{
					AddBytes	(MyBF,Sdo_Time0);
					AddBytes	(MyBF,Id_Slave);
					AddBytes	(MyBF,Index);
					AddBytes	(MyBF,SubIndex);
					AddBytes	(MyBF,Len_Sdo);
					AddBytes	(MyBF,Data);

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
