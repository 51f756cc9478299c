/*
 * Describes a rectangular block of grid cells in one network by its top-left Start and
 * bottom-right End cells, both inclusive. The block moves one cell at a time by shifting both
 * corners together.
 */
namespace ValmeTix.Forms.Editors.Graphic
{
    public class ValmeTixCellRange

    {
        public ValmeTixCellRange()
        {
            NetId = 0;
            Start = new ValmeTixPoint(0, 0);
            End = new ValmeTixPoint(0, 0);
        }

        public ValmeTixCellRange(int netId, ValmeTixPoint start, ValmeTixPoint end)
        {
            NetId = netId;
            Start = start;
            End = end;
        }

        public ValmeTixCellRange(int netId, int startRow, int startColumn, int endRow, int endColumn)
        {
            NetId = netId;
            Start = new ValmeTixPoint(startRow, startColumn);
            End = new ValmeTixPoint(endRow, endColumn);
        }

        public bool InRange(ValmeTixPoint pt)
        {
            return InRange(pt.Row, pt.Column);
        }

        /// <summary>
        /// Assumes Start is not past End on either axis. Example: Start (1,2) and End (3,4) include
        /// (2,4) but not (2,5); a reversed range contains no cell.
        /// </summary>
        public bool InRange(int row, int column)
        {
            if (row < Start.Row || row > End.Row) return false;
            if (column < Start.Column || column > End.Column) return false;
            return true;
        }

        public int NetId
        {
            get;
            set;
        }

        public ValmeTixPoint Start
        {
            get;
            set;
        }

        public ValmeTixPoint End
        {
            get;
            set;
        }

        public void MoveLeft()
        {
            if (Start.Column == 0) return;
            // Start and End are changed in place. Any other holder of the same ValmeTixPoint
            // objects sees the shift too.
            Start.Column--;
            End.Column--;
        }

        public void MoveUp()
        {
            // Left and up stop when Start reaches row or column 0; right and down have no upper
            // bound.
            if (Start.Row == 0) return;
            Start.Row--;
            End.Row--;
        }

        public void MoveRight()
        {
            Start.Column++;
            End.Column++;
        }

        public void MoveDown()
        {
            Start.Row++;
            End.Row++;
        }
    }
}
