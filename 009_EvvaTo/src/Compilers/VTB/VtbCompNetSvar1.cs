/*
 * One TipiVar entry: a type name, its memory area code and its size.
 */
namespace EvvaTo.Compilers.VTB {

    public struct VtbCompNetSvar1 {

        public string Tipo;
        public int Code;
        public int Nbyte;

        public VtbCompNetSvar1(string t, int c, int nb) {
            Tipo = t; Code = c; Nbyte = nb;
        }
    }
}
