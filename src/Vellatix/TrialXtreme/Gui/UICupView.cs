/*
 * Tints a cup model. The position renderer gets a color for places 1 to 3, and the two-argument
 * Init also applies the league's color to the league renderer.
 */
using UnityEngine;
using Vellatix;

namespace Vellatix.TrialXtreme.Gui {
	public class UICupView : MonoBehaviour {
        [SerializeField]
        Renderer _positionRenderer;
        [SerializeField]
        Renderer _leagueRenderer;

        public void Init(int position) 
        {
			switch (position) {
			case 1:
                SetColor(_positionRenderer, 99.0f, 43.0f, 0);
				break;
			case 2:
                SetColor(_positionRenderer, 214.0f, 214.0f, 214.0f);
				break;
			case 3:
                SetColor(_positionRenderer, 150.0f, 121.0f, 25.0f);
				break;
			// Any position outside 1 to 3 logs an error and falls back to the third-place color.
			default:
                Debug.LogError("Error. Wrong position for in CupView.");
                SetColor(_positionRenderer, 150.0f, 121.0f, 25.0f);
				break;
			}
		}
		
		public void Init(int position, LeagueInfo league) {
			Init(position);
            SetColor(_leagueRenderer, league.color);
		}

        /// <summary>
        /// Multiplies each 0 to 255 channel by 0.00392 (about 1/255) to get Unity's 0 to 1 range;
        /// for example, 214 gives 0.839. Alpha keeps the Color constructor's default of 1.
        /// </summary>
        Color ScaleColor(float r, float g, float b) 
        {
            Vector3 res = new Vector3(1.0f, 0.0f, 0.0f) * r * 0.00392f + new Vector3(0.0f, 1.0f, 0.0f) * g * 0.00392f + new Vector3(0.0f, 0.0f, 1.0f) * b * 0.00392f;
            Color result = new Color(res.x, res.y, res.z);
            return result;
        }

        void SetColor(Renderer renderer, float r, float g, float b) 
        {
            SetColor(renderer, ScaleColor(r, g, b));
        }

        void SetColor(Renderer renderer, Color color)
        {
            // The renderer's shader must expose a "_Color" property for this to have any effect.
            renderer.material.SetColor("_Color", color);
        }
    }
}
