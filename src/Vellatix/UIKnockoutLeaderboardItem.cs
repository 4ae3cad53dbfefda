/*
 * Fills one knockout leaderboard row from a LeaderboardKnockoutsItem: position, avatar, league
 * icon, cup count, and a player card with name, country flag, league and profile id. On the local
 * player's row, a linked nested "me" row takes over the whole update while this row's default
 * widgets are hidden; without that link, the row tints its background and loads the user's own
 * avatar. A click opens the showcase for the row's profile.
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
			public class UIKnockoutLeaderboardItem : UIListItem
			{
				[SerializeField]
				UILabel _pos;
				[SerializeField]
				UITexture _avatar;

				[SerializeField]
				UILeagueIcon _leagueIcon;
				[SerializeField]
				UISprite _backgroundTexture;
				[SerializeField]
				Color _backgroundColorMe;
				[SerializeField]
				Color _backgroundColorDefault;
				[SerializeField]
				UILabel _levelCupsLabel;

				[SerializeField]
				UIKnockoutLeaderboardItem _knockoutLeaderboardItemMe;

				[SerializeField]
				GameObject _defaultWidgets;

				[SerializeField]
				UIPlayerAvatar _playerAvatar;

				void UpdateItem()
				{
					LeaderboardKnockoutsItem leaderboardKnockoutsItem = (LeaderboardKnockoutsItem)item;

                    _pos.text = StringUtils.FormatPrice(leaderboardKnockoutsItem.position);

					// может быть несколько KnockoutLeaderboardItem'ов в лайоте
					// если то свой - отображаем  KnockoutLeaderboardItem с Me в имени
					if (_knockoutLeaderboardItemMe)
					{
						// Visibility is reset on every update so the state left by an earlier item
						// in this row does not carry over.
						_knockoutLeaderboardItemMe.gameObject.SetActive(false);
					}

					// если текущая карточка была без Me
					if (_defaultWidgets)
					{
						_defaultWidgets.gameObject.SetActive(true);
					}

                    if (leaderboardKnockoutsItem.profileId == GameServer.profileId)
					{
						if (_knockoutLeaderboardItemMe)
						{
							_knockoutLeaderboardItemMe.gameObject.SetActive(true);

							// The nested row gets the same item and list and fills itself; the
							// return skips the flag, league and card updates on this row.
							_knockoutLeaderboardItemMe.item = item;
							_knockoutLeaderboardItemMe.list = list;
							_knockoutLeaderboardItemMe.UpdateItem();

							_defaultWidgets.SetActive(false);
							return;
						}
						else
						{
							_backgroundTexture.color = _backgroundColorMe;
							// No ids are passed for the local player, so the user's own avatar is
							// requested; other rows fetch by the item's ids.
							SocialManager.GetAvatar(
								tex =>
								{
									// Stops the write when the row was destroyed before the
									// asynchronous avatar arrived.
									if (!this)
									{
										return;
									}
									UIUtils.SetTexture(_avatar, tex);
								}
							);
						}
					}
                    else
                    {
                        _backgroundTexture.color = _backgroundColorDefault;
                        SocialManager.GetAvatar(
                            leaderboardKnockoutsItem.ids,
                            tex =>
                            {
                                if (!this)
                                {
                                    return;
                                }
                                UIUtils.SetTexture(_avatar, tex);
                            }
                        );
                    }

                    Texture2D flag = CountryDetection.instance.LoadFlag(leaderboardKnockoutsItem.country);

					_leagueIcon.Init(leaderboardKnockoutsItem.league, leaderboardKnockoutsItem.division, leaderboardKnockoutsItem.rating, Config.levelCups);

					if (_levelCupsLabel)
                    {
						_levelCupsLabel.text = StringUtils.FormatPrice(Config.levelCups);
                    }

                    // The flag texture loaded above goes into the player card together with name,
                    // league and profile id.
                    _playerAvatar.Init(leaderboardKnockoutsItem.userName, flag, leaderboardKnockoutsItem.league, leaderboardKnockoutsItem.profileId);
				}

				void OnClick()
				{
					UIPlayerAvatar.ShowShowcase(((LeaderboardKnockoutsItem)item).profileId);
				}
			}
        }
    }
}
