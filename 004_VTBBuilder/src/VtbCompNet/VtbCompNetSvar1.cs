/*
 * Holds a string and two integers as one value type; the constructor sets all three together.
 */
namespace VTBBuilder.VtbCompNet
{
    public struct VtbCompNetSvar1
    {
        public string Tipo;
        public int Code;
        public int Nbyte;

        public VtbCompNetSvar1(string t, int c, int nb)
        {
            Tipo = t;
            Code = c;
            Nbyte = nb;
        }
    }
}
