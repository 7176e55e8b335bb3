/*
 * Keeps a flat list of the active top-level widgets found under a root transform, and answers
 * touch-point and name lookups against that list. Lookups see only what the last UpdateList call
 * collected, so UpdateList must run after the hierarchy changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.UI
{
  public class UIWidgetCollection
  {
    private List<UIWidget> _widgets = new List<UIWidget>();

    public UIWidgetCollection()
    {
    }

    public int WidgetCount { get { return _widgets.Count; } }
    public IEnumerable<UIWidget> Widgets { get { return _widgets; } }
    /// <summary>
    /// Looks deeper only through children that have no UIWidget. A child that has one is added only
    /// if it is active, and its own children are not walked here.
    /// </summary>
    private void JoinList(Transform root)
    {
      for (int i = 0; i < root.childCount; i++)
      {
        Transform child = root.GetChild(i);
        UIWidget widget = child.GetComponent<UIWidget>();
        if (widget == null)
          JoinList(child);
        else if (widget.gameObject.activeInHierarchy)
          _widgets.Add(widget);
      }
    }

    public void UpdateList(Transform root)
    {
      _widgets.Clear();
      JoinList(root);
    }

    public UIWidget FindWidget(int touchX, int touchY)
    {
      // Scans backwards so that a widget later in hierarchy order gets the hit first; for example,
      // index 3 is checked before index 1.
      for (int i = _widgets.Count - 1; i >= 0; i--)
      {
        UIWidget hit = _widgets[i].GetWidgetAt(touchX, touchY);
        if (hit != null)
          return hit;
      }
      return null;
    }

    public T FindWidget<T>(string name, bool deepSearch) where T : UIWidget
    {
      foreach (UIWidget widget in Widgets)
      {
        if (widget.name.Equals(name))
        {
          // Prepare runs only on a direct name match. A widget found by the deep pass is returned
          // as its lookup gave it.
          widget.Prepare();
          return (T)widget;
        }
      }
      // The nested search runs only after no top-level name matched.
      if (deepSearch)
      {
        foreach (UIWidget widget in Widgets)
        {
          UIWidget found = widget.FindWidget<T>(name, deepSearch);
          if (found != null) return (T)found;
        }
      }
      return null;
    }

    public void Cache()
    {
      foreach (UIWidget widget in Widgets)
        widget.Cache();
    }
  }
}
