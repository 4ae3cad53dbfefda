/*
 * Shows one server event (a reward, a loss notice, a link or a message) as a row in a reward list.
 * The row switches between three exclusive states: initial content, claim content with share
 * buttons, and yes/no content for revenge/forgive or go/decline. UpdateItem casts the bound item
 * to ServerEvent and sets icons and labels by event type. The G_ methods act on that cached event,
 * and a static field tracks the one expanded row, so opening a row first collapses the previous
 * one through ProcessActiveItem. Claimed or declined events go to the parent UIRewardList through
 * ProcessEvent. UIRewardLabel shows a reward amount taken from global settings each time it is
 * enabled.
 */
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIRewardItem : UIListItem
	{
		[SerializeField] private UILabel _rewardAmountLabel;
		[SerializeField] private UILabel _rewardAmountWithFameLabel;
		[SerializeField] private UILabel _rewardAmountWithRatingLabel;
		[SerializeField] private UILabel _rewardFameWithCoinsLabel;
		[SerializeField] private UILabel _rewardFameLabel;
		[SerializeField] private UILabel _rewardRatingLabel;
		[SerializeField] private UILabel _rewardMessage;
		[SerializeField] private UILabel _titleLabel;
		[SerializeField] private UILabel _smallMessageLabel;
		[SerializeField] private UILabel _infoMessage;
		[SerializeField] private UISprite _iconContest;
		[SerializeField] private UITexture _iconDuel;
		[SerializeField] private UITexture _iconAchievement;
		[SerializeField] private UISprite _avatarFrame;
		[SerializeField] private UITexture _flagTexture;
		[SerializeField] private GameObject _iconPresent;
		[SerializeField] private GameObject _iconLink;
		[SerializeField] private GameObject _iconCup;
		[SerializeField] private UISprite _backgroundSprite;
		[SerializeField] private UISprite _coinsSprite;
		[SerializeField] private GameObject _initialContent;
		[SerializeField] private GameObject _revengeContent;
		[SerializeField] private GameObject _claimContent;
		/// <summary>
		/// Background tint that UpdateItem applies to highlighted event types; the components are
		/// written as fractions of 255 because Unity's Color takes floats from 0 to 1.
		/// </summary>
		private Color _selectionColor = new Color(67f / 255, 148f / 255, 69f / 255);
		
		[SerializeField] private GameObject _rewardCoinsGameObject;
		[SerializeField] private GameObject _rewardWithFameGameObject;
		[SerializeField] private GameObject _rewardWithRatingGameObject;
		[SerializeField] private GameObject _rewardFameGameObject;
		
		[SerializeField] private UILabel _claimRewardAmountLabel;
		[SerializeField] private UILabel _sharedRewardAmountLabelFB;
		[SerializeField] private UILabel _sharedRewardAmountLabelTwitter;
		[SerializeField] private UILabel _claimRewardAmountWithFameLabel;
		[SerializeField] private UILabel _sharedRewardAmountWithFameLabelFB;
		[SerializeField] private UILabel _sharedRewardAmountWithFameLabelTwitter;
		[SerializeField] private UILabel _claimFameLabel;
		[SerializeField] private UILabel _sharedFameLabelFB;
		[SerializeField] private UILabel _sharedFameLabelTwitter;
		
		[SerializeField] private GameObject _claimCoinsButton;
		[SerializeField] private GameObject _claimCoinsAndFameButton;
		[SerializeField] private GameObject _claimCoinsButtonFB;
		[SerializeField] private GameObject _claimCoinsAndFameButtonFB;
		[SerializeField] private GameObject _claimCoinsButtonTwitter;
		[SerializeField] private GameObject _claimCoinsAndFameButtonTwitter;
		
		[SerializeField] private UISocialShare _socialShare;
		
		[SerializeField] private UILabel _AcceptButtonTitle;
		[SerializeField] private UILabel _DeclineButtonTitle;

		
		[SerializeField] private UIPlayerAvatar _playerAvatar;
		[SerializeField] private UILeagueIcon _leagueIcon;
		[SerializeField] private UIFrameInfo _showcaseFrame;
		
		/// <summary>
		/// Cached cast of item, set in UpdateItem. Every other instance method reads it, so
		/// UpdateItem must run before any handler or state switch.
		/// </summary>
		ServerEvent _serverEvent;
		/// <summary>
		/// The row's own collider is enabled only while the initial content shows, so the row body
		/// is tappable only in that state and the claim or yes/no buttons take over otherwise.
		/// </summary>
		private Collider _majorCollider;
		
		private UIRewardList _rewardList;

		/// <summary>
		/// Lazily finds the parent UIRewardList and caches it; because of the ?? test, a null
		/// result is looked up again on the next access.
		/// </summary>
		private UIRewardList rewardList { get { return _rewardList ?? (_rewardList = ComponentUtils.GetParentComponent<UIRewardList>(this)); } }

		/// <summary>
		/// Static and shared by every row, so at most one row is expanded at a time; null when none
		/// is.
		/// </summary>
		static UIRewardItem _currenActiveItem;
		private void Awake()
		{
			// The row is expected to carry a BoxCollider, since every state switch sets this
			// collider's enabled flag.
			_majorCollider = GetComponent<BoxCollider>();			
		}
		
		private void UpdateItem()
		{
			// Explicit cast: an item that is not a ServerEvent throws InvalidCastException here.
			_serverEvent = (ServerEvent)item;
			
			ActivateYesNoOptions(false);
			ActivateClaimOptions(false);
			ActivateInitOptions(true);
			// Hides every icon and optional message so each case below only turns on what it uses,
			// and nothing from an earlier event on this row stays visible.
			_iconCup.SetActive(false);
			_leagueIcon.gameObject.SetActive(false);
			_iconContest.gameObject.SetActive(false);
			_iconDuel.gameObject.SetActive(false);
			_iconPresent.SetActive(false);
			_iconLink.SetActive(false);
			_avatarFrame.gameObject.SetActive(false);
			_rewardMessage.gameObject.SetActive(false);
			_infoMessage.gameObject.SetActive(false);
			_titleLabel.gameObject.SetActive(false);
			_smallMessageLabel.gameObject.SetActive(false);
			_rewardWithFameGameObject.SetActive(false);
			_rewardWithRatingGameObject.SetActive(false);
			_rewardFameGameObject.SetActive(false);
			
			_claimCoinsButton.SetActive(true);
			_claimCoinsButtonFB.SetActive(true);
			_claimCoinsButtonTwitter.SetActive(true);
			_claimCoinsAndFameButton.SetActive(false);
			_claimCoinsAndFameButtonFB.SetActive(false);
			_claimCoinsAndFameButtonTwitter.SetActive(false);
			
			// All three coin labels get the same amount. "#,##0" adds group separators and drops
			// decimals, so 12345 becomes "12,345" under a culture that uses commas.
			_rewardAmountLabel.text = _rewardAmountWithRatingLabel.text = _rewardAmountWithFameLabel.text = _serverEvent.reward.ToString("#,##0");
			_rewardFameWithCoinsLabel.text = _rewardFameLabel.text = _serverEvent.fame.ToString("#,##0");
			
			// By default the plain coin amount is shown; cases with no coin payout hide it again.
			_rewardAmountLabel.gameObject.SetActive(true);
			_rewardCoinsGameObject.SetActive(true);
			_coinsSprite.gameObject.SetActive(true);
			
			switch (_serverEvent.type)
			{
				case ServerEventType.ContestReward:
					_iconContest.gameObject.SetActive(true);
					_backgroundSprite.color = _selectionColor;
					_rewardMessage.text = LanguageUtils.Localize("rewardContest$positionContest", _serverEvent.position, _serverEvent.title); 
					_rewardMessage.gameObject.SetActive(true); 
					break;
				case ServerEventType.DuelReward:
					_iconDuel.gameObject.SetActive(true);
					_avatarFrame.gameObject.SetActive(true);
					_backgroundSprite.color = _selectionColor;
					// The sender's avatar arrives through a callback that assigns it to the duel
					// icon.
					SocialManager.GetAvatar(_serverEvent.senderIds, (tex) => { _iconDuel.SetTexture(tex); });
					_rewardMessage.text = LanguageUtils.Localize("rewardDuel$levelOpponent", LevelInfo.GetTitle(_serverEvent.level), _serverEvent.senderName); 
					_rewardMessage.gameObject.SetActive(true); 
					break;
				case ServerEventType.DuelLose:
					_iconDuel.gameObject.SetActive(true);
					_avatarFrame.gameObject.SetActive(true);
					SocialManager.GetAvatar(_serverEvent.senderIds, (tex) => { _iconDuel.SetTexture(tex); });
					_infoMessage.text = LanguageUtils.Localize("rewardDuelLose$levelOpponent", LevelInfo.GetTitle(_serverEvent.level), _serverEvent.senderName); 
					_infoMessage.gameObject.SetActive(true); 
					// A lost duel pays nothing, so the amount and the coin sprite are hidden.
					_rewardAmountLabel.gameObject.SetActive(false);
					_coinsSprite.gameObject.SetActive(false);
					break;
				case ServerEventType.Present:
					_iconPresent.SetActive(true);
					_backgroundSprite.color = _selectionColor;
					// A present uses its own title when one is given, and otherwise falls back to
					// the generic localized text.
					_rewardMessage.text = !string.IsNullOrEmpty(_serverEvent.title) ? _serverEvent.title : LanguageUtils.Localize("rewardPresent"); 
					_rewardMessage.gameObject.SetActive(true); 
					break;
				case ServerEventType.KnockoutReward:
					_iconDuel.gameObject.SetActive(true);
					_avatarFrame.gameObject.SetActive(true);
                    _playerAvatar.Init(_serverEvent.senderName, null, _serverEvent.league, null);
					_backgroundSprite.color = _selectionColor;
					_rewardMessage.text = LanguageUtils.Localize("rewardKnockout$levelOpponent", LevelInfo.GetTitle(_serverEvent.level), _serverEvent.senderName); 
					_rewardMessage.gameObject.SetActive(true); 
					SocialManager.GetAvatar(_serverEvent.senderIds, (tex) => { _iconDuel.SetTexture(tex); });
					// The rating uses the same grouped format as the coin amounts.
					_rewardRatingLabel.text = _serverEvent.rating.ToString("#,##0");
					break;
				case ServerEventType.KnockoutFail:
					_iconPresent.SetActive(true);
					_coinsSprite.gameObject.SetActive(true);
					_backgroundSprite.color = _selectionColor;
					_rewardMessage.text = LanguageUtils.Localize("rewardKnockoutFail$level", LevelInfo.GetTitle(_serverEvent.level));
					_rewardMessage.gameObject.SetActive(true); 
					break;
				case ServerEventType.KnockoutLose:
					_iconDuel.gameObject.SetActive(true);
					_avatarFrame.gameObject.SetActive(true);
					_playerAvatar.Init(_serverEvent.senderName, null, _serverEvent.league, null);
					SocialManager.GetAvatar(_serverEvent.senderIds, (tex) => { _iconDuel.SetTexture(tex); });
					// An empty or null sender name selects a message key that takes only the level
					// and no opponent name.
					_infoMessage.text = !string.IsNullOrEmpty(_serverEvent.senderName) ? LanguageUtils.Localize("rewardKnockoutLose$levelOpponent", LevelInfo.GetTitle(_serverEvent.level), _serverEvent.senderName) : LanguageUtils.Localize("rewardKnockoutGaveUpNoOpponent$level", LevelInfo.GetTitle(_serverEvent.level));
					_infoMessage.gameObject.SetActive(true);
					_rewardAmountLabel.gameObject.SetActive(false);
					_coinsSprite.gameObject.SetActive(false);
					// Button titles for the later yes/no content are set here for knockout losses;
					// DuelLose and InfoLink get theirs in ActivateYesNoOptions.
					_AcceptButtonTitle.text = LanguageUtils.Localize("Profile_knockoutRevenge");
					_DeclineButtonTitle.text = LanguageUtils.Localize("Profile_knockoutForgive");
					break;
				case ServerEventType.KnockoutMiss:
					_iconDuel.gameObject.SetActive(true);
					_avatarFrame.gameObject.SetActive(true);
					_playerAvatar.Init(_serverEvent.senderName, null, _serverEvent.league, null);
					SocialManager.GetAvatar(_serverEvent.senderIds, (tex) => { _iconDuel.SetTexture(tex); });
					_infoMessage.text = LanguageUtils.Localize("rewardKnockoutMiss$levelOpponent", LevelInfo.GetTitle(_serverEvent.level), _serverEvent.senderName);
					_infoMessage.gameObject.SetActive(true);
					_rewardAmountLabel.gameObject.SetActive(false);
					_coinsSprite.gameObject.SetActive(false);
					_AcceptButtonTitle.text = LanguageUtils.Localize("Profile_knockoutRevenge");
					_DeclineButtonTitle.text = LanguageUtils.Localize("Profile_knockoutForgive");
					break;
				case ServerEventType.InfoLink:
					_iconLink.SetActive(true);
					// For a link event, title is the visible text and senderName holds the URL
					// that G_Accept opens.
					_infoMessage.text = _serverEvent.title;
					_infoMessage.gameObject.SetActive(true);
					_rewardAmountLabel.gameObject.SetActive(false);
					_coinsSprite.gameObject.SetActive(false);
					break;
				case ServerEventType.AchievementReward:
					// For achievements, senderName is used as the asset key, and the icon, title
					// and description all come from the looked-up AchievementInfo.
					var achievment = Assets.GetItem<AchievementInfo>(_serverEvent.senderName);
					_iconAchievement.SetTexture(achievment.GetIcon());
					_iconAchievement.gameObject.SetActive(true);
					_backgroundSprite.color = _selectionColor;
					_titleLabel.text = achievment.title;
					_smallMessageLabel.text = achievment.description;
					_titleLabel.gameObject.SetActive(true); 
					_smallMessageLabel.gameObject.SetActive(true); 
					break;
				case ServerEventType.CvcLost:
					_iconContest.gameObject.SetActive(true); 
					_infoMessage.text = _serverEvent.title; 
					_infoMessage.gameObject.SetActive(true);
					_rewardAmountLabel.gameObject.SetActive(false);
					_coinsSprite.gameObject.SetActive(false);
					break;
				case ServerEventType.Message:
					_iconContest.gameObject.SetActive(true); 
					_infoMessage.text = _serverEvent.title; 
					_infoMessage.gameObject.SetActive(true);
					_rewardAmountLabel.gameObject.SetActive(false);
					_coinsSprite.gameObject.SetActive(false);
					break;
				case ServerEventType.SeasonReward:
					_leagueIcon.gameObject.SetActive(true);
					_leagueIcon.Init(_serverEvent.league, _serverEvent.division, 0, 0);
					_backgroundSprite.color = _selectionColor;
					// Both labels get the same text so that either one can be shown by the
					// branches below.
					_rewardMessage.text = _infoMessage.text = LanguageUtils.Localize("rewardSeason$positionLeagueSeason", _serverEvent.position, Assets.GetSingleton<Leagues>().GetLeague(_serverEvent.league).GetName(), _serverEvent.contextId); 
					_rewardMessage.gameObject.SetActive(true);
					
					// Chooses the amount display. With reward 0 and fame 0, only the info message
					// is shown. With reward 0 and fame 50, the fame-only block is shown. With
					// reward 100 and fame 50, the coins-and-fame block is shown. With reward 100
					// and fame 0, no branch matches and the default coin label stays. Negative
					// values act like zero.
					if (_serverEvent.reward <= 0 && _serverEvent.fame <= 0)
					{
						_rewardMessage.gameObject.SetActive(false);
						_infoMessage.gameObject.SetActive(true);
						_rewardAmountLabel.gameObject.SetActive(false);
						_coinsSprite.gameObject.SetActive(false);
					}
					else if (_serverEvent.reward <= 0 && _serverEvent.fame > 0)
					{
						_rewardAmountLabel.gameObject.SetActive(false);
						_coinsSprite.gameObject.SetActive(false);
						_rewardFameGameObject.SetActive(true);
					}
					else if (_serverEvent.reward > 0 && _serverEvent.fame > 0)
					{
						_rewardAmountLabel.gameObject.SetActive(false);
						_coinsSprite.gameObject.SetActive(false);
						_rewardWithFameGameObject.SetActive(true);
					}
					
					break;
				case ServerEventType.CupReward:
					_iconCup.SetActive(true);
					_backgroundSprite.color = _selectionColor;
					// contextId serves as the cup asset key, and position picks the title passed
					// to the message.
					CupInfo cupInfo = Assets.GetItem<CupInfo>(_serverEvent.contextId);
					_rewardMessage.text = LanguageUtils.Localize("rewardCup$title", cupInfo.GetTitle(_serverEvent.position));
					_rewardMessage.gameObject.SetActive(true);
					
					// Same split as the season reward but without the both-zero branch: with
					// reward 0 and fame 0, the default coin label stays visible and shows "0".
					if (_serverEvent.reward <= 0 && _serverEvent.fame > 0)
					{
						_rewardAmountLabel.gameObject.SetActive(false);
						_coinsSprite.gameObject.SetActive(false);
						_rewardFameGameObject.SetActive(true);
					}
					else if (_serverEvent.reward > 0 && _serverEvent.fame > 0)
					{
						_rewardAmountLabel.gameObject.SetActive(false);
						_coinsSprite.gameObject.SetActive(false);
						_rewardWithFameGameObject.SetActive(true);
					}
					
					break;
				case ServerEventType.KnockoutRevenge:
					_iconDuel.gameObject.SetActive(true);
					_avatarFrame.gameObject.SetActive(true);
					_playerAvatar.Init(_serverEvent.senderName, null, _serverEvent.league, null);
					SocialManager.GetAvatar(_serverEvent.senderIds, (tex) => { _iconDuel.SetTexture(tex); });
					_infoMessage.text = LanguageUtils.Localize("rewardRevenge$opponent", _serverEvent.senderName);
					_infoMessage.gameObject.SetActive(true);
					_rewardAmountLabel.gameObject.SetActive(false);
					_coinsSprite.gameObject.SetActive(false);
					break;
				case ServerEventType.KnockoutRevengeDecline:
					_iconDuel.gameObject.SetActive(true);
					_avatarFrame.gameObject.SetActive(true);
					_playerAvatar.Init(_serverEvent.senderName, null, _serverEvent.league, null);
					_backgroundSprite.color = _selectionColor;
					_rewardMessage.text = LanguageUtils.Localize("rewardRevengeDeclined$opponent", _serverEvent.senderName); 
					_rewardMessage.gameObject.SetActive(true); 
					SocialManager.GetAvatar(_serverEvent.senderIds, (tex) => { _iconDuel.SetTexture(tex); });
					break;
				case ServerEventType.KnockoutRevengeCanceled:
					_iconDuel.gameObject.SetActive(true);
					_avatarFrame.gameObject.SetActive(true);
					_playerAvatar.Init(_serverEvent.senderName, null, _serverEvent.league, null);
					SocialManager.GetAvatar(_serverEvent.senderIds, (tex) => { _iconDuel.SetTexture(tex); });
					_infoMessage.text = LanguageUtils.Localize("rewardRevengeCanceled$opponent", _serverEvent.senderName);
					_infoMessage.gameObject.SetActive(true);
					_rewardAmountLabel.gameObject.SetActive(false);
					_coinsSprite.gameObject.SetActive(false);
					break;
				default:
					// An unknown type is only logged; the row keeps the reset state set above.
					Debug.LogError("Wrong event type: " + _serverEvent.type);
					break;
			}

		}
		
		/// <summary>
		/// Accept button of the yes/no content. DuelLose asks the list for a revenge, KnockoutLose
		/// and KnockoutMiss ask for a knockout revenge, and InfoLink consumes the event and opens
		/// its URL. Any other type does nothing.
		/// </summary>
		private void G_Accept()
		{
			if (_serverEvent.type == ServerEventType.DuelLose)
			{
				rewardList.Revenge((ServerEvent)item);
			}	
			else if (_serverEvent.type == ServerEventType.KnockoutLose || _serverEvent.type == ServerEventType.KnockoutMiss)
			{
				rewardList.RevengeKnockout((ServerEvent)item);
			}	
			else if (_serverEvent.type == ServerEventType.InfoLink)
			{
				// The event goes to the list before the URL held in senderName is opened.
				rewardList.ProcessEvent((ServerEvent)item);
				Application.OpenURL(_serverEvent.senderName);
			}	
		}
		
		/// <summary>
		/// Decline or forgive only hands the event to the list, with no revenge and no link.
		/// </summary>
		private void G_Decline()
		{
			rewardList.ProcessEvent((ServerEvent)item);
		}

		/// <summary>
		/// Tap on the row body. There are three outcomes. Types with nothing to choose are consumed
		/// at once; ProcessActiveItem(true, false) does this and clears the active marker. Duel and
		/// knockout losses and links show yes/no. All remaining types, such as ContestReward,
		/// DuelReward and KnockoutReward, show the claim content.
		/// </summary>
		private void G_ConsumeReward()
		{
            // Runs before this row becomes active, so that the previously active row, not this
            // one, is returned to its initial state.
            ProcessActiveItem(false, false);
			// Marks this row as active so that a later ProcessActiveItem call acts on it.
			_currenActiveItem = this;
			if (_serverEvent.type == ServerEventType.KnockoutFail || _serverEvent.type == ServerEventType.Present || _serverEvent.type == ServerEventType.AchievementReward || 
				_serverEvent.type == ServerEventType.CvcLost || _serverEvent.type == ServerEventType.Message || _serverEvent.type == ServerEventType.SeasonReward || 
				_serverEvent.type == ServerEventType.CupReward || _serverEvent.type == ServerEventType.KnockoutRevenge || _serverEvent.type == ServerEventType.KnockoutRevengeDecline  || 
				_serverEvent.type == ServerEventType.KnockoutRevengeCanceled)
				{
					ProcessActiveItem(true, false);
				}
			else if (_serverEvent.type == ServerEventType.DuelLose || _serverEvent.type == ServerEventType.InfoLink || _serverEvent.type == ServerEventType.KnockoutLose || _serverEvent.type == ServerEventType.KnockoutMiss)
			{
				// A knockout loss or miss is consumed without choices when there is no context
				// object, when the Knockout built from it reports canRevenge false, or when
				// Config.abRevengeAvailable is off. Short-circuiting means a Knockout is built
				// only from a non-null context object.
				if ((_serverEvent.type == ServerEventType.KnockoutLose || _serverEvent.type == ServerEventType.KnockoutMiss) && (_serverEvent.contextObject == null || !new Knockout(_serverEvent.contextObject).canRevenge || !Config.abRevengeAvailable))
                {
				    ProcessActiveItem(true, false);		
                    return;	
                }
				ActivateYesNoOptions(true);
			}				
			else
			{
				ActivateClaimOptions(true);
			}
		}

		private void G_Claim()
		{
			// Builds an in-game message record labelled "Click claim", with an action set only for
			// contest and knockout rewards.
			GAInGameMessages msg = new GAInGameMessages();
        	msg.label = "Click claim";
        	if (_serverEvent.type == ServerEventType.ContestReward)
            {
				msg.action = GAInGameMessages.ActionType.Tournaments;
			}
			else if (_serverEvent.type == ServerEventType.KnockoutReward)
			{
				msg.action = GAInGameMessages.ActionType.DuelWon;
			}
			// Acts on the static active row, which is the row whose claim content G_ConsumeReward
			// opened, and hands it over as claimed without a share.
			ProcessActiveItem(true, false);
		}
		
		/// <summary>
		/// Fills the claim and share amounts. Shared amounts multiply by the global
		/// shareMultiplier: a reward of 200 with a multiplier of 2 shows "400". Fame above zero
		/// swaps the coin-only buttons for coins-and-fame buttons, and nothing here swaps them
		/// back. The method then shows the claim content alone and disables the row collider while
		/// it is active.
		/// </summary>
		void ActivateClaimOptions(bool active)
		{
			_claimRewardAmountLabel.text = _serverEvent.reward.ToString("#,##0");
			_claimRewardAmountWithFameLabel.text = _serverEvent.reward.ToString("#,##0");
			_claimFameLabel.text = _serverEvent.fame.ToString("#,##0");
			
			_sharedRewardAmountLabelFB.text =  (_serverEvent.reward * Config.globalSettings["shareMultiplier"]).ToString("#,##0");
			_sharedRewardAmountWithFameLabelFB.text =  (_serverEvent.reward * Config.globalSettings["shareMultiplier"]).ToString("#,##0");
			_sharedFameLabelFB.text =  (_serverEvent.fame * Config.globalSettings["shareMultiplier"]).ToString("#,##0");
			
			
			_sharedRewardAmountLabelTwitter.text = (_serverEvent.reward * Config.globalSettings["shareMultiplier"]).ToString("#,##0");
			_sharedRewardAmountWithFameLabelTwitter.text =  (_serverEvent.reward * Config.globalSettings["shareMultiplier"]).ToString("#,##0");
			_sharedFameLabelTwitter.text =  (_serverEvent.fame * Config.globalSettings["shareMultiplier"]).ToString("#,##0");
			
			if (_serverEvent.fame > 0)
			{
				_claimCoinsButton.SetActive(false);
				_claimCoinsButtonFB.SetActive(false);
				_claimCoinsButtonTwitter.SetActive(false);
				
				_claimCoinsAndFameButton.SetActive(true);
				_claimCoinsAndFameButtonFB.SetActive(true);
				_claimCoinsAndFameButtonTwitter.SetActive(true);
			}
			
			_claimContent.SetActive(active);
			_revengeContent.SetActive(!active);
			_initialContent.SetActive(!active);
			_majorCollider.enabled = !active;
			if (active)
			{
				_claimContent.GetComponentInChildren<UISocialShare>().Init(_serverEvent);
			}
		}

		/// <summary>
		/// Sets button titles for DuelLose and InfoLink, then shows the yes/no content alone and
		/// disables the row collider. On activation it also asks the list to check defeats.
		/// </summary>
		void ActivateYesNoOptions(bool active)
        {
            if (_serverEvent.type == ServerEventType.DuelLose)
            {
				_AcceptButtonTitle.text = LanguageUtils.Localize("Profile_knockoutRevenge");
				_DeclineButtonTitle.text = LanguageUtils.Localize("Profile_knockoutForgive");
            }
            if (_serverEvent.type == ServerEventType.InfoLink)
            {
				_AcceptButtonTitle.text = LanguageUtils.Localize("Profile_linkGo");
				_DeclineButtonTitle.text = LanguageUtils.Localize("Profile_linkDecline");
            }
            _revengeContent.SetActive(active);
            _claimContent.SetActive(!active);
            _initialContent.SetActive(!active);
            _majorCollider.enabled = !active;
			if (active)
			{
				rewardList.CheckDefeats();
			}
        }

		/// <summary>
		/// Shows the initial content and re-enables the row collider. Consume-all on the list is
		/// switched off on every call, even when active is false.
		/// </summary>
		public void ActivateInitOptions(bool active)
		{
			_initialContent.SetActive(active);
			_claimContent.SetActive(!active);
			_revengeContent.SetActive(!active);
			_majorCollider.enabled = active;
			
			rewardList.EnableConsumeAll(false);
		}

		/// <summary>
		/// Acts on the single active row, if any. When claimed is true, the row's parent list
		/// processes its event with the shared flag; otherwise the row goes back to its initial
		/// state. In both cases the marker is cleared, so a second call does nothing.
		/// </summary>
		public static void ProcessActiveItem(bool claimed, bool shared)
		{
			if (_currenActiveItem != null)
			{
				if (claimed)
					ComponentUtils.GetParentComponent<UIRewardList>(_currenActiveItem).ProcessEvent((ServerEvent)_currenActiveItem.item, shared);
				else
					_currenActiveItem.ActivateInitOptions(true);
				_currenActiveItem = null;
			}
		}
	}
    
    /// <summary>
    /// Shows "+ " followed by the formatted global setting stored under _rewardKey.
    /// RequireComponent guarantees that Awake finds the UILabel.
    /// </summary>
    [RequireComponent(typeof(UILabel))]
	public class UIRewardLabel : MonoBehaviour
	{
		[SerializeField] string _rewardKey;

		private UILabel _rewardLabel;
		
		private void Awake()
		{
			_rewardLabel = GetComponent<UILabel>();
			
			// The key is checked once at Awake so that a missing setting is reported against this
			// object even before it is enabled.
			if (!Config.globalSettings.ContainsKey(_rewardKey))
			{
				Debug.LogError(string.Format(" === Reward for {0} is not defined === ", _rewardKey) , gameObject);
			}
		}

		/// <summary>
		/// Rebuilds the text each time the label is enabled, so the current setting value shows
		/// again on every enable. A missing key leaves the text unchanged and logs an error.
		/// </summary>
		private void OnEnable()
		{
			if (Config.globalSettings.ContainsKey(_rewardKey))
			{
				_rewardLabel.text = string.Format("+ {0}", StringUtils.FormatPrice(Config.globalSettings[_rewardKey]));
			}
			else
			{
				Debug.LogError(string.Format(" === Enabling reward label for \"{0}\" And it is not defined === ", _rewardKey) , gameObject);
			}
		}
	}
}
