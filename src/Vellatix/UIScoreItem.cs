/*
 * Fills a score row. The avatar is requested by the score's player ids and set when it arrives,
 * while the name and the time, formatted by StringUtils.SecondsToString, are set straight away.
 */
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix
{
    namespace TrialXtreme
    {
        namespace Gui
        {
            public class UIScoreItem : UIListItem
            {
                [SerializeField]
                UILabel _pos;
                [SerializeField]
                UITexture _avatar;
                [SerializeField]
                UILabel _userName;
                [SerializeField]
                UILabel _time;

                void UpdateItem()
                {
                    Score score = (Score)item;
                    SocialManager.GetAvatar(
                        score.playerIds,
                        tex =>
                        {
                            // Runs whenever the callback fires, after the labels below were
                            // already filled.
                            UIUtils.SetTexture(_avatar, tex);
                        }
                    );
                    
                    _userName.text = score.userName;
                    _time.text = StringUtils.SecondsToString(score.time);
                }
            }
        }
    }
}
