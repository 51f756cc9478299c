/*
 * Keeps the list of selected ladder objects with each member's Selected flag in step: adding sets
 * the flag, removing or clearing resets it.
 */
using System;
using System.Collections.Generic;

namespace ValmeTix.Data.Graphic.LD
{
    public class ValmeTixLDSelectedObjectsList : ValmeTixLDObjectList
    {

        public ValmeTixLDSelectedObjectsList()
            : base()
        {
        }

        
        #region public methods & property

        public void Add(ValmeTixLDObject obj, bool clearSelections)
        {
            // A duplicate add returns early, so re-adding a selected object leaves the other
            // selections in place even when clearSelections is true.
            if (this.Contains(obj))
                return;

            if (clearSelections)
                this.Clear();
            obj.Selected = true;
            this.Add(obj);
        }

        public void Remove(ValmeTixLDObject obj, bool clearSelections)
        {
            if (!this.Contains(obj))
                return;

            if (clearSelections)
            {
                // Clear resets the flag of every member, obj included, so no separate reset is
                // needed before returning.
                this.Clear();
                return;
            }
            obj.Selected = false;
            this.Remove(obj);
        }

        public override void Clear()
        {
            foreach (ValmeTixLDObject obj in this)
                obj.Selected = false;
            base.Clear();
        }

        #endregion


    }
}
