/*
 * A message box view: SetData fills its labels and icon, an optional pause freezes game time from
 * Start, and destroying the box sets the time scale back to 1.
 */
using Vellatix;
using UnityEngine;

    public class UIMessageBox : MonoBehaviour
    {
        [SerializeField] private UILabel _header;
        [SerializeField] private UILabel _text;
        [SerializeField] private UITexture _icon;
        [SerializeField] private bool _pause;
        private bool _closed;

        private void Start()
        {
            if (_pause)
            {
                Time.timeScale = 0;
            }
        }

        private void AnswerOK()
        {
            Destroy(gameObject);
        }
        
        private void OnDestroy()
        {
            // Runs whether or not _pause was set, so any destroyed box restores normal speed.
            Time.timeScale = 1;
        }

        public void SetData(string header, string text, Texture icon)
        {
            _header.text = header;
            _text.text = text;
            _icon.material=_icon.material.Clone();
            _icon.material.mainTexture = icon;
        }
    }
