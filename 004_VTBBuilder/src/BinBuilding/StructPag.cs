using System;

namespace VTBBuilder.BinBuilding
{
    public class StructPag
    {
        /// <summary>
        /// Each entry is written to the image as 21 bytes: ID followed by five 4-byte fields.
        /// </summary>
        public SByte ID; //Byte 
        public int Punta = 0; //PuntGlob 
        public int nbyte = 0; //long 
        public int Dest = 0; //long 
        public int Init = 0; //Integer
        public int Task = 0; //Integer
    }
}
