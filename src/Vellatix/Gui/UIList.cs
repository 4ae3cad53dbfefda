/*
 * Builds one view per model from prefab templates, then lays the views out as a grid of fixed-size
 * cells under this object and keeps a clipping panel aligned with that grid. UpdateList stores the
 * models and rebuilds the views; the rebuild starts a coroutine that slides the views into place
 * while input on them is blocked, and then adjusts the panel's position and clip range. GetPos
 * turns a column and row index into a local position from the two pivots and the cell size. That
 * function is shared by the instant layout, the animated layout and the editor gizmos. The
 * selected model and the model list are kept here, and views are found again by their item
 * reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Vellatix.Gui {
  [ExecuteInEditMode]
  public class UIList : MonoBehaviour {
    
    /// <summary>
    /// Nine anchor positions, read only through the UIListUtils IsLeft/IsTop/IsCenterX style
    /// helpers; gridPivot anchors the whole grid and cellPivot shifts each item inside its cell.
    /// </summary>
    public enum Pivot {
      TopLeft, Top, TopRight,
      Left, Center, Right,
      BottomLeft, Bottom, BottomRight
    }

    /// <summary>
    /// Horizontal fills along x and wraps to new rows; Vertical fills along y and wraps to new
    /// columns.
    /// </summary>
    public enum Arrangement {
      Horizontal,
      Vertical
    }

    // Item alignment.
    public Pivot gridPivot = Pivot.Center;
    public Pivot cellPivot = Pivot.Center;

    // Distance between the cells.
    public float cellWidth  = 200f;
    public float cellHeight = 200f;

    // Whether all children will be re-positioned only if they are active.
    public bool hideInactive = true;

    public Vector2 gridDelta = Vector2.zero;
    /// <summary>
    /// Added to every position GetPos returns, after both pivots are applied.
    /// </summary>
    public Vector2 cellDelta = Vector2.zero;

    // Horizontal or Vertical.
    public Arrangement arrangement;

    // Maximum children per line. If the arrangement is horizontal, this denotes the number of columns, and if the arrangement
    // is vertical, it stands for the number of rows.
    public int maxPerLine = 0;

    public bool repositionNow = false;
    public bool resetPositionNow  = false;
    /// <summary>
    /// Seconds the animated layout takes; zero or less makes CORepositionItems place items at once.
    /// </summary>
    public float timeReposition   = 0.5f;
    /// <summary>
    /// Exponent of the easing curve in CORepositionItems; at exactly 1 without lognormal, the loop
    /// uses the Lerp easing instead.
    /// </summary>
    public float timePow          = 1f;

    [SerializeField]
    private bool _destroyChildrenOnStart = true;

    [SerializeField]
    private bool _gizmos = false;
    private readonly ArrayList _models = new ArrayList();
    private readonly List<UIListItem> _views = new List<UIListItem>();

    public AnimationClip repositionAnimationClip;
    public AnimationClip showAnimationClip;

    public float    timeShowAnimation   = 0f;

    public bool delayedAnimations;
    /// <summary>
    /// Selects the symmetric easing, which maps elapsed time from 0..1 to -1..1 before raising it
    /// to timePow.
    /// </summary>
    public bool lognormal;
    public UIPanel clip;
    /// <summary>
    /// Prefab templates tried in array order by GetSource, so a template with no type attribute
    /// matches every model and hides any template listed after it.
    /// </summary>
    public UIListItem[] viewSource;

    /// <summary>
    /// Panel local position saved in Start; ResetPosition copies it so the z value survives when x
    /// and y are overwritten.
    /// </summary>
    private Vector3 _clipPos;
    private object _selectedItem;
    /// <summary>
    /// Optional sort key per model; GetChildren falls back to the object name when it returns null.
    /// </summary>
    public Func<object, string> sortMethod;

    /// <summary>
    /// Starts as an empty delegate, so it can be invoked without a null check.
    /// </summary>
    public Action OnItemsUpdated = () => {};
    public object selectedItem {
      get {
        return _selectedItem;
      }
      set {
        // The old view is notified while _selectedItem already holds the new value. The new value
        // is then kept only if a view exists for it, so selecting a model with no view leaves
        // nothing selected.
        if (_selectedItem == value) {
          return;
        }

        var oldItem = _selectedItem;
        _selectedItem = value;
        if (oldItem != null) {
          var view = GetListItem(oldItem);
          if (view != null) {
            view.SendMessage("SelectedChanged", SendMessageOptions.DontRequireReceiver);
          }
        }
        _selectedItem = null;
        if (value != null) {
          var view = GetListItem(value);
          if (view != null) {
            _selectedItem = value;
            view.SendMessage("SelectedChanged", SendMessageOptions.DontRequireReceiver);
          }
        }

        // Sent even when the new value was rejected and the selection became null.
        SendMessageUpwards ("SelectedItemChanged", this, SendMessageOptions.DontRequireReceiver);
      }
    }

    private void Start() {
      if (clip) {
        _clipPos = clip.transform.localPosition;
      } else {
        Debug.LogWarning("No Clip");
      }
    }

    /// <summary>
    /// The subscription is paired with OnDisable, so a disabled list gets no asset events and
    /// leaves no handler behind.
    /// </summary>
    private void OnEnable() {
      Profile.assetChanged += profileAssetChanged;
    }

    private void OnDisable() {
      Profile.assetChanged -= profileAssetChanged;
    }

    private void profileAssetChanged(Asset asset) {
      // Refreshes only the views whose item equals the changed asset.
      _views.Where(v => v.item == asset).ForEach(v => {
        v.SendMessage("UpdateItem");
      });
    }

    public void UpdateList(IEnumerable list) {
      // Stops any running layout or animation coroutine before the views it moves are destroyed by
      // the rebuild.
      StopAllCoroutines();
      _models.Clear();
      // A null list empties both the models and the views.
      if (list == null) {
        Clear();
        return;
      }
      foreach (var item in list) {
        _models.Add(item);
      }

      COUpdateView();
    }

    public UIListItem GetListItem(object item) {
      // Returns the first view whose item equals the given object under ==, or null when none
      // matches.
      return _views.FirstOrDefault(view => (view.item == item));
    }

    private UIListItem GetSource(object item) {
      if (item == null) return null;
      foreach (var src in viewSource) {
        if (src == null) continue;
        var type        = src.GetType();
        // Reads the UIListItemType attribute on the template's class; without one, itemType stays
        // object and the template accepts any model.
        var typeAttr    = (UIListItemTypeAttribute)Attribute.GetCustomAttribute(type, typeof(UIListItemTypeAttribute));
        var itemType    = typeof(object);
        if (typeAttr != null)
          itemType    = typeAttr.itemType;
        if (itemType.IsAssignableFrom(item.GetType()))
          return src;
      }
      return null;
    }

    private void COUpdateView() {
      // Destroys every old view first, so the views always mirror _models one to one, minus models
      // without a template.
      Clear();
      int index = 0;
      foreach (var item in _models) {
        var src = GetSource(item);
        // Models with no matching template get no view and do not use up an index, so index and
        // name count only shown items.
        if (src == null) continue;
        var clone = src.Clone<UIListItem>();
        clone.index = index;
        clone.transform.parent = transform;
        clone.transform.localPosition = Vector3.zero;
        clone.transform.localRotation = Quaternion.identity;
        clone.transform.localScale = Vector3.one;
        clone.item = item;
        clone.list = this;
        // Pads the index to three digits, for example index 7 gives "Item007", which also gives
        // the default name order used by GetChildren.
        clone.gameObject.name = string.Format("Item{0:000}", index);
        clone.SendMessage("UpdateItem");
        _views.Add(clone);
        index++;
      }

      // The layout coroutine only runs its first step here; ResetPosition and OnItemsUpdated run
      // before any item has moved.
      StartCoroutine(CORepositionItems(timeReposition));

      ResetPosition ();
      OnItemsUpdated ();
    }

    public void ResetPosition() {
      if (!clip) return;
      UIScrollView scrollView = clip.GetComponent<UIScrollView>();
      // The scroll view is reset before the clip range is recalculated.
      if (scrollView != null)
        scrollView.ResetPosition();

      Vector4 clipRange   = clip.clipRange;

      clipRange.x = 0;
      clipRange.y = 0;
      var trans = transform;
      var items = new List<Transform>();
      for (int i = 0; i < trans.childCount; i++) {
        var child = trans.GetChild(i);
        if (!NGUITools.GetActive(child.gameObject) && hideInactive) {
          continue;
        }
        items.Add(child);
      }

      Vector3 newClipPos  = _clipPos;

      int count       = GetChildren().Count;
      bool horz       = arrangement == Arrangement.Horizontal;

      var colums  = maxPerLine > 0 ? maxPerLine : count;
      // Rows is count divided by maxPerLine rounded up: count 7 and maxPerLine 3 give (7 + 2) / 3
      // = 3. With no limit everything sits on one line.
      var rows    = maxPerLine > 0 ? (int)((count + (maxPerLine - count % maxPerLine)%maxPerLine) / (float)maxPerLine) : 1;
      // For the vertical arrangement the line count and per-line count trade roles, so colums
      // holds the number of lines.
      if (!horz) {
        var buffer = colums;
        colums = rows;
        rows = buffer;
      }

      float yOffset   = 0f;
      float xOffset   = 0f;
      Vector2 size    = new Vector2(clipRange.z, clipRange.w);

      // Setup horizontal alignment.
      if (UIListUtils.IsLeft(gridPivot)) {
        xOffset = (!horz) ? -(size.x * 0.5f) : -(size.x * 0.5f);
      } else if (UIListUtils.IsCenterX(gridPivot)) {
        xOffset = (!horz) ? (0) : (0f);
      } else if (UIListUtils.IsRight(gridPivot)) {
        xOffset = (!horz) ? (size.x * 0.5f) : colums * cellWidth - size.x * 0.5f;
      }

      // Setup vertical alignment.
      if (UIListUtils.IsTop(gridPivot)) {
        yOffset = (horz) ? (size.y * 0.5f ) : (size.y * 0.5f);
      } else if (UIListUtils.IsCenterY(gridPivot)) {
        yOffset = (horz) ? (0f ): -(rows * 0.5f * cellHeight - size.y * 0.5f);
      } else if (UIListUtils.IsBottom(gridPivot)) {
        yOffset = (horz) ? -(size.y * 0.5f) : -(size.y * 0.5f);
      }
      newClipPos.x = xOffset;
      newClipPos.y = yOffset;
      // The panel moves by the offset and the clip centre moves by its negative, so the two cancel
      // in parent space. For example, a Left pivot with a 400-wide clip gives localPosition.x -200
      // and clipRange.x 200.
      clipRange.x = -xOffset;
      clipRange.y = -yOffset;

      clip.transform.localPosition = newClipPos;
      clip.clipRange = clipRange;
    }

    public void UpdateViews() {
      foreach (var view in _views) {
        view.SendMessage("UpdateItem");
      }
    }

    /// <summary>
    /// Destroys views at once rather than at the end of the frame, so the child list is already
    /// empty when views are rebuilt in the same call.
    /// </summary>
    public void Clear () {
      StopCoroutine("COReposition");
      StopCoroutine("COPlayAnimation");
      foreach (var view in _views) {
        if (view != null) {
          DestroyImmediate(view.gameObject);
        }
      }
      _views.Clear();
      _selectedItem = null;
    }

    /// <summary>
    /// Collects only enabled components, so the caller re-enables exactly the ones it turns off.
    /// </summary>
    private static IEnumerable<Behaviour> GetBehaviors<T>(IEnumerable<Transform> transforms) where T : Behaviour {
      return transforms.SelectMany(t => t.GetComponentsInChildren<T>())
                       .Cast<Behaviour>()
                       .Where(b => b.enabled);
    }

    private IEnumerator CORepositionItems(float timeRepos) {
      var transforms  = GetChildren();
      // Only colliders and button effects that are enabled now are gathered and switched off, so
      // taps cannot reach items while they move. Ones already disabled stay disabled afterwards.
      var colliders   = transforms.SelectMany(t => t.GetComponentsInChildren<Collider>())
                                  .Where(c      => c.enabled)
                                  .ToList();
      var behaviours  = new List<Behaviour>();
      behaviours.AddRange(GetBehaviors<UIButtonColor>(transforms));
      behaviours.AddRange(GetBehaviors<UIButtonScale>(transforms));
      behaviours.AddRange(GetBehaviors<UIButtonOffset>(transforms));
      

      // Reposition items instantly (no animation).
      if (timeRepos <= 0) {

        Reposition();

        colliders.ForEach(c=>{c.enabled = false;});
        behaviours.ForEach(c=>{c.enabled = false;});
        if (showAnimationClip) {
          yield return StartCoroutine(COPlayAnimation(showAnimationClip, timeShowAnimation));
        }
        colliders.ForEach(c=>{c.enabled = true;});
        behaviours.ForEach(c=>{c.enabled = true;});
        yield break;
      }

      // Reposition items using animation.
      int count           = transforms.Count;
      UIScrollView scroll = transform.gameObject.GetParentComponent<UIScrollView>();

      colliders.ForEach(c=>{c.enabled = false;});
      behaviours.ForEach(c=>{c.enabled = false;});
      

      if (repositionAnimationClip != null) {
        // The reposition clip is capped to the layout time and runs alongside the movement, not
        // awaited.
        var length = Mathf.Min( repositionAnimationClip.length, timeRepos * 1 );
        StartCoroutine(COPlayAnimation(repositionAnimationClip, length));
      }

      float startTime   = Time.realtimeSinceStartup;
      float percent     = 0f;
      // Waits one frame before the first step of the loop.
      yield return null;
      // Keeps stepping until the time is up and percent has reached 1. Once relTime passes 1,
      // every easing clamps to 1, so the final frame places items exactly.
      while ((Time.realtimeSinceStartup - startTime) <= timeRepos || percent < 1f) {
        var relTime = (Time.realtimeSinceStartup - startTime) / timeRepos; // Get the elapsed time.
        if (lognormal) {
          // With timePow 3 and relTime 0.25: (-0.5)^3 = -0.125, times 0.5 plus 0.5 gives 0.4375.
          percent = Mathf.Pow (relTime * 2f - 1f, timePow) * 0.5f + 0.5f;
        } else if (timePow != 1) {
          percent = Mathf.Pow (relTime, timePow);
        } else {
          // Feeds the previous percent back in, so movement slows as it nears 1.
          percent = Mathf.Lerp(percent, 1f, relTime);
        }
        percent = Mathf.Clamp01(percent);

        int x = 0, y = 0;

        int z = 0;
        foreach (var t in transforms) {
          Vector3 pos = GetPos(x, y, count, percent);
          // Each successive child gets a z 0.1 lower: -0.1, -0.2 and so on. Reposition instead
          // keeps the existing z.
          pos.z = (--z) * 0.1f;

          t.localPosition   = pos;
          if (++x >= maxPerLine && maxPerLine > 0) {
            x = 0;
            y++;
          }
        }

        if (scroll != null) scroll.UpdateScrollbars(true);
        yield return null;
      }

      if (showAnimationClip) {
        yield return StartCoroutine(COPlayAnimation(showAnimationClip, timeShowAnimation));
      }
      colliders.ForEach(c=>{c.enabled = true;});
      behaviours.ForEach(c=>{c.enabled = true;});
      
      

      updateItemsInView();
      yield break;
    }

    /// <summary>
    /// Plays the clip on the list's own Animation as "list". With delayedAnimations it also starts
    /// the clip on each child one frame after the previous one, which staggers them. When maxTime
    /// is reached, it sets the animation time to the overshoot past maxTime.
    /// </summary>
    private IEnumerator COPlayAnimation(AnimationClip clip, float maxTime) {
      float startTime = Time.realtimeSinceStartup;
      var animation = GetComponent<Animation>();
      if (animation == null) {
        animation = gameObject.AddComponent<Animation>();
      }
      animation.AddClip(clip, "list");
      animation.Play("list", PlayMode.StopAll);
      if (delayedAnimations) {
        var children = GetChildren();
        Animation anim = null;
        foreach (var child in children) {
          var item = child.GetComponent<UIListItem>();
          anim = item.GetComponent<Animation>();
          if (anim == null) {
            anim = item.gameObject.AddComponent<Animation>();
          }
          anim.AddClip(clip, "delayed");
          anim.Play("delayed", PlayMode.StopAll);
          yield return null;
          // Sets the child's playback time to the elapsed time wrapped by the clip length, so a
          // late child does not restart from the first frame.
          anim["delayed"].time =  (Time.realtimeSinceStartup - startTime) % clip.length;

          // Stops starting further children once maxTime has passed; the rest keep their current
          // animation state.
          if ((Time.realtimeSinceStartup - startTime) > maxTime) {
            break;
          }
        }
        while ((Time.realtimeSinceStartup - startTime) <= maxTime) {
          yield return null;
        }
        if (anim != null) {
          anim["delayed"].time = Time.realtimeSinceStartup - startTime - maxTime;
        }
      } else {
        while ((Time.realtimeSinceStartup - startTime) <= maxTime) {
          yield return null;
        }
        animation["list"].time = Time.realtimeSinceStartup - startTime - maxTime;
      }
    }

    /// <summary>
    /// Places every child at its final cell (percent 1) in one pass, walking x along the line and
    /// wrapping to the next line after maxPerLine.
    /// </summary>
    public void Reposition() {
      // Refresh the child elements list.
      var trans = transform;
      int x = 0, y = 0;

      var transforms = GetChildren();

      int count = transforms.Count;
      foreach (var t in transforms) {
        Vector3 pos = GetPos(x, y, count, 1);
        pos.z = t.localPosition.z;
        t.localPosition   = pos;
        if (++x >= maxPerLine && maxPerLine > 0) {
          x = 0;
          y++;
        }
      }

      var scroll = gameObject.GetParentComponent<UIScrollView>();
      if (scroll != null) {
        scroll.UpdateScrollbars(true);
      }
    }

    private List<Transform> GetChildren() {
      if (sortMethod != null) {
        try {
          // The first argument orders children by the model's sort key or by object name; the
          // second passes the opposite of hideInactive.
          return transform.GetSortedChildren(t=>sortMethod(t.GetComponent<UIListItem>().item) ?? t.gameObject.name, !hideInactive);
        } catch (Exception exc) {
          Debug.LogException(exc);
        }
      }
      return transform.GetSortedChildren(!hideInactive);
    }

    private void OnDrawGizmosSelected() {
      if (!_gizmos) {
        return;
      }
      var trans = transform;
      var items = new List<Transform>();
      for (int i = 0; i < trans.childCount; i++) {
        var child = trans.GetChild(i);
        if (!NGUITools.GetActive(child.gameObject) && hideInactive) {
          continue;
        }
        items.Add(child);
      }

      int count     = items.Count;
      int colums    = 0, rows = 0;
      int itemCount = 0;
      foreach (var t in items) {
        if (!NGUITools.GetActive(t.gameObject) && hideInactive) {
          continue;
        }
        // Uses the same grid walk as Reposition, so the boxes match where items would be placed.
        Vector3 pos = GetPos(colums, rows, count, 1);
        pos.z = t.localPosition.z;
        if (++colums >= maxPerLine && maxPerLine > 0) {
          colums = 0;
          rows++;
        }
        var offset    = Vector3.zero;
        float offsetY = 0f, offsetX = 0f;
        if (UIListUtils.IsTop(cellPivot)) {
          offsetY -= cellHeight * 0.5f;
        } else if (UIListUtils.IsBottom(cellPivot)) {
          offsetY += cellHeight * 0.5f;
        }
        if (UIListUtils.IsRight(cellPivot)) {
          offsetX -= cellWidth * 0.5f;
        } else if (UIListUtils.IsLeft(cellPivot)) {
          offsetX += cellWidth * 0.5f;
        }
        // Undoes the cell pivot shift and cellDelta that GetPos applied, so the red box is drawn
        // around the grid cell itself.
        offset.x = offsetX - cellDelta.x;
        offset.y = offsetY - cellDelta.y;

        itemCount++;
        var s     = transform.lossyScale;
        var offsetP     = transform.position + Vector3.Scale(s, pos + offset);
        Gizmos.color = Color.yellow;
        // Draws as many yellow ticks as the item's order in the list, for example three ticks on
        // the third cell.
        for (int i=0; i < itemCount; ++i) {
          var start    = offsetP + Vector3.Scale(s, new Vector3(i * cellWidth * 0.05f, 0f, 0f));
          var end      = offsetP + Vector3.Scale(s, new Vector3(i * cellWidth * 0.05f, cellHeight * 0.1f, 0f));
          Gizmos.DrawLine(start, end);
        }
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(offsetP, Vector3.Scale(s, new Vector3(cellWidth, cellHeight, 0.01f)) * 0.99f );
      }
    }

    /// <summary>
    /// Percent scales only the per-cell step, so at 0 every item sits on the first cell and at 1 on
    /// its own. Horizontal, centred, maxPerLine 3, count 7, 200-unit cells, x 1, y 2: y = 300 - 400
    /// - 100 = -200 and x = -300 + 200 + 100 = 0.
    /// </summary>
    public Vector3 GetPos(int x, int y, int count, float percent) {
      bool horz       = arrangement == Arrangement.Horizontal;

      float xOffset   = 0f;
      float yOffset   = 0f;

      var colums    = maxPerLine > 0 ? maxPerLine : count;
      var rows      = maxPerLine > 0 ? (int)((count + (maxPerLine - count % maxPerLine)%maxPerLine) / (float)maxPerLine) : 1;

      // Setup vertical alignment.
      if (UIListUtils.IsCenterY(gridPivot)) {
        // In the vertical arrangement x runs down the line and maxPerLine sets the line height, so
        // colums is used here in place of rows.
        yOffset = (horz) ? ((rows) * cellHeight * 0.5f - y * cellHeight * percent - cellHeight * 0.5f) : ((colums) * cellHeight * 0.5f - x * cellHeight * percent - cellHeight * 0.5f);
      } else if (UIListUtils.IsTop(gridPivot)) {
        yOffset = (horz) ? -(y * cellHeight * percent + cellHeight * 0.5f) : -(x * cellHeight * percent + cellHeight * 0.5f);
      } else if (UIListUtils.IsBottom(gridPivot)) {
        yOffset = (horz) ? (y * cellHeight * percent + cellHeight * 0.5f) : (x * cellHeight * percent + cellHeight * 0.5f);
      }

      // Setup item alignment.
      if (UIListUtils.IsTop(cellPivot)) {
        yOffset += cellHeight * 0.5f;
      } else if (UIListUtils.IsBottom(cellPivot)) {
        yOffset -= cellHeight * 0.5f;
      }
      // Setup horizontal alignment.
      if (UIListUtils.IsCenterX(gridPivot)) {
        // Likewise, in the vertical arrangement y steps across columns and rows sets the width to
        // centre on.
        xOffset = (!horz) ? ((-rows) * cellWidth * 0.5f + y * cellWidth * percent + cellWidth * 0.5f) : ((-colums) * cellWidth * 0.5f + x * cellWidth * percent + cellWidth * 0.5f);
      } else if (UIListUtils.IsLeft(gridPivot)) {
        xOffset = (!horz) ? (y * cellWidth * percent + cellWidth * 0.5f) : (x * cellWidth * percent + cellWidth * 0.5f);
      } else if (UIListUtils.IsRight(gridPivot)) {
        xOffset = (!horz) ? -(y * cellWidth * percent + cellWidth * 0.5f) : -(x * cellWidth * percent + cellWidth * 0.5f);
      }
      
      // Setup item alignment.
      if (UIListUtils.IsLeft(cellPivot)) {
        xOffset -= cellWidth * 0.5f;
      } else if (UIListUtils.IsRight(cellPivot)) {
        xOffset += cellWidth * 0.5f;
      }
      
      return new Vector3(
        xOffset + cellDelta.x, 
        yOffset + cellDelta.y, 
        0f
      );
    }

    /// <summary>
    /// Runs the same in-view update that CORepositionItems calls after the layout animation ends.
    /// </summary>
    public void OnItemDrag() {
      updateItemsInView();
    }

    private void updateItemsInView() {
    }
  }
}
