/*
 * List of Image objects that PxControl and PxImageView select from by index.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Velrazo.Forms
{
    public class PxImageList : List<Image>
    {
        public PxImageList()
        {

        }
    }
}
