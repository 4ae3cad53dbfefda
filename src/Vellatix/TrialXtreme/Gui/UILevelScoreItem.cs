/*
 * Fills one leaderboard row from the Score held in the list item: position, avatar, name, time and
 * country flag. The name and time labels come in selected and unselected copies. The Play and
 * WatchRide buttons send the row's Score up the hierarchy by message name, and the select button
 * sends Select to this object.
 */
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UILevelScoreItem : UIListItem
	{
		[SerializeField]
		private UILabel _pos;

		[SerializeField]
		private UITexture _avatar;

		[SerializeField]
		private UILabel _userName;

		[SerializeField]
		private UILabel _userNameSelected;

		[SerializeField]
		private UILabel _timeLabel,
		_timeLabelSelected;

		[SerializeField]
		private UITexture _flag;

		[SerializeField]
		private UIWidget _backgroundWidget;

		[SerializeField]
		private Color _highlightColor;

		/// <summary>
		/// Captured from the background on the first UpdateItem, so a reused row can return to its
		/// original color after showing the player's highlight. It stays null until then.
		/// </summary>
		private Color? _normalColor;

		[SerializeField]
		private GameObject _selected,
		_notSelected;

		private void UpdateItem()
		{
			// Toggles the selected and unselected child objects first, so the right set of labels
			// is visible for this row.
			this.SelectedChanged();
			Score score = (Score)this.item;
			// position is zero-based, so a score at position 0 shows as 1.
			this._pos.text = StringUtils.FormatPrice(score.position + 1);
			// The player's own row is highlighted and uses the player's own avatar; every other
			// row fetches the avatar by the score's ids and gets the row's original color back.
			if (this._normalColor == null)
			{
				this._normalColor = this._backgroundWidget.color;
			}
			if (score.profileId == GameServer.profileId)
			{
				this._backgroundWidget.color = this._highlightColor;
				SocialManager.GetAvatar(delegate(Texture2D tex)
				{
					// The avatar arrives later through a callback. If the row has been destroyed
					// by then, Unity's overloaded bool check is false and no texture is set.
					if (!this)
					{
						return;
					}
					UIUtils.SetTexture(this._avatar, tex);
				});
			}
			else
			{
				this._backgroundWidget.color = this._normalColor.Value;
				SocialManager.GetAvatar(score.ids, delegate(Texture2D tex)
				{
					if (!this)
					{
						return;
					}
					UIUtils.SetTexture(this._avatar, tex);
				});
			}
			this._userName.text = score.userName;
			this._userNameSelected.text = score.userName;
			string time = StringUtils.SecondsToRaceTimeString(score.time);
			this._timeLabel.text = time;
			this._timeLabelSelected.text = time;
			Texture2D flag = CountryDetection.instance.LoadFlag(score.country);
			if (flag)
			{
				UIUtils.SetTexture(this._flag, flag);
				this._flag.gameObject.SetActive(true);
				return;
			}
			// With no flag texture for the country the flag is hidden.
			this._flag.gameObject.SetActive(false);
		}

		public void G_Play()
		{
			base.SendMessageUpwards("Play", (Score)this.item);
		}

		public void G_WatchRide()
		{
			base.SendMessageUpwards("WatchRide", (Score)this.item);
		}

		private void SelectedChanged()
		{
			this._selected.SetActive(this.selected);
			this._notSelected.SetActive(!this.selected);
		}

		public void G_Select()
		{
			base.SendMessage("Select");
		}
	}
}
