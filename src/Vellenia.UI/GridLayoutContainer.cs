/*
 * Lays out direct children as a grid of ColumnCount equal-width columns every frame, also in edit
 * mode. It sets each child's anchors, offsets and position directly instead of using a layout
 * group. Each child's height is either kept or made equal to its width.
 */
using UnityEngine;

namespace Vellenia.UI
{
    [ExecuteInEditMode]
    [AddComponentMenu("Vellenia/UI/Grid Layout Container")]
    public class GridLayoutContainer : MonoBehaviour
    {
        [Header("Grid settings")]
        [Tooltip("If set to true height of all children will match their width")]
        public bool KeepChildrenSquare = true;
        [Tooltip("Horizontal and vertical spacing of items")]
        [Min(0f)]
        public Vector2 Spacing = Vector2.zero;
        [Tooltip("Count of columns in one row")]
        [Min(1)]
        public int ColumnCount = 3;
        
        private void Update()
        {
            ApplySizeToChildren();
        }

        private void ApplySizeToChildren()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).GetComponent<RectTransform>();
                var originalY = child.sizeDelta.y;
                // Example with three columns: child 4 goes to column 1, row 1.
                var columnIndex = i % ColumnCount;
                var rowIndex = i / ColumnCount;
                
                child.pivot = Vector2.up;
                // The anchors span one column fraction, so column 1 of 3 covers x from 0.333 to
                // 0.667. The offsets then inset that span by half the horizontal spacing on each
                // side.
                child.anchorMin = new Vector2(1f / ColumnCount * columnIndex, 1f);
                child.anchorMax = new Vector2(1f / ColumnCount * (columnIndex + 1), 1f);
                child.offsetMax = new Vector2(-Spacing.x / 2, child.offsetMax.y);
                child.offsetMin = new Vector2(Spacing.x / 2, child.offsetMin.y);

                // With KeepChildrenSquare off, the height measured before this frame's changes is
                // put back.
                child.sizeDelta = new Vector2(child.sizeDelta.x, KeepChildrenSquare ? child.rect.width : originalY);
                // Each row steps down by item height plus vertical spacing, with one extra spacing
                // at the top. With height 100 and spacing 10, row 2 sits at y = -230.
                child.anchoredPosition = new Vector2(child.anchoredPosition.x, ((KeepChildrenSquare ? child.sizeDelta.y : originalY) + Spacing.y) * -rowIndex - Spacing.y);
            }
        }
    }
}
