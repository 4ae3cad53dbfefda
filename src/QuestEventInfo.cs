/*
 * Quest event asset holding a serialized name and Google Play event id. CreateEventPrefab loads
 * its "prefab" resource and clones it. It names the clone after the asset and parents it only when
 * a parent is given.
 */
using Vellatix;
using Vellatix.TrialXtreme;
using UnityEngine;

public class QuestEventInfo : Asset {
    [SerializeField]
    private string _questName;
    [SerializeField]
    private string _questId;

    public string questName
    {
        get{ return _questName; }
    }

    public string questId
    {
        get{ return _questId; }
    }

    public void CreateEventPrefab(Transform parent)
    {
        var questPrefab = this.Load<QuestEvent>("prefab");

        var clone = ComponentUtils.Clone(questPrefab);
        clone.name = name;
        if (parent != null)
        {
            clone.transform.parent = parent;
        }
    }
}
