// Stand-in for the loop-list library (UnityEngine.UI.LoopScrollRect): a 1-D list that creates, reuses and returns its cells.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /*
     * The list lays its cells out along one axis from the view's start edge (no scrolling, no drag).
     * Distances are measured from that edge; directionSign turns them into coordinates along the
     * axis (+x for the horizontal list, -y for the vertical one), which is how UpdateItems compares
     * the view's bounds with the content's.
     */
    public abstract class LoopScrollRect : UIBehaviour
    {
        public LoopScrollPrefabSource prefabSource;
        public LoopScrollDataSource dataSource = LoopScrollSendIndexSource.Instance;
        // A negative count means an endless list.
        public int totalCount;
        // The view whose sizeDelta is filled; this object's RectTransform when unset.
        public RectTransform viewport;

        [SerializeField]
        protected RectTransform m_Content;
        protected GridLayoutGroup m_GridLayout;
        protected int directionSign;
        // Hysteresis before a cell is dropped: kept at the largest cell size seen.
        protected float threshold;

        // Index of the first cell present and one past the last.
        protected int itemTypeStart, itemTypeEnd;
        readonly List<RectTransform> cells = new List<RectTransform>();

        // Cells go under content; this object itself when unset.
        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        protected RectTransform viewRect
        {
            get { return viewport != null ? viewport : Rect(transform); }
        }

        protected float contentSpacing
        {
            get { return m_GridLayout != null ? Math.Abs(GetDimension(m_GridLayout.spacing)) : 0f; }
        }

        protected abstract float GetSize(RectTransform item);

        protected abstract float GetDimension(Vector2 vector);

        protected abstract Vector2 GetVector(float value);

        protected override void Awake()
        {
            base.Awake();
            Init();
        }

        void Init()
        {
            if (m_Content == null)
            {
                m_Content = Rect(transform);
            }
            if (m_GridLayout == null)
            {
                m_GridLayout = m_Content.GetComponent<GridLayoutGroup>();
            }
        }

        static RectTransform Rect(Transform t)
        {
            return t as RectTransform ?? t.GetComponent<RectTransform>();
        }

        public void ClearCells()
        {
            Init();
            ReturnAll();
            itemTypeStart = itemTypeEnd = 0;
            totalCount = 0;
        }

        // Returns every cell, then fills the view with the cells from index offset on.
        public void RefillCells(int offset = 0)
        {
            Init();
            ReturnAll();
            if (totalCount >= 0)
            {
                offset = Math.Max(0, Math.Min(offset, totalCount));
            }
            itemTypeStart = itemTypeEnd = offset;
            if (prefabSource == null)
            {
                return;
            }
            for (int guard = 0; guard < 10000; guard++)
            {
                if (!UpdateItems(MakeBounds(0f, Math.Abs(GetDimension(viewRect.sizeDelta))), MakeBounds(0f, ContentSize())))
                {
                    break;
                }
            }
        }

        void ReturnAll()
        {
            foreach (var cell in cells)
            {
                if (cell != null && prefabSource != null)
                {
                    prefabSource.ReturnObject(cell);
                }
            }
            cells.Clear();
        }

        float ContentSize()
        {
            float size = 0f;
            foreach (var cell in cells)
            {
                size += CellSize(cell);
            }
            return size;
        }

        // A cell without a size still counts as one unit, since a size of 0 means "no cell".
        float CellSize(RectTransform cell)
        {
            return Math.Max(1f, GetSize(cell));
        }

        // Bounds over the distances [from, to] from the view's start edge along the list's axis.
        Bounds MakeBounds(float from, float to)
        {
            Vector2 v = GetVector(1f);
            var axis = new Vector3(Math.Abs(v.x), Math.Abs(v.y), 0f);
            // Before Awake (an inactive list) the sign is not set yet: the vertical list runs downwards.
            int sign = directionSign != 0 ? directionSign : (v.y != 0f ? -1 : 1);
            float a = sign * from, b = sign * to;
            return new Bounds(axis * ((a + b) / 2f), axis * Math.Abs(b - a));
        }

        RectTransform NewCell(int idx)
        {
            GameObject go = prefabSource.GetObject();
            if (go == null)
            {
                return null;
            }
            RectTransform cell = Rect(go.transform) ?? go.AddComponent<RectTransform>();
            go.transform.SetParent(content, false);
            dataSource.ProvideData(go.transform, idx);
            return cell;
        }

        protected float NewItemAtEnd()
        {
            if (totalCount >= 0 && itemTypeEnd >= totalCount)
            {
                return 0f;
            }
            RectTransform cell = NewCell(itemTypeEnd);
            if (cell == null)
            {
                return 0f;
            }
            cell.SetAsLastSibling();
            cells.Add(cell);
            itemTypeEnd++;
            float size = CellSize(cell);
            threshold = Math.Max(threshold, size);
            return size;
        }

        protected float NewItemAtStart()
        {
            if (totalCount >= 0 && itemTypeStart <= 0)
            {
                return 0f;
            }
            RectTransform cell = NewCell(itemTypeStart - 1);
            if (cell == null)
            {
                return 0f;
            }
            cell.SetAsFirstSibling();
            cells.Insert(0, cell);
            itemTypeStart--;
            float size = CellSize(cell);
            threshold = Math.Max(threshold, size);
            return size;
        }

        protected float DeleteItemAtEnd()
        {
            if (cells.Count == 0)
            {
                return 0f;
            }
            RectTransform cell = cells[cells.Count - 1];
            float size = CellSize(cell);
            cells.RemoveAt(cells.Count - 1);
            itemTypeEnd--;
            prefabSource.ReturnObject(cell);
            return size;
        }

        protected float DeleteItemAtStart()
        {
            if (cells.Count == 0)
            {
                return 0f;
            }
            RectTransform cell = cells[0];
            float size = CellSize(cell);
            cells.RemoveAt(0);
            itemTypeStart++;
            prefabSource.ReturnObject(cell);
            return size;
        }

        protected virtual bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            return false;
        }
    }
}
