/*
 * Draws an on-screen FPS readout that survives scene loads, showing the smoothed current rate and,
 * in parentheses, a recent minimum.
 */
using UnityEngine;

namespace Vellatix.Gui
{
    public class UIFps : MonoBehaviour
    {
        [SerializeField] private Color _labelColor = Color.red;

        private float fps;
        private float minFpsTime;
        private float localMinFps = 999f;

        protected void Start()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        protected void OnGUI()
        {
            var fpsStyle = new GUIStyle();
            fpsStyle.fontSize = 44;
            fpsStyle.fontStyle = FontStyle.Bold;
            fpsStyle.normal.textColor = _labelColor;

            GUI.Label(new Rect(10, 10, 150, 100), fps.ToString("#,##0") + " ( " + localMinFps.ToString("#,##0") + " ) fps", fpsStyle);
        }

        private float getFps()
        {
            // Clamping the delta to 0.001 caps the result at 1000 fps and avoids dividing by zero.
            return 1 / Mathf.Max(Time.smoothDeltaTime, 0.001f);
        }

        protected void Update()
        {
            fps = getFps();

            // After two seconds with no new low, the minimum resets to the current rate; each new
            // low restarts that window.
            if (Time.time - minFpsTime >= 2)
            {
                minFpsTime = Time.time;
                localMinFps = fps;
            }

            if (fps < localMinFps)
            {
                localMinFps = fps;
                minFpsTime = Time.time;
            }
        }
    }
}
