using UnityEngine;

namespace Vellatix.Gui
{
    public class UILocalizedLabel : MonoBehaviour
    {
        public string key;
        
        /// <summary>
        /// Start covers the first translation; enabling also translates to pick up changes made while disabled.
        /// </summary>
        void Start()
        {
            Translate();
        }

        /// <summary>
        /// Subscribe only while enabled so a disabled or destroyed label is never called back.
        /// </summary>
        void OnEnable()
        {
            Language.languageChanged += Translate;
            Translate();
        }

        void OnDisable()
        {
            Language.languageChanged -= Translate;
        }

        public void Translate()
        {
            UILabel label = GetComponent<UILabel>();
            
            if (label)
            {
                label.text = LanguageUtils.Localize(key);
            }
        }

        public void SetKey(string key)
        {
            this.key = key;
            Translate();
        }
    }
}
