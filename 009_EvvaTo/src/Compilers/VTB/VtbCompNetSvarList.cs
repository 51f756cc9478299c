/*
 * Holds the entries of the LetVarObj and GetVarObj lists. Each list starts with 1000 default
 * entries, so indexes 0-999 can be read or set without Add.
 */
using System;
using System.Collections.Generic;

namespace EvvaTo.Compilers.VTB {
    internal class VtbCompNetSvarObj {
        public sbyte Fstringa;
        public short Index;
        public string Nome;
        public string Fcall;
        public VtbCompNetSvarObj() { Nome = String.Empty; Fcall = String.Empty; }
    }

    internal class VtbCompNetSvarObjList : List<VtbCompNetSvarObj> {
        public VtbCompNetSvarObjList() { for (int i = 0; i < 1000; i++) { Add(new VtbCompNetSvarObj()); }; }
    }
}
