/*
 * Mirrors a Unity transform hierarchy as a tree of windows. Each object carrying an
 * IInteractableWindow becomes a child WindowData keyed by its uid, and the interactable components
 * found below it, down to the next window, belong to it. Each node also keeps an ordered list of
 * registered uids, and that order decides which component SelectComponent returns. Refresh clears
 * the node and rebuilds it from its transform, so the nested nodes are new objects afterwards.
 * GetSelectedWindow descends to the deepest active window, and SelectComponent then picks that
 * window's component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InteractableInterface.Interfaces;
using UnityEngine;

namespace InteractableInterface.Models
{
   public partial class WindowData
   {
      public IInteractableWindow Window;
      /// <summary>
      /// Dot-joined window uids from the root down, e.g. a root "Main" with child "Shop" gives
      /// "Main.Shop".
      /// </summary>
      public string WindowPath;
      
      private readonly Dictionary<string, WindowData> _windows = new Dictionary<string, WindowData>();
      private readonly List<ComponentData> _components = new List<ComponentData>();

      private readonly List<string> _componentsSelectedUid = new List<string>();

      /// <summary>
      /// Kept with _transform so that the parameterless Refresh can rebuild the node later.
      /// </summary>
      private Action<string, string> _onPress;
      private readonly Transform _transform;
      
      public WindowData(Transform thisTransform, string parentPath, Action<string, string> onPress)
      {
         _transform = thisTransform;
         _onPress = onPress;
         
         Refresh(thisTransform, parentPath, onPress);
      }

      /// <summary>
      /// Uses an empty parent path, so after this rebuild the node's WindowPath is its own uid
      /// alone.
      /// </summary>
      internal void Refresh()
      {
         Refresh(_transform, string.Empty, _onPress);
      }

      private void Refresh(Transform thisTransform, string parentPath, Action<string, string> onPress)
      {
         // Clear also drops the registered uids, so registrations must be added again after a
         // rebuild.
         Clear();
         
         Window = thisTransform.GetComponent<IInteractableWindow>();

         if (string.IsNullOrEmpty(parentPath))
         {
            WindowPath = Window.WindowUid;
         }
         else
         {
            WindowPath = parentPath + "." + Window.WindowUid;
         }
         
         FindAllChild(thisTransform, onPress);
      }

      private void FindAllChild(Transform transform, Action<string, string> onPress)
      {
         var childCount = transform.childCount;

         for (var i = 0; i < childCount; i++)
         {
            var child = transform.GetChild(i);
            // A child holding a window becomes a nested node that scans its own subtree, so this
            // scan does not descend into it.
            var window = child.GetComponent<IInteractableWindow>();

            if (window != null)
            {
               try
               {
                  _windows.Add(window.WindowUid, new WindowData(child, WindowPath, onPress));
               }
               catch (Exception)
               {
                  // A duplicate uid among sibling windows makes Dictionary.Add throw; the
                  // exception is rethrown with a message naming both the duplicate and this
                  // window's uid.
                  throw new Exception(string.Format("[WindowData : {1}] Can't dublicate window with uid: '{0}'", window.WindowUid, Window.WindowUid));
               }
            }
            else
            {
               // Several components on one object each get their own ComponentData sharing the
               // same transform, which is cast to RectTransform.
               var components = child.GetComponents<IInteractableComponent>();

               if (components != null)
               {
                  foreach (var component in components)
                  {
                     _components.Add(new ComponentData(component, (RectTransform) child ,WindowPath, onPress));
                  }
               }
               // The scan keeps descending through children that are not windows, so deeply nested
               // components still belong to this window.
               FindAllChild(child, onPress);
            }
         }
      }

      /// <summary>
      /// Attaches the callback to this window and, recursively, to all nested windows; components
      /// subscribed to presses when their ComponentData was built.
      /// </summary>
      public void Listen(Action onUpdate)
      {
         Window.Listen(onUpdate);
         foreach (var pair in _windows)
         {
            pair.Value.Listen(onUpdate);
         }
      }
      
      /// <summary>
      /// Recursively detaches windows and components, skipping a missing Window on this node.
      /// </summary>
      public void Unlisten()
      {
         if (Window != null)
         {
            Window.Unlisten();
         }

         foreach (var pair in _windows)
         {
            pair.Value.Unlisten();
         }
         foreach (var component in _components)
         {
            component.IComponent.Unlisten();
         }
      }

      public WindowData GetWindow(string uid)
      {
         return !_windows.ContainsKey(uid) ? null : _windows[uid];
      }

      /// <summary>
      /// Duplicates are ignored, so each uid keeps its first registration position.
      /// </summary>
      public void AddSelectedComponent(string componentUid)
      {
         if (_componentsSelectedUid.Contains(componentUid))
         {
            return;
         }
         
         _componentsSelectedUid.Add(componentUid);
      }

      public void RemoveSelectedComponent(string componentUid)
      {
         if (!_componentsSelectedUid.Contains(componentUid))
         {
            return;
         }

         _componentsSelectedUid.Remove(componentUid);
      }

      /// <summary>
      /// Walks registered uids in order and returns the first one whose component is active in the
      /// hierarchy; e.g. with uids ["a","b"] and a's object inactive, b's component is returned.
      /// </summary>
      public ComponentData SelectComponent()
      {
         var selectedCount = _componentsSelectedUid.Count;

         for (var i = 0; i < selectedCount; i++)
         {
            var uid = _componentsSelectedUid[i];

            // An empty uid stops the search at once and nothing is selected.
            if (String.IsNullOrEmpty(uid))
            {
               return null;
            }

            var componentsCount = _components.Count;

            for (var j = 0; j < componentsCount; j++)
            {
               try
               {
                  if (_components[j].IComponent.ComponentUid == uid && _components[j].Transform.gameObject.activeInHierarchy)
                  {
                     return _components[j];
                  }
               }
               catch (NullReferenceException e)
               {
                  // A null reference during the check, such as a component without its transform,
                  // is logged and ends the search with null.
                  Debug.Log(
                     $"Null in [WindowData.SelectComponent] {e.Message}");
                  return null;
               }
            }
         }

         return null;
      }

      /// <summary>
      /// Pre-order list of this node and every nested node; ComponentUids refers to each node's own
      /// uid list rather than a copy.
      /// </summary>
      internal List<Path> GetAllNeedSelect()
      {
         List<Path> paths;
         paths = new List<Path>{ new Path{WindowPath = WindowPath, ComponentUids = _componentsSelectedUid}};
         
         foreach (var window in _windows.Values)
         {
            paths.AddRange(window.GetAllNeedSelect());
         }

         return paths;
      }

      public ComponentData GetSelectedComponent()
      {
         // Returns the last component reporting IsSelected, or null if none does.
         return _components.LastOrDefault(f => f.IComponent.IsSelected);
      }

      /// <summary>
      /// Replaces each active child window with its deepest active descendant, then prefers the
      /// last candidate that has a selectable component. Otherwise it takes the last candidate in
      /// dictionary enumeration order, and returns null when no child window is active.
      /// </summary>
      public WindowData GetSelectedWindow()
      {
         var windows = new List<WindowData>();

         foreach (var window in _windows.Values)
         {
            if (!window.Window.IsActive)
            {
               continue;
            }

            var data = window.GetSelectedWindow();
            windows.Add(data != null ? data : window);
         }
         
         if (windows.Count <= 0)
         {
            return null;
         }
        
         var selected = windows.LastOrDefault(f => f.SelectComponent() != null);
         return selected != null ? selected : windows[windows.Count - 1];
      }

      private void Clear()
      {
         _windows.Clear();
         _components.Clear();
         _componentsSelectedUid.Clear();
      }

      public RectTransform GetComponent(string componentUid)
      {
         // Searches only this node's own components, not nested windows, and returns the first
         // transform with a matching uid, or null.
         for (var i = 0; i < _components.Count; i++)
         {
            var component = _components[i];
            if (component.IComponent.ComponentUid == componentUid)
            {
               return component.Transform;
            }
         }

         return null;
      }
   }
}
