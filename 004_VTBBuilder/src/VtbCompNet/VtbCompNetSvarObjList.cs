/*
 * A list whose constructor fills it with 1000 separate default records, so indexes 0 to 999 can be
 * read or assigned without calling Add first.
 */
using System.Collections.Generic;

namespace VTBBuilder.VtbCompNet
{
    internal class VtbCompNetSvarObjList : List<VtbCompNetSvarObj>
    {
        public VtbCompNetSvarObjList()
        {
            for (int i = 0; i < 1000; i++)
            {
                Add(new VtbCompNetSvarObj());
            }
        }
    }
}
