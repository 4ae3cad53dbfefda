/*
 * Fills one leaderboard row from a LeaderboardItem: position, avatar, user name, money earned and
 * country flag, with the local player's row tinted. The row remembers its designed background
 * color so later updates can undo the tint.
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
            public class UILeaderboardItem : UIListItem
            {
                [SerializeField]
                UILabel _pos;
                [SerializeField]
                UITexture _avatar;
                [SerializeField]
                UILabel _userName;
                [SerializeField]
                UILabel _moneyEarnedLabel;
                [SerializeField]
                UITexture _flag;
                [SerializeField]
                UIWidget _backgroundWidget;
                [SerializeField]
                Color _highlightColor;
                /// <summary>
                /// Captured once on the first UpdateItem and never overwritten, so a highlight set
                /// by a later update is never taken as the normal color.
                /// </summary>
                Color? _normalColor;

                void UpdateItem()
                {
                    LeaderboardItem li = (LeaderboardItem)item;
                    _pos.text = StringUtils.FormatPrice(li.position);
                    // Local player's row: highlight color and own avatar. Other rows load the
                    // avatar by ids and get the row's original color back.
                    if (_normalColor == null)
                    {
                        _normalColor = _backgroundWidget.color;
                    }
                    if (li.profileId == GameServer.profileId)
                    {
                        _backgroundWidget.color = _highlightColor;

                        SocialManager.GetAvatar(
                            tex =>
                        {
                            // The avatar callback can arrive after the row is destroyed; this
                            // check stops the write.
                            if (!this)
                            {
                                return;
                            }
                            UIUtils.SetTexture(_avatar, tex);
                        });
                    }
                    else
                    {
                        _backgroundWidget.color = _normalColor.Value;
                        SocialManager.GetAvatar(
                            li.ids,
                        tex =>
                        {
                            if (!this)
                            {
                                return;
                            }
                            UIUtils.SetTexture(_avatar, tex);
                        });
                    }


                    _userName.text = li.userName;
                            // Earnings of zero or below show as "0" rather than a formatted value.
                            _moneyEarnedLabel.text = li.moneyEarned > 0 ? StringUtils.FormatPrice(li.moneyEarned) : "0";
                            
                            // LoadFlag can yield no texture for a country; Unity's implicit bool
                            // on the texture chooses the branch below.
                            Texture2D flag = CountryDetection.instance.LoadFlag(li.country);
                        // A missing flag hides the flag object; a reused row shows it again for a
                        // known country.
                        if (flag)
                        {
                            UIUtils.SetTexture(_flag, flag);
                            _flag.gameObject.SetActive(true);
                        }
                        else // if we are unable to set flag for country then hide flag. No need to confuse player.
                        {
                            _flag.gameObject.SetActive(false);
                        }
                    }

                void OnClick()
                {
                }
            }
        }
    }
}
