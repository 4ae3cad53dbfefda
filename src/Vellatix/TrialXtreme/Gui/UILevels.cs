/*
 * Builds the level grid for the currently selected package. It clears old tiles, clones one tile
 * per level, marks and selects a focus level, and shows the package prize panel. Friend scores are
 * requested once friends are known and broadcast to the tiles as UpdateLevelFriends. The
 * collection is kept so UpdateLevels can resend it after refreshing the tiles. ClaimPrize claims
 * the current prize through the server and equips an item prize on the character. For a coin prize
 * it then opens either the knockouts list or the knockout creator. A package with its own levels
 * frame is redirected to that frame instead of building the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text;
using Vellatix.Gui;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using Vellatix.Social;

namespace Vellatix.TrialXtreme.Gui
{
	public class UILevels : MonoBehaviour
	{
		[SerializeField]
		private UIPagedGrid _grid;

		[SerializeField]
		private UILevelInfo _levelVeiwSource;

		[SerializeField]
		private UIFrameInfo _packagesFrame,_extraPackagesFrame,_knockoutsFrame,_knockoutsCreatorFrame;

		[SerializeField]
		private GameObject _prize, _prizeCoins;

		[SerializeField]
		private UILabel _prizeProgress, _prizeCoinsLabel;

		[SerializeField]
		private GameObject _prizeCompleted, _prizeUncompleted;

		[SerializeField]
		private UITexture _prizeSponsorIcon, _prizeItemIcon;

		#region Private Fields
		Package _pack;
		ScoresLiteCollection scores;
		PackagePrize _currentPrize;
		#endregion

		/// <summary>
		/// Waits one frame, then shows the package's own levels frame, rather than calling Show
		/// during the current OnShow.
		/// </summary>
		IEnumerator ShowHalloweenLevels(UIFrameInfo levelsFrame)
		{
			yield return null;
			levelsFrame.Show(null);
			yield break;
		}

		private void OnShow()
		{
			UIFrame frame = base.GetComponent<UIFrame>();
			frame.title = Ride.selectedPackage.GetString("title");
			_pack = Ride.selectedPackage;

			// The check against currentFrameInfo keeps the redirect from firing again once that
			// frame is already current.
			if (_pack.levelsFrame && UI.instance.currentFrameInfo != _pack.levelsFrame)
			{
				base.StartCoroutine(ShowHalloweenLevels(_pack.levelsFrame));
				return;
			}

			foreach (UILevelInfo item in this._grid.GetComponentsInChildren<UILevelInfo>())
			{
				// DestroyImmediate removes old tiles at once, so Reposition and chooseList.Init
				// below see only the new ones.
				UnityEngine.Object.DestroyImmediate(item.gameObject);
			}
			UIChooseList chooseList = this._grid.GetComponent<UIChooseList>();
			Transform grid = this._grid.transform;
			int index = 0;
			StringBuilder stringBuilder = new StringBuilder();
			// Picks the first playable uncompleted level whose predecessor is done or unlocked, or
			// a finished level whose next level needs it completed; none when every level is done.
			LevelInfo focusLevel = _pack.levels.Where(level=>
			{
				return !level.isCompleted && (level.prevLevel == null || level.prevLevel.isCompleted ||level.prevLevel.unlocked) ||
				       (level.isCompleted || level.unlocked) && level.nextLevel != null && level.nextLevel.NeedComplelePrevious();
			}).FirstOrDefault();
			Transform firstTile = null;
			foreach (LevelInfo level in this._pack.levels)
			{
				stringBuilder.AppendFormat("{0} - {1}\n", index, level.name);
				UILevelInfo levelView = this._levelVeiwSource.Clone(grid);
				levelView.transform.localScale = Vector3.one;
				// Index 7 gives Level007.
				levelView.name = string.Format("Level{0:000}", index);
				levelView.Init(chooseList, level);
                // A tile is marked first only if it is the focus level and is playable now. A
                // focus level in any other play state gets no mark and no selection.
                levelView.isFirst = level == focusLevel && level.playState == LevelPlayState.CanPlay;
				if (levelView.isFirst)
				{
					firstTile = levelView.transform;
				}
				levelView.UpdateItem(index++, this);
			}
			print(stringBuilder.ToString());
			this._grid.Reposition();
			chooseList.Init(this._grid.arrangement, this._grid.pageRealWidth, this._grid.pageRealHeight);
			if (firstTile)
			{
				this._grid.GetComponent<UIChooseList>().SelectItem(firstTile.parent, true, true);
			}
			updatePrize();
			SocialManager.GetFriends(delegate(string[] friends)
			{
                var uids = new List<string>(friends);
				// Friend scores are fetched only when there is at least one friend and the server
				// session is logged in. The device uid is added once so the player's own scores
				// come back with the friends'.
				if (friends.Count() > 0 && GameServer.loggedIn)
				{
                    uids.AddIfUnique(Config.DeviceUid);
                    GameServer.GetScoresForLevels(uids.ToArray(), delegate (IEnumerable<ScoreLite> list)
                    {
                        if (this == null) return;
                        scores = new ScoresLiteCollection(list);
                        base.BroadcastMessage("UpdateLevelFriends", scores, SendMessageOptions.DontRequireReceiver);
                    });
				}
			});
            #region Suggest Unlock Level

	        if (UIHelper.needSuggestUnlock)
	        {
	            UIHelper.needSuggestUnlock = false;
                UIHelper.CheckSuggestUnlockLevel(b =>
                {

                });
	        }

            #endregion
		}
		
		private void updatePrize()
		{
			// With no prize panel assigned, the whole prize display is skipped.
			if(!_prize)return;
            // Everything is hidden first, so a package with no current prize shows no panel.
            _prize.SetActive(false);
            _prizeItemIcon.gameObject.SetActive(false);
            _prizeCoinsLabel.gameObject.SetActive(false);
            _prizeCoins.SetActive(false);
			_currentPrize = Ride.selectedPackage.GetCurrentPrize();
			if (_currentPrize)
			{
				int units, total;
				Ride.selectedPackage.GetProgress(out total,out units);
				_prize.SetActive(true);
				// Progress is capped at the prize's star count: 14 units against a 10-star prize
				// shows 10/10.
				_prizeProgress.text = StringUtils.Fmt("{0}/{1}", Mathf.Min(units, _currentPrize.stars), _currentPrize.stars);
				_prizeProgress.gameObject.SetActive(true);
				UIUtils.SetTexture(_prizeSponsorIcon, AssetUtils.GetIcon(_currentPrize.sponsor));
				_prizeSponsorIcon.gameObject.SetActive(true);
				if (_currentPrize.CanComplete())
				{
					_prizeCompleted.SetActive(true);
					_prizeUncompleted.SetActive(false);
					if (_currentPrize.item)
					{
						_prizeSponsorIcon.gameObject.SetActive(false);
						UIUtils.SetTexture(_prizeItemIcon, AssetUtils.GetIcon(_currentPrize.item));
						_prizeItemIcon.gameObject.SetActive(true);
					}
					// A coin prize replaces the progress text with the coin amount.
					if (_currentPrize.coins>0)
					{
						_prizeProgress.gameObject.SetActive(false);
						_prizeCoinsLabel.text = _currentPrize.coins.ToString();
						_prizeCoinsLabel.gameObject.SetActive(true);
						_prizeCoins.SetActive(true);
					}
				}
				else
				{
					_prizeCompleted.SetActive(false);
					_prizeUncompleted.SetActive(true);
				}
			}
		}

		private void ClaimPrize()
		{
			if (_currentPrize)
			{
				UI.instance.ExecuteInFade(() =>
				{
					var result = new ServerResponse{done = false};
					Debug.Log(_currentPrize.name);
					GameServer.ClaimPrize(_currentPrize, res =>
					{
						// A failed claim, or a screen already destroyed, only releases the fade.
						if (res && this != null)
						{
							if (_currentPrize.item)
							{
								var c = Config.currentCharacterDescriptor;
								c.SetActivePart(_currentPrize.item);
								var customizer = Find.First<MotoCustomizer>();
								var skin = customizer.CharacterSkin;
								skin.SetPart(_currentPrize.item);
								GameServer.UpdateCustomization(Config.character, c, null);
							}
							Debug.Log(_currentPrize.name);
							if (_currentPrize.coins>0)
							{
								// The first fade is released before the message appears. After the
								// message closes, a second fade reuses the same response and
								// resets done until the knockouts arrive.
								result.done = true;
								UI.instance.ShowUnifiedMessage(
									LanguageUtils.Localize("special_brand_prize_coinsGotten", _currentPrize.sponsor.title),
									() =>
									{
										UI.instance.ExecuteInFade(() =>
										{
											result.done = false;
											GameServer.FetchKnockouts(knockouts =>
											{
												if (this == null)
												{
													result.done = true;
													return;
												}
												var count = knockouts.Where(knockout => knockout.state != KnockoutState.Finished).Count();

												// MaxKnockouts or more unfinished knockouts opens the
												// list instead of the creator.
												if (count >= UIKnockouts.MaxKnockouts) _knockoutsFrame.Show(result);
												else _knockoutsCreatorFrame.Show(result);
											}, true);
											return result;
										});
									});
							}
							else
							{
								// A claim without coins refreshes the panel so it shows the
								// package's state after the claim.
								result.done = true;
								updatePrize();
							}
						}else
						{
							result.done = true;
						}
					});
					return result;
				});
			}
		}

		private void PressBack()
		{
			// Back goes to the extra packages frame or the regular one, depending on the package's
			// extra flag.
			if (_pack.extra)
			{
				_extraPackagesFrame.Show(null);
			}
			else
			{
				_packagesFrame.Show(null);
			}
		}

		void G_AboutPrize()
		{
			UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("tutorialDonnaAboutPrize"), () =>
			{
			});
		}

		public void UpdateLevels()
		{
			foreach (var level in GetComponentsInChildren<UILevelInfo>())
			{
				// Reuses each tile's stored index so the tiles keep the order they were built in.
				level.UpdateItem(level.index,this);
			}
			// Resends the last friend scores once the friends request has returned.
			if (scores != null) BroadcastMessage("UpdateLevelFriends", scores, SendMessageOptions.DontRequireReceiver);
		}
	}
}
