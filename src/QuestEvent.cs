/*
 * Base component for quest events: it finds its QuestEventInfo lazily on a sibling AssetResource
 * and reports progress through one static delegate shared by every quest event. Subclasses hook
 * game events in SubscribeEvents and UnsubscribeEvents, which run on enable and disable, and call
 * SendIncrement when progress is made.
 */
using System;
using Vellatix;
using Vellatix.TrialXtreme;
using GooglePlayGames;
using UnityEngine;

public class QuestEvent : MonoBehaviour
{
    public enum QuestState
    {
        Default,
        New,
        Seen,
        Done
    }

    private QuestEventInfo _eventInfo;

    /// <summary>
    /// Starts as an empty lambda so invoking it never hits null, even after every listener has
    /// unsubscribed.
    /// </summary>
    public static Action<QuestEventInfo, int> incrementValue = (eventInfo, value) => { };
        
    public QuestEventInfo eventInfo
    {
        get
        {
            CheckInfo();
            return _eventInfo;
        }
    }

    private void OnEnable()
    {
        SubscribeEvents();
    }

    private void OnDisable()
    {
        UnsubscribeEvents();
    }

    protected virtual void SubscribeEvents()
    {
    }

    protected virtual void UnsubscribeEvents()
    {
    }

    private void CheckInfo()
    {
        if (_eventInfo != null)
        {
            return;
        }
        AssetResource assetResource = GetComponent<AssetResource>();
        if (assetResource == null)
        {
            return;
        }

        if (assetResource.asset is QuestEventInfo)
        {
            _eventInfo = assetResource.asset as QuestEventInfo;
        }
    }

    protected void SendIncrement(int incrementVal)
    {
        incrementValue(eventInfo, incrementVal);
    }
}
