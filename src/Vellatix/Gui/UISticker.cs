/*
 * Pins this object's local position to an edge or corner of a host NGUI widget, recomputed in
 * Awake, on enable and every frame, also in edit mode. If no host is set, the first UIWidget found
 * on this object or its children is used. The host's local position, the anchor offset from its
 * bounds and a fixed local indent are summed.
 */
using UnityEngine;

namespace Vellatix.Gui
{
    [ExecuteInEditMode]
    public class UISticker : MonoBehaviour
    {
        [SerializeField]
        private UIWidget _hostWidget;

        [SerializeField]
        private UIWidget.Pivot _anchor;

        [SerializeField]
        private Vector2 _localIndention;

        private void Awake()
        {
            _hostWidget =  _hostWidget ? _hostWidget : GetComponentInChildren<UIWidget>();
            SetPos();
        }

        private void OnEnable()
        {
            SetPos();
        }


        private void Update()
        {
            SetPos();
        }

        private void SetPos()
        {
            // Scaling by (1,1,0) drops the summed z, and the old z is added back along forward.
            // Only x and y follow the host, and the object's own depth is kept.
            transform.localPosition = Vector3.Scale(
                (_hostWidget.cachedTransform.localPosition + CalculateAnchorPos() +
                 new Vector3(_localIndention.x, _localIndention.y)),
                new Vector3(1, 1, 0)) + transform.localPosition.z*Vector3.forward;
        }

        /// <summary>
        /// Returns an offset from the host position with only the axes named by the anchor moved to a bounds
        /// edge. Center changes neither axis, and Left or Right leave y as it is.
        /// </summary>
        private Vector3 CalculateAnchorPos()
        {
            var bounds = NGUIMath.CalculateRelativeWidgetBounds(_hostWidget.cachedTransform);

            var outVec = Vector3.zero;

            // The vertical and horizontal checks are independent, so a corner such as TopLeft sets
            // y to the top bound and x to the left bound.
            if (_anchor == UIWidget.Pivot.Bottom || _anchor == UIWidget.Pivot.BottomLeft ||
                _anchor == UIWidget.Pivot.BottomRight)
            {
                outVec.y = bounds.min.y;
            }

            if (_anchor == UIWidget.Pivot.Top || _anchor == UIWidget.Pivot.TopLeft || _anchor == UIWidget.Pivot.TopRight)
            {
                outVec.y = bounds.max.y;
            }

            if (_anchor == UIWidget.Pivot.Left || _anchor == UIWidget.Pivot.BottomLeft || _anchor == UIWidget.Pivot.TopLeft)
            {
                outVec.x = bounds.min.x;
            }

            if (_anchor == UIWidget.Pivot.Right || _anchor == UIWidget.Pivot.BottomRight ||
                _anchor == UIWidget.Pivot.TopRight)
            {
                outVec.x = bounds.max.x;
            }

            return outVec;
        }
    }
}
