/*
 * Spawns one quest event object per QuestEventInfo asset under this object at Awake. While
 * enabled, it listens on the shared QuestEvent.incrementValue delegate and forwards each increment
 * to Google Play Games events under the asset's quest id.
 */
using Vellatix;
using Vellatix.TrialXtreme;
using Vellatix.TrialXtreme.Gui;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class QuestEventController : MonoBehaviour
{
    [SerializeField]
    private bool _debug;
        
    void Awake()
    {
        var questEventInfos = Assets.GetItems<QuestEventInfo>();
        foreach (var eventInfo in questEventInfos)
        {
            eventInfo.CreateEventPrefab(transform);
        }
    }

    void OnEnable()
    {        
        QuestEvent.incrementValue += OnIncrementValue;
    }

    void OnDisable()
    {
        QuestEvent.incrementValue -= OnIncrementValue;
    }

    void OnIncrementValue(QuestEventInfo eventInfo, int incrementValue)
    {
        try
        {
            // Increments are dropped, not queued, while the player is not signed in.
            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                PlayGamesPlatform.Instance.Events.IncrementEvent(eventInfo.questId, (uint)incrementValue);
            }
        }
        catch (AndroidJavaException)
        {
            // An AndroidJavaException from the platform call is logged and swallowed so the quest
            // event that raised it is not interrupted.
            Debug.LogError("AndroidJavaException: probabliy PlayGameServices.isSignedIn () returned true while PlayGameServices is not logged in...");
        }
    }
}
