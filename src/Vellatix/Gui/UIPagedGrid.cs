/*
 * Lays out child cells in pages of pageWidth by pageHeight cells. Reposition first moves the cells
 * of any existing UIGridPage children back under this transform and destroys those pages. It then
 * drops inactive cells, sorts the rest by name, and clones a new page for every perPage cells.
 * Pages are placed side by side or stacked, and each cell is centred within its page grid.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.Gui
{
	public class UIPagedGrid : MonoBehaviour
	{
		public UIGrid.Arrangement arrangement;
		public float cellWidth = 200f;
		public float cellHeight = 200f;
		public int pageWidth = 1;
		public int pageHeight = 1;

		[SerializeField]
		private UIGridPage _pageSource;

		public float pageRealWidth { get { return pageWidth * cellWidth; } }
		public float pageRealHeight { get { return pageHeight * cellHeight; } }

		public void Reposition()
		{
			var cells = new List<Transform>();
			// The children are copied into a list because reparenting during the loop would change
			// the child list being walked.
			foreach (Transform child in new List<Transform>(transform.GetChildren()))
			{
				if (!child.GetComponent<UIGridPage>())
				{
					cells.Add(child);
					continue;
				}
				foreach (Transform cell in new List<Transform>(child.GetChildren()))
				{
					cell.SetParent(transform, false);
					cells.Add(cell);
				}
				// The old page is removed at once, before the new pages are cloned under the same
				// transform.
				DestroyImmediate(child.gameObject);
			}
			cells.RemoveAll(cell => !cell.gameObject.activeSelf);
			cells.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

			// A page of 3 by 2 holds 6 cells, so cell 7 (i=6) starts the second page.
			int perPage = pageWidth * pageHeight;
			Transform page = null;
			for (int i = 0; i < cells.Count; i++)
			{
				int n = i % perPage;
				if (n == 0)
				{
					int p = i / perPage;
					page = _pageSource.Clone(transform).transform;
					page.name = string.Format("Page{0:000}", p);
					page.localScale = Vector3.one;
					// Page p is offset by p page widths to the right, or p page heights downward.
					// With pageWidth 3 and cellWidth 200, page 1 sits at x=600.
					page.localPosition = arrangement == UIGrid.Arrangement.Horizontal ? new Vector3(p * pageRealWidth, 0f) : new Vector3(0f, -p * pageRealHeight);
				}
				cells[i].SetParent(page, false);
				// Example: with a 3 by 2 page of 200-unit cells, n=0 goes to (-200, 100) and n=4
				// goes to column 1, row 1 at (0, -100).
				cells[i].localPosition = new Vector3(((n % pageWidth) - (pageWidth - 1) * 0.5f) * cellWidth, ((pageHeight - 1) * 0.5f - n / pageWidth) * cellHeight);
			}
		}
	}
}
