// Small stand-in for EnhancedUI's EnhancedScroller (a recycling scroll list for Unity), not the real
// library. It builds one cell per data item under its container and shows one page at a time: the cell
// of the current page is active, the others are inactive. There is no scrolling, tweening or recycling.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void CellViewSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public int cellIndex;
        public int dataIndex;

        public virtual void RefreshCellView()
        {
        }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            immediate,
            easeOutSine
        }

        /// <summary>Parent of the cells; the scroller's own transform when unset.</summary>
        [SerializeField] private Transform container = null;

        /// <summary>Raised when a jump settles on a page, with that page's cell.</summary>
        public CellViewSnappedDelegate scrollerSnapped;

        private IEnhancedScrollerDelegate scrollerDelegate;
        private readonly List<EnhancedScrollerCellView> cells = new List<EnhancedScrollerCellView>();

        /// <summary>Setting it loads the cells.</summary>
        public IEnhancedScrollerDelegate Delegate
        {
            get { return scrollerDelegate; }
            set
            {
                scrollerDelegate = value;
                ReloadData();
            }
        }

        /// <summary>The page the player sees (its cell is the only active one).</summary>
        public int CurrentPage { get; private set; }

        public int PageCount => cells.Count;

        private Transform Container => container != null ? container : transform;

        /// <summary>Replaces the cells with new ones from the delegate and goes back to the first page.</summary>
        public void ReloadData()
        {
            if (scrollerDelegate == null)
            {
                return;
            }
            foreach (var old in cells)
            {
                old.gameObject.SetActive(false);
                Destroy(old.gameObject);
            }
            cells.Clear();

            int count = scrollerDelegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                var cell = scrollerDelegate.GetCellView(this, i, i);
                cell.cellIndex = i;
                cell.dataIndex = i;
                cell.transform.SetParent(Container, false);
                cells.Add(cell);
            }
            CurrentPage = 0;
            ShowCurrentPage();
        }

        /// <summary>Makes a new cell from the prefab under the container.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            return Instantiate(cellPrefab, Container, false);
        }

        /// <summary>Goes straight to the page of that data index (clamped) and raises scrollerSnapped.</summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f)
        {
            if (cells.Count == 0)
            {
                return;
            }
            CurrentPage = Math.Max(0, Math.Min(dataIndex, cells.Count - 1));
            ShowCurrentPage();
            var cell = cells[CurrentPage];
            scrollerSnapped?.Invoke(this, cell.cellIndex, cell.dataIndex, cell);
        }

        private void ShowCurrentPage()
        {
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].gameObject.SetActive(i == CurrentPage);
            }
        }
    }
}
