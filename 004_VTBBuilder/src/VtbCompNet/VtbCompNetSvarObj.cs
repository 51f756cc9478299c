/*
 * Mutable record holding a signed byte, a short and two strings that start empty rather than null.
 */
namespace VTBBuilder.VtbCompNet
{
    internal class VtbCompNetSvarObj
    {
        public sbyte Fstringa;
        public string Nome = string.Empty;
        public short Index;
        public string Fcall = string.Empty;
    }
}
