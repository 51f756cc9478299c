using System;

using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
    /// <summary>
    /// La classe delle funzioni OR : <see cref="ValmeTixLDBlock"/>
    /// </summary>
    public class ValmeTixLDOrBlock : ValmeTixLDBlock
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValmeTixLDOrBlock"/> class.
        /// 
        /// Default constructor
        /// </summary>
        public ValmeTixLDOrBlock()
            : base()
        {
            _isLogical = true;
        }

        /// <summary>
        /// CalculatePosition : <see cref="ValmeTixLDBlock.CalculatePosition"/>
        /// </summary>
        public override bool CalculatePosition(ref int r, ref int c)
        {
            // Ottengo il riferimento all'oggetto contenitore
            ValmeTixLDNetwork parentNetwork = this.GetParentNetwork() as ValmeTixLDNetwork;
            // Without an owning LD network there is nowhere to register the children, so layout
            // fails here.
            if (parentNetwork == null)
                return false;

            // Setto la posizione dell'oggetto stesso
            this.Location.Row = r;
            this.Location.Column = c;

            // Scorro tutti gli elementi e per ognuno richiamo il calcolo della posizione
            int max = 0;
            int hh = 0;
            // Branches stack vertically: each child starts at the current row and the original
            // column, then the row advances by the child's height. For example, children of
            // heights 1 and 2 placed from row 3 start at rows 3 and 4, leaving r at 6.
            foreach (ValmeTixLDObject obj in this.Childs)
                if (obj.CalculatePosition(ref r, ref c))
                {
                    // Aggiungo l'oggetto alla lista; verifico se e' 
                    // un oggetto logico e lo aggiungo nella lista opportuna.
                    if (!obj.IsLogical)
                        parentNetwork.Objects.Add(obj);
                    else
                        parentNetwork.LogicalObjects.Add(obj);

                    // Incremento la posizione di un layer
                    r = r + obj.Size.Row;
                    hh += obj.Size.Row;

                    // Ripristino la colonna alla posizione di partenza
                    c = this.Location.Column;
                    // The block is as wide as its widest branch, so the output connection lines up
                    // past every branch.
                    if (obj.Size.Column > max) // La colonna piu' a destra mi determina la posizione della connessione di output
                        max = obj.Size.Column;
                }

            // Ripristino la colonna alla posizione di partenza
            c = this.Location.Column;

            // Setto la dimensione dell'oggetto
            this.Size.Row = hh;
            // Height is the sum of the heights of children that were placed. Children whose
            // CalculatePosition returned false add nothing, so an empty block gets size 0 by 0.
            this.Size.Column = max;

            // Success
            return true;

        }


        /// <summary>
        /// Serialize : <see cref="ValmeTixLDBlock.Serialize"/>
        /// </summary>
        public override bool Serialize(PxXmlOutput output)
        {
            // The children are written nested inside an "Or" node, in the same order as Childs, so
            // the branch order survives a save.
            output.Node("Or").Within();

            // Scorro tutti i figli
            foreach (ValmeTixLDObject obj in this.Childs)
                obj.Serialize(output);

            // Success
            output.EndWithin();

            return true;

        }


        #region Debug

        /// <summary>
        /// Trace : debug
        /// </summary>
        public override void Trace(string indent)
        {
            string ss = indent + "  ";
            System.Console.WriteLine(ss + "Start OR block");
            base.Trace(ss);
            System.Console.WriteLine(ss + "End OR block");
        }

        #endregion

    }
}
