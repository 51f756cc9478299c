/*
 * Holds the code blocks split from one source file, one line list each.
 */
using System.Collections.Generic;

namespace VTB2ObjectConverter
{
    public class CodeBlocks : List<LinesList>
    {
        public CodeBlocks()
        {
        }
    }
}
