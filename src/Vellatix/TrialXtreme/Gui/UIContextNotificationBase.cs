/*
 * Base component for context notifications; its Init is an empty virtual hook that subclasses
 * override to set themselves up.
 */
using UnityEngine;
using System;
using Vellatix.Gui;
namespace Vellatix.TrialXtreme.Gui
{
    public class UIContextNotificationBase : MonoBehaviour
    {
        public virtual void Init(UIFrame frame, Action<bool> answerHandler, object arg)
        {
        }
    }
}
