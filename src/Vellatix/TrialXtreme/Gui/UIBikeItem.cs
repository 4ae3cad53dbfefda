/*
 * A clickable bike entry that raises selected with itself on click; through Select it keeps
 * exactly one of its selected and unselected objects active.
 */
using UnityEngine;
using System;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
	public class UIBikeItem : MonoBehaviour
	{
		[SerializeField]
		private MotoInfo _bike;
		[SerializeField]
		private GameObject _selected;
		[SerializeField]
		private GameObject _unselected;
		
		public event Action<UIBikeItem> selected;
		
		public MotoInfo bike
		{
			get
			{
				return _bike;
			}
		}
		
		void OnClick()
		{
			if (selected != null)
				selected(this);
		}
		
		public void Select (bool select)
		{
			_selected.SetActive(select);
			_unselected.SetActive(!select);
		}
	}

}
