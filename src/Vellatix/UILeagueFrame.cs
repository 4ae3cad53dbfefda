/*
 * Sets the attached sprite to a league's frame from the Leagues asset, using Config.leagueIndex on
 * enable and then following Profile changes to the "league" key while enabled.
 */
using UnityEngine;

namespace Vellatix
{
    namespace TrialXtreme
    {
        namespace Gui
        {
            [RequireComponent(typeof(UISprite))]
            public class UILeagueFrame : MonoBehaviour
            {
                UISprite _frameSprite;

                void Awake()
                {
                    _frameSprite = GetComponent<UISprite>();
                }

                void OnEnable()
                {
                    UpdateFrame(Config.leagueIndex);
                    Profile.keyChanged += profileKeyChanged;
                }

                void OnDisable()
                {
                    Profile.keyChanged -= profileKeyChanged;
                }

                void profileKeyChanged(string key, object value)
                {
                    if (key == "league")
                    {
                        // The profile value arrives as object; Convert.ToInt32 turns any
                        // convertible value into the league index.
                        UpdateFrame(System.Convert.ToInt32(value));
                    }
                }

                void UpdateFrame(int league)
                {
                    if (_frameSprite)
                    {
                        _frameSprite.spriteName = Assets.GetSingleton<Leagues>().GetLeague(league).frame;
                    }
                }
            }
        }
    }
}
