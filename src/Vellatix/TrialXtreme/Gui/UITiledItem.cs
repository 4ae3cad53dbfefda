/*
 * A list tile for an asset type, showing its title, a row of stars and a selected or unselected
 * look. UpdateItem looks for a bought upgrade part of this type, on the customizer's current bike,
 * that has no next part, and lights every star only when such a part exists. SelectedChanged swaps
 * the two state objects and switches the first child label between black without effect and white
 * with a shadow.
 */
using System.Collections.Generic;
using System.Linq;
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UITiledItem : UIListItem
    {
        [SerializeField] private UILabel _title;
        [SerializeField] private GameObject _selected;
        [SerializeField] private GameObject _unselected;
        [SerializeField] private List<GameObject> _stars;

        private void Awake()
        {
            // Tiles start in the unselected look until selected is set.
            _selected.SetActive(false);
            _unselected.SetActive(true);
        }

        private void UpdateItem()
        {
            var type = ((Asset) item);
            _title.text = type.GetString("title");

            // Only the last part in the upgrade chain counts: if it is bought, all stars light;
            // owning only earlier upgrades leaves every star off.
            var lastPart = Assets.GetItems<MotoPartInfo>().Where(i => i.moto == MotoCustomizer.instance.moto && i.type == type && i.next == null && i.isBought && i.isUpgrade).FirstOrDefault();
            _stars.ForEach(star => star.SetActive(lastPart != null));
        }

        private void SelectedChanged()
        {
            _selected.SetActive(selected);
            _unselected.SetActive(!selected);
            // Takes the first UILabel found among the tile's children, which may be _title or
            // another label.
            var label = GetComponentInChildren<UILabel>();
            label.effectStyle = selected ? UILabel.Effect.None : UILabel.Effect.Shadow;
            label.color = selected ? Color.black : Color.white;
        }

        private void OnClick()
        {
            selected = true;
        }

        private void Select()
        {
            selected = true;
        }
    }
}
