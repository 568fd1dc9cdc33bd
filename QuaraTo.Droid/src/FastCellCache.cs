using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace QuaraTo.Droid
{
    /// <summary>
    /// Keeps the cells the list renderer has prepared, per list and row item, so that a row
    /// coming back on screen reuses its cell instead of building it again.
    /// </summary>
    public class FastCellCache : IFastCellCache
    {
        readonly Dictionary<ListView, Dictionary<object, Cell>> cellCaches = new Dictionary<ListView, Dictionary<object, Cell>>();

        /// <summary>
        /// The one cache of the app.
        /// </summary>
        public static FastCellCache Instance { get; } = new FastCellCache();

        /// <summary>
        /// Returns the prepared cell of the item in the list, creating it with create when there
        /// is none. A FasterViewCell gets PrepareCell before it is first shown.
        /// </summary>
        public Cell GetCell(ListView listView, object item, Func<Cell> create)
        {
            if (!cellCaches.TryGetValue(listView, out var cells))
            {
                cells = cellCaches[listView] = new Dictionary<object, Cell>();
            }
            if (!cells.TryGetValue(item, out var cell))
            {
                cell = create();
                var fastCell = cell as FasterViewCell;
                if (fastCell != null && !fastCell.IsInitialized)
                {
                    fastCell.PrepareCell();
                }
                cells[item] = cell;
            }
            return cell;
        }

        /// <summary>
        /// Drops every prepared cell of every list.
        /// </summary>
        public void FlushAllCaches()
        {
            cellCaches.Clear();
        }
    }
}
