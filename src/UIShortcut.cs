/*
 * Lets a key press send a named message to a receiver, or to this object when none is set. Enabled
 * instances register in a static table by key. On a press, only those whose priority is at least
 * the highest registered for that key fire, so equal top priorities all fire.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIShortcut : MonoBehaviour
{
    protected void Awake()
    {
        useGUILayout = false;
    }

    public int priority;
    public GameObject receiver;
    public KeyCode shortcut = KeyCode.Escape;

    public string fireMethod = "OnClick";

    /// <summary>
    /// Shared registry. shortcut should stay unchanged while enabled, since OnDisable finds its
    /// list by the current key.
    /// </summary>
    public static Dictionary<KeyCode, List<UIShortcut>> _currentShortcuts = new Dictionary<KeyCode, List<UIShortcut>>();

    private void OnEnable()
    {
        List<UIShortcut> curList = null;
        _currentShortcuts.TryGetValue(shortcut, out curList);
        if (curList == null)
        {
            curList = new List<UIShortcut>();
            _currentShortcuts.Add(shortcut, curList);
        }
        curList.Add(this);
    }

    private void OnDisable()
    {
        List<UIShortcut> curList = null;
        _currentShortcuts.TryGetValue(shortcut, out curList);
        if (curList == null)
        {
            Debug.LogError("how?");
        }
        curList.Remove(this);
    }

    private void Update()
    {
        if (Input.GetKeyDown(shortcut) && priority >= GetCurrentMaxPriority())
        {
            if (receiver)
            {
                receiver.SendMessage(fireMethod, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                gameObject.SendMessage(fireMethod, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    int GetCurrentMaxPriority()
    {
        // Starting at 0 means a negative priority never fires; with priorities 0 and 5 on one key,
        // only 5 does.
        int maxPriority = 0;
        List<UIShortcut> curList = null;
        _currentShortcuts.TryGetValue(shortcut, out curList);
        if (curList != null)
            curList.ForEach(cur => {
                if (cur.priority > maxPriority)
                {
                    maxPriority = cur.priority;
                }
            });
        return maxPriority;
    }
}
