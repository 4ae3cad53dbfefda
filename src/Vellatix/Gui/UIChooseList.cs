/*
 * A paged list moved by the global UIArrows events. Init collects the child UIGridPage pages in
 * order, makes one dot per page and selects the first page. Selecting a page springs the list so
 * that page sits where the list first stood, and reports the index to the arrows. It listens to
 * the arrows only while enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Vellatix.TrialXtreme.Gui;

namespace Vellatix.Gui
{
	public class UIChooseList : MonoBehaviour
	{
		[SerializeField]
		private UIGrid _dotsGrid;

		[SerializeField]
		private UIPageDot _dotSource;

		private readonly List<UIGridPage> _pages = new List<UIGridPage>();
		private readonly List<UIPageDot> _dots = new List<UIPageDot>();
		private Vector3 _origin;
		private int _index;

		void Awake()
		{
			// The origin is taken once, and every scroll target is computed from it, so moving the
			// object afterwards shifts all targets.
			_origin = transform.localPosition;
		}

		void OnEnable()
		{
			UIArrows.turnLeft += TurnLeft;
			UIArrows.turnRight += TurnRight;
		}

		void OnDisable()
		{
			UIArrows.turnLeft -= TurnLeft;
			UIArrows.turnRight -= TurnRight;
		}

		public void Init(UIGrid.Arrangement arrangement, float pageWidth, float pageHeight)
		{
			// DestroyImmediate removes the old dots at once, so the grid's Reposition below sees
			// only the new ones.
			_dots.ForEach(dot => DestroyImmediate(dot.gameObject));
			_dots.Clear();
			_pages.Clear();
			foreach (Transform child in transform)
			{
				var page = child.GetComponent<UIGridPage>();
				if (page)
				{
					var dot = _dotSource.Clone(_dotsGrid.transform);
					dot.transform.localScale = Vector3.one;
					_dots.Add(dot);
					// A page's index is its place among the child pages, the same as its position
					// in _pages.
					page.Init(this, _pages.Count);
					page.UpdateItem(dot, arrangement == UIGrid.Arrangement.Horizontal ? pageWidth : pageHeight);
					_pages.Add(page);
				}
			}
			_dotsGrid.Reposition();
			// The arrows are shown only when there is more than one page.
			UIArrows.activateArrows(_pages.Count > 1);
			if (_pages.Count > 0)
			{
				SelectItem(_pages[0].transform, true, true);
			}
		}

		public void SelectItem(Transform page, bool immediate, bool silent)
		{
			// The index comes from the collected pages, so a page that Init did not collect gives
			// -1.
			_index = _pages.FindIndex(p => p.transform == page);
			// The target is the origin minus the page's offset: a page at x=400 with the origin at
			// x=0 moves the list to x=-400. Immediate selection uses a much higher spring
			// strength.
			SpringPanel.Begin(gameObject, _origin - page.localPosition, immediate ? 1000f : 13f);
			UIArrows.turnPage(_index, _pages.Count);
			if (!silent)
			{
				_pages[_index].Select();
			}
		}

		void TurnLeft()
		{
			Turn(-1);
		}

		void TurnRight()
		{
			Turn(1);
		}

		void Turn(int step)
		{
			if (_pages.Count > 0)
			{
				// The index is clamped, so with three pages at index 2 a right turn selects page 2
				// again and calls its Select once more.
				SelectItem(_pages[Mathf.Clamp(_index + step, 0, _pages.Count - 1)].transform, false, false);
			}
		}
	}
}
