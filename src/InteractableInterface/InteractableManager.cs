/*
 * Tracks which interactive UI component is selected inside a tree of nested windows built from the
 * view's transform, and publishes the selection and every click through two observables named
 * ComponentSelect and ComponentClicked. Register and unregister signals add or remove component
 * uids under a dot-separated window path. Each change is applied to the WindowData tree and also
 * recorded in _waitRegister. Window updates and tree refreshes lead to UpdateState, which finds
 * the deepest active window, picks its first selectable registered component, and tells the view
 * to deselect the old one and select the new one. The unload signal removes the subscriptions made
 * in Init and Listen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InteractableInterface.Models;
using InteractableInterface.Signals;
using LoadLevelManager.Signals;
using Observer;
using Observer.Models;
using Survival.Signals;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace InteractableInterface
{
   public partial class InteractableManager
   {
      /// <summary>
      /// Splits window paths on dots; RemoveEmptyEntries drops empty segments, so an empty path
      /// yields an empty array.
      /// </summary>
      private readonly char[] _separator = {'.'};
      private WindowData _windows;
      /// <summary>
      /// Path segments of the window chosen by the last UpdateState; PathEquals compares against it
      /// to decide whether a registration touches the window currently shown.
      /// </summary>
      private List<string> _windowsOpened = new List<string>();
      /// <summary>
      /// Last screen state received from the signal; only Select reads it, to work out the
      /// isDefault flag.
      /// </summary>
      private ScreenState _state;

      private readonly InteractableInterface.View.InteractableView _view;
      private readonly UpdateInterfaceTree _updateTree;
      private readonly ScreenStateChange _screenStateChange;
      private readonly UnregisterInteractable _unregisterInteractable;
      private readonly RegisterInteractable _registerInteractable;
      private readonly UnloadLevel _onUnLoadLevel;

      private readonly ObserverManager _observerManager;
      /// <summary>
      /// Both observables are registered by name with the ObserverManager, and other classes such
      /// as the tutorial analytics look them up with the same strings.
      /// </summary>
      private readonly Observable<Select> _observableComponentSelect = new Observable<Select>("ComponentSelect", true);
      private readonly Observable<Select> _observableComponentClicked = new Observable<Select>("ComponentClicked", true);

      /// <summary>
      /// The setter publishes through the observable, so every assignment notifies observers even
      /// when the value is unchanged.
      /// </summary>
      private Select _componentSelect
      {
         get { return _observableComponentSelect.Value; }
         set { _observableComponentSelect.SetValue(value); }
      }

      private Select _componentClicked
      {
         get { return _observableComponentClicked.Value; }
         set { _observableComponentClicked.SetValue(value); }
      }

      /// <summary>
      /// Every registration keyed by its window path string, each uid at most once per path; Init
      /// replays these entries into the freshly built tree.
      /// </summary>
      private readonly Dictionary<string,List<string>> _waitRegister = new Dictionary<string, List<string>>();
      
      public InteractableManager(ObserverManager observerManager, 
         InteractableInterface.View.InteractableView view,
         UpdateInterfaceTree updateTree,
         UnregisterInteractable unregisterInteractable,
         RegisterInteractable registerInteractable,
         ScreenStateChange screenStateChange,
         UnloadLevel onUnLoadLevel)
      {
         _observerManager = observerManager;
         
         _view = view;
         _updateTree = updateTree;
         _unregisterInteractable = unregisterInteractable;
         _registerInteractable = registerInteractable;
         _onUnLoadLevel = onUnLoadLevel;
         _screenStateChange = screenStateChange;
         
         // Registered before Init, so the first UpdateState pass already publishes through
         // registered observables.
         _observerManager.RegisterObservable(ref _observableComponentSelect);
         _observerManager.RegisterObservable(ref _observableComponentClicked);
         Init();
      }

      private void Init()
      {
         // Building the root WindowData walks the whole view hierarchy, and OnPress is handed to
         // each component so its presses come back here.
         _windows = new WindowData(_view.transform, string.Empty, OnPress);
         _windows.Listen(Update);
         
         foreach (var pair in _waitRegister)
         {
            foreach (var componentUid in pair.Value)
            {
               AddComponent(pair.Key, componentUid);
            }
         }
         
         Listen();
         // Runs a first selection pass once the tree exists and the listeners are attached.
         Update();
      }

      private void Listen()
      {
         _updateTree.Listen(Refresh);
         _registerInteractable.Listen(AddSelectComponent);
         _unregisterInteractable.Listen(RemoveSelectComponent);
         _onUnLoadLevel.Listen(Dispose);
         _screenStateChange.Listen(UpdateState);
      }

      private void Dispose()
      {
         _view.Unlisten();
         _windows.Unlisten();
         _updateTree.Unlisten(Refresh);
         _registerInteractable.Unlisten(AddSelectComponent);
         _unregisterInteractable.Unlisten(RemoveSelectComponent);
         _onUnLoadLevel.Unlisten(Dispose);
         _screenStateChange.Unlisten(UpdateState);
      }

      private void Refresh()
      {
         // Collects each window's path with its registered uids before Refresh clears and rebuilds
         // the tree, then feeds them back through AddSelectComponent.
         var paths = _windows.GetAllNeedSelect();
         // Detaches the old windows and components before the rebuild; Listen then attaches Update
         // to the newly built windows.
         _windows.Unlisten();
         _windows.Refresh();
         _windows.Listen(Update);

         foreach (var path in paths)
         {
            foreach (var uid in path.ComponentUids)
            {
               AddSelectComponent(path.WindowPath, uid);
            }
         }
         
         Update();
      }

      /// <summary>
      /// Signal handler for screen changes; it only stores the state and is separate from the
      /// parameterless UpdateState overload.
      /// </summary>
      private void UpdateState(ScreenState state)
      {
         _state = state;
      }

      public void Update()
      {
         // Passes the parameterless UpdateState overload to the view as a callback; the view
         // decides when it runs.
         _view.UpdateState(UpdateState);
      }

      private void OnPress(string path, string componentUid)
      {
         // Each press replaces the value, which publishes it through the ComponentClicked
         // observable.
         _componentClicked = new Select
         {
            Path = path,
            ComponentUid = componentUid
         };
      }

      /// <summary>
      /// Remembers the component selected in the previously opened window, recomputes the opened
      /// window path, picks that window's component and updates the view only when the choice
      /// differs from the last published one.
      /// </summary>
      private void UpdateState()
      {
         ComponentData oldData = null;
         WindowData window;
         
         if (_windowsOpened.Count > 0)
         {
            window = GetWindow(_windowsOpened.ToArray());
            oldData = window.GetSelectedComponent();
            _windowsOpened.Clear();
         }

         var parent = _windows;
         // Repeatedly replaces parent with its selected child window until none is returned,
         // appending that window's path segments each time.
         while (GetSelectedWindow(ref parent))
         {
            _windowsOpened.AddRange(GetPath(parent.WindowPath));
         }

         var data = parent.SelectComponent();
         
         if (data != null)
         {
            // For example, if the last published value was Main.Shop/buy and the new pick is
            // Main.Shop/sell, the old component is deselected and sell is selected; if they match,
            // the view is not called.
            if (_componentSelect.Path != data.IComponent.Path || _componentSelect.ComponentUid != data.IComponent.ComponentUid)
            {
               if (oldData != null)
               {
                  Deselect(oldData);
               }
               Select(data);
            }

            // Published on every pass, even when nothing changed.
            _componentSelect = new Select(data);
         }
         else
         {
            if (oldData != null)
            {
               Deselect(oldData);
            }
            // Select(null) still reaches the view, and the published value keeps the window path
            // with an empty uid.
            Select(null);
            _componentSelect = new Select{Path = parent.WindowPath, ComponentUid = string.Empty};
         }
      }

      private void Deselect(ComponentData component)
      {
         _view.Deselect(component);
      }

      private void Select(ComponentData component)
      {
         // isDefault is true only while the last received state is ScreenState.None.
         var isDefault = _state == ScreenState.None;
         _view.Select(component, isDefault);
      }

      public RectTransform GetComponentTransform(string windowsPath, string componentUid)
      {
         // Resolves the window from the dotted path, then looks the uid up among that window's own
         // components.
         var paths = windowsPath.Split(_separator, StringSplitOptions.RemoveEmptyEntries);
         var window = GetWindow(paths);
         return window.GetComponent(componentUid);
      }
      
      /// <summary>
      /// Applies the registration to the current tree and records it in _waitRegister so that Init
      /// can replay it.
      /// </summary>
      public void AddSelectComponent(string windowsPath, string componentUid)
      {
         AddComponent(windowsPath, componentUid);
         
         AddToWaitList(windowsPath, componentUid);
      }

      /// <summary>
      /// Returns false when the path resolves to no window. If the path is the opened window, the
      /// selection is recomputed and the view is told only when the chosen uid differs from the
      /// component already selected there.
      /// </summary>
      private bool AddComponent(string windowsPath, string componentUid)
      {
         var paths = windowsPath.Split(_separator, StringSplitOptions.RemoveEmptyEntries);
         var window = GetWindow(paths);

         if (window != null)
         {
            window.AddSelectedComponent(componentUid);

            if (PathEquals(paths))
            {
               var oldComponent = window.GetSelectedComponent();
               var data = window.SelectComponent();
               if (data != null)
               {
                  if (oldComponent == null || oldComponent.IComponent.ComponentUid != data.IComponent.ComponentUid)
                  {
                     Select(data);
                  }
               }
            }
            return true;
         }
         return false;
      }

      public void RemoveSelectComponent(string windowsPath, string componentUid)
      {
         RemoveComponent(windowsPath, componentUid);
         
         RemoveAtWaitList(windowsPath, componentUid);
      }

      /// <summary>
      /// In the opened window, whatever component is currently selected there is deselected before
      /// the uid is removed, whether or not it is the removed one.
      /// </summary>
      private bool RemoveComponent(string windowsPath, string componentUid)
      {
         var paths = windowsPath.Split(_separator, StringSplitOptions.RemoveEmptyEntries);
         var window = GetWindow(paths);
         if (window != null)
         {
            if (PathEquals(paths))
            {
               var component = window.GetSelectedComponent();
               if (component != null)
               {
                  Deselect(component);
               }
            }
            
            window.RemoveSelectedComponent(componentUid);
            return true;
         }
         return false;
      }

      /// <summary>
      /// A uid is added at most once per path; a new path gets a fresh list.
      /// </summary>
      private void AddToWaitList(string windowPath, string componentUId)
      {
         if (_waitRegister.ContainsKey(windowPath))
         {
            if (!_waitRegister[windowPath].Contains(componentUId))
            {
               _waitRegister[windowPath].Add(componentUId);
            }
         }
         else
         {
            _waitRegister.Add(windowPath, new List<string> {componentUId});
         }
      }
      
      /// <summary>
      /// Only the uid is removed; the path key stays even when its list becomes empty.
      /// </summary>
      private void RemoveAtWaitList(string windowPath, string componentUId)
      {
         if (_waitRegister.ContainsKey(windowPath))
         {
            _waitRegister[windowPath].Remove(componentUId);
         }
      }

      /// <summary>
      /// An empty path returns null. The first segment is looked up among the root's direct
      /// children, and while lookups succeed each later segment is looked up among the previous
      /// result's children.
      /// </summary>
      private WindowData GetWindow(string[] path)
      {
         WindowData parent = null;
         
         var length = path.Length;

         for (var j = 0; j < length; j++)
         {
            if (parent == null)
            {
               parent = _windows.GetWindow(path[j]);
            }
            else
            {
               parent = parent.GetWindow(path[j]);
            }
         }

         return parent;
      }

      /// <summary>
      /// Moves the ref argument to the selected child window and returns true; otherwise the
      /// argument is left unchanged.
      /// </summary>
      private bool GetSelectedWindow(ref WindowData window)
      {
         var selectWindow = window.GetSelectedWindow();

         if (selectWindow != null)
         {
            window = selectWindow;
            return true;
         }

         return false;
      }

      /// <summary>
      /// True only for an element-wise match of equal length, e.g. ["Main","Shop"] against an
      /// opened path of ["Main","Shop"]; ["Main"] fails on length.
      /// </summary>
      private bool PathEquals(string [] path)
      {
         if (path.Length != _windowsOpened.Count)
         {
            return false;
         }

         return !_windowsOpened.Where(
               (t, i) => path[i] != t)
            .Any();
      }

      /// <summary>
      /// Splits on the same dot separator as _separator, dropping empty segments.
      /// </summary>
      private string[] GetPath(string path)
      {
         return path.Split(new []{"."},StringSplitOptions.RemoveEmptyEntries);
      }
   }

   /// <summary>
   /// One window's path with the uids registered in it, as collected by
   /// WindowData.GetAllNeedSelect.
   /// </summary>
   internal class Path
   {
      public string WindowPath;
      public List<string> ComponentUids;
   }
}
