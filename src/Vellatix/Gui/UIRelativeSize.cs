/*
 * Keeps this NGUI widget sized to another transform's widget bounds plus a fixed margin,
 * recomputed every frame and also in edit mode. A zero margin is captured once on enable from the
 * current size difference. The swap flag maps the other's height to this width and its width to
 * this height.
 */
using UnityEngine;

namespace Vellatix.Gui
{
    [ExecuteInEditMode]
    public class UIRelativeSize : MonoBehaviour
    {
        [SerializeField]
        private Transform _associatedWidget;

        [SerializeField]
        private Vector2 _indention;

        [SerializeField]
        private bool _swapXy;

        private UIWidget _widgetMe;

        private void Awake()
        {
            _widgetMe = GetComponent<UIWidget>();
        }

        private void OnEnable()
        {
            // A margin is derived only when none is set. For example, width 120 over bounds width
            // 100 gives an x margin of 20, so the present gap is kept.
            if (_indention.magnitude < float.Epsilon && _associatedWidget != null)
            {
                var assocBounds = NGUIMath.CalculateRelativeWidgetBounds(_associatedWidget);
                _indention = _swapXy
                    ? new Vector2(_widgetMe.width - assocBounds.size.y, _widgetMe.height - assocBounds.size.x)
                    : new Vector2(_widgetMe.width - assocBounds.size.x, _widgetMe.height - assocBounds.size.y);
            }

            Resize();
        }

        private void Update()
        {
            Resize();
        }

        private void Resize()
        {
            if (_associatedWidget == null)
            {
                return;
            }

            var assocBounds = NGUIMath.CalculateRelativeWidgetBounds(_associatedWidget);
            if (_swapXy)
            {
                // FloorToInt drops fractions, so 99.6 plus 20 gives a width of 119.
                _widgetMe.width = Mathf.FloorToInt(assocBounds.size.y + _indention.x);
                _widgetMe.height = Mathf.FloorToInt(assocBounds.size.x + _indention.y);
            }
            else
            {
                _widgetMe.width = Mathf.FloorToInt(assocBounds.size.x + _indention.x);
                _widgetMe.height = Mathf.FloorToInt(assocBounds.size.y + _indention.y);
            }
        }
    }
}
