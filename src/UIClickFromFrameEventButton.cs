/*
 * Builds a click analytics event whose label depends on which UI frame is showing, by matching
 * that frame's info asset against serialized frame-label pairs. If no pair matches, no event is
 * produced.
 */
using System;
using Vellatix;
using Vellatix.Analytics;
using Vellatix.Gui;
using UnityEngine;

public class UIClickFromFrameEventButton : UISelectableEventButton {
    [Serializable]
    public class FrameLabelKey {
        public UIFrameInfo frame;
        public string label;
    }

    [SerializeField]
    private GAClick.ActionType _action;

    [SerializeField]
    private FrameLabelKey[] _frameLabelKeys;

    protected override GAEvent evnt {
        get {
            var ev = new GAClick {
                action = _action,
                value = value
            };

            UIFrame frame = UI.instance.currentFrame;
            UIFrameInfo info = null == frame
                ? UI.instance.LastFrame()
                : frame.GetAsset<UIFrameInfo>();

            // Matches the frame info by reference. The first matching pair wins, and null is
            // returned when none matches.
            foreach (FrameLabelKey fl in _frameLabelKeys) {
                if (fl.frame == info) {
                    ev.label = fl.label;
                    return ev;
                }
            }

            return null;
        }
    }
}
