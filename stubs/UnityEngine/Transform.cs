// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): a hierarchy with positions and, for UI,
// Unity's anchor, pivot and offset formulas. Rotation and scale do not move children.
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new();
        private Transform _parent;

        public Vector3 localPosition { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public Transform parent => _parent;

        internal Transform Root => _parent is null ? this : _parent.Root;

        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = position;
            var wasActive = gameObject.activeInHierarchy;
            if (_parent is null)
            {
                Engine.Roots.Remove(gameObject);
            }
            else
            {
                _parent.Children.Remove(this);
            }

            _parent = newParent;
            if (newParent is null)
            {
                Engine.Roots.Add(gameObject);
            }
            else
            {
                newParent.Children.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
            }

            if (wasActive != gameObject.activeInHierarchy)
            {
                Engine.ActivityChanged(gameObject);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new(0.5f, 0.5f);
        public Vector2 anchorMax = new(0.5f, 0.5f);
        public Vector2 pivot = new(0.5f, 0.5f);
        public Vector2 sizeDelta = new(100f, 100f);
        public Vector2 anchoredPosition;

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var change = value - offsetMin;
                sizeDelta -= change;
                anchoredPosition += Vector2.Scale(change, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var change = value - offsetMax;
                sizeDelta += change;
                anchoredPosition += Vector2.Scale(change, pivot);
            }
        }

        public Rect rect
        {
            get
            {
                var parentSize = parent is RectTransform parentRect ? parentRect.rect.size : Vector2.zero;
                var width = parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                var height = parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }
    }
}
