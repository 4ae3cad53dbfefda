/*
 * Shows the player's server events as a message list sorted by creation time and acts on them.
 * M_FillRewards loads _events, which the other methods read and edit, so it must run first. Acting
 * on an event tells the server and drops the event locally without waiting for the reply.
 * ProcessEvent also fires the processEvent hook and the claimPrize event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vellatix.Analytics;
using Vellatix.Gui;
using Vellatix.Social;
using Vellatix.TrialXtreme.Analytics;
using UnityEngine;

#region player profile messages

namespace Vellatix.TrialXtreme.Gui
{
    public class UIRewardList : MonoBehaviour
    {
        [SerializeField]
        private UIList _uiList;
        [SerializeField]
        private GameObject _title;
        [SerializeField]
        private UILocalizedLabel _titleLabel;
        [SerializeField]
        private GameObject _consumeAllButton;
        private string _tapToDetailsKey = "Profile_tapMessage";
        private string _noMessagesKey = "Profile_noMessage";

        private IList<ServerEvent> _events;

        /// <summary>
        /// Defaults to an empty lambda so it can be called without a null check, unlike claimPrize.
        /// </summary>
        public static Action<ServerEvent> processEvent = e => { };
        public static event Action<ServerEvent> claimPrize;

        void M_FillRewards()
        {
            EnableConsumeAll(false);

            // do not process events when not logged in
            if (!GameServer.loggedIn)
                return;

            UI.instance.ExecuteInFade(() =>
            {
                ServerResponse response = new ServerResponse() { done = false };
                GameServer.GetEvents(list =>
                {
                    // Events are stored only if this component still exists (a destroyed Unity
                    // object tests false), but the response is marked done either way.
                    if (this)
                    {
                        _events = list;
                        UpdateWidgets();
                    }
                    response.done = true;
                });
                return response;
            });
        }

        /// <summary>
        /// Title and consume-all button are shown exclusively: one is on exactly when the other is
        /// off.
        /// </summary>
        public void EnableConsumeAll(bool enableConsume)
        {
            _title.SetActive(!enableConsume);
            _consumeAllButton.SetActive(enableConsume);
        }

        public void CheckDefeats()
        {
            // More than one defeat is needed: with two DuelLose events the button appears, with
            // one the title stays.
            bool enableConsume = _events.Where(serverEvent => serverEvent.type == ServerEventType.DuelLose).Count() > 1;
            EnableConsumeAll(enableConsume);
        }

        public void UpdateWidgets()
        {
            // Only the listed types are shown. Keying on negated createdAt reverses the order
            // createdAt alone would give, and the trailing false lets every type line end with ||.
            _uiList.UpdateList(_events.Where(serverEvent =>
            serverEvent.type == ServerEventType.Challenge ||
            serverEvent.type == ServerEventType.DuelReward ||
            serverEvent.type == ServerEventType.Present ||
            serverEvent.type == ServerEventType.DuelLose ||
            serverEvent.type == ServerEventType.KnockoutReward ||
            serverEvent.type == ServerEventType.KnockoutFail ||
            serverEvent.type == ServerEventType.KnockoutLose ||
            serverEvent.type == ServerEventType.InfoLink ||
            serverEvent.type == ServerEventType.KnockoutMiss ||
            serverEvent.type == ServerEventType.AchievementReward ||
            serverEvent.type == ServerEventType.CvcLost ||
            serverEvent.type == ServerEventType.Message ||
            serverEvent.type == ServerEventType.SeasonReward ||
            serverEvent.type == ServerEventType.CupReward ||
            serverEvent.type == ServerEventType.KnockoutRevenge ||
            serverEvent.type == ServerEventType.KnockoutRevengeDecline ||
            serverEvent.type == ServerEventType.KnockoutRevengeCanceled ||
            false
            ).SortToList(message => -message.createdAt));

            // The key is picked from the count of all loaded events, including types not shown
            // above.
            _titleLabel.SetKey(_events.Count > 0 ? _tapToDetailsKey : _noMessagesKey);
        }

        public void Revenge(ServerEvent e)
        {
            LevelInfo li = Assets.GetItem<LevelInfo>(e.level);
            // In the callback passed to PlayRegular, the event is marked processed on the server
            // and removed locally, without a redraw.
            UIHelper.instance.PlayRegular(e.level, e.senderId, () =>
            {
                GameServer.ProcessEvents(new[] {e.id}, res => { });
                _events.Remove(e);
            });
        }

        public void RevengeKnockout(ServerEvent e)
        {
            UIHelper.RevengeKnockout(new Knockout(e.contextObject), () =>
            {
                GameServer.ProcessEvents(new string[] { e.id }, res => { });
                _events.Remove(e);
            }, false);
        }

        public void ProcessEvent(ServerEvent e)
        {
            ProcessEvent(e, false);
        }

        public void ProcessEvent(ServerEvent e, bool shared)
        {
            // The hook runs synchronously, before the fade and the server call.
            processEvent(e);

            UI.instance.ExecuteInFade(() =>
            {
                ServerResponse response = new ServerResponse() { done = false };
                GameServer.ProcessEvents(new[] { e.id }, shared, res =>
                {
                    AnalyticsHelper.instance.ProcessServerEvent(e);

                    response.done = true;
                    switch (e.type)
                    {
                        case ServerEventType.Challenge:
                            break;
                        case ServerEventType.KnockoutReward:
                            // The bet is looked up by half the reward; for example, a reward of
                            // 200 selects the bet for amount 100.
                            BetInfo bet = BetInfo.GetByAmmount(e.reward / 2);
                            Config.lastWonBet = bet;
                            break;
                    }

                    if (claimPrize != null)
                    {
                        claimPrize(e);
                    }
                });
                // Removal and redraw happen right after the request is sent, not in its callback.
                _events.Remove(e);
                UpdateWidgets();

                return response;
            });
        }

        public void G_ConsumeAll()
        {
            // Copied into its own list so removing from _events below does not change the sequence
            // being enumerated.
            List<ServerEvent> processed = new List<ServerEvent>(_events.Where(serverEvent => serverEvent.type == ServerEventType.DuelLose));

            // All defeat ids go in one request whose result is ignored.
            GameServer.ProcessEvents(processed.Select(serverEvent => serverEvent.id).ToArray(), res => { });
            foreach (var serverEvent in processed)
            {
                _events.Remove(serverEvent);
            }

            UpdateWidgets();
            EnableConsumeAll(false);
        }
    }
}
#endregion
