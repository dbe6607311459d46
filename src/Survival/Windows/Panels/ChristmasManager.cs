/*
 * Runs a station panel where the player fills input cells with the first recipe's ingredients.
 * When every cell holds enough, collecting uses up those amounts and rolls two random output gifts
 * plus a dublon amount stored in the station Data. Taking the gifts moves them into the stack
 * container where there is space, credits the dublons and closes the backpack through the back
 * transition. Selection filters limit what may be put or clicked into input cells, and Refresh
 * keeps the collect button and the tree decorations in step with the input quantities. Attach must
 * come before Listen, since it captures the station and its tree.
 */
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Advertising.Interfaces;
using Acme.Analytics;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Containers;
using Containers.Models;
using Survival.Controllers;
using Survival.Drag;
using Survival.Widgets;
using Survival.Widgets.Enums;
using Things.Models;
using Zenject;
using Survival.Controllers;
using System.Collections.Generic;
using Survival.Views.Panels;
using System;
using Containers.Controllers;
using Acme.Gui.Controllers;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Construct.Model;
using Acme.Gui.Abstractions;
using Survival.Signals;
using Survival.Windows;

namespace Survival.Windows.Panels
{
  public partial class ChristmasManager : IBackpack, IPanel
  {
    private int _clicked;
    public partial class Transitions
    {
      public readonly OnBack Back;

      [Inject]
      public Transitions(WindowsController window, OnBack onBack)
      {
        Back = onBack;
      }
    }
    private bool _isButtonActive;
    private readonly UIChristmasPanel _view;
    private readonly SelectionManager _selection;
    private readonly PaidAdvertise _advertise;
    private readonly StationManager _stations;
    private readonly StackContainer _container;
    private readonly LocalizationManager _localization;
    private readonly UIDragItem _dragItem;
    private readonly AnalyticsManager _analytics;
    private readonly Builder _builder;
    private readonly BackpackClose _backpackClose;
    private readonly ScreenStateChange _stateChange;
    private readonly Transitions _transitions;
    private readonly ChristmasGifts _gifts;
    private readonly SaveGameManager _save;

    private Survival.Models.StationInstance _instance;
    private ChristmasTreeView _tree;

    private static bool HasInternet => Application.internetReachability != NetworkReachability.NotReachable;

    public ChristmasManager(UIChristmasPanel view,  SelectionManager selection,
      PaidAdvertise advertise, StationManager stations,
      StackContainer container,LocalizationManager localization, UIDragItem dragItem, AnalyticsManager analytics,
      Builder builder, BackpackClose backpackClose, ScreenStateChange stateChange
      , Transitions transitions, ChristmasGifts gifts, SaveGameManager save)
    {
      _view = view;
      _selection = selection;

      _advertise = advertise;
      _stations = stations;
      _container = container;
      _localization = localization;
      _dragItem = dragItem;
      _analytics = analytics;
      _builder = builder;
      _backpackClose = backpackClose;
      _stateChange = stateChange;
      _transitions = transitions;
      _gifts = gifts;
      _save = save;
    }

    public string Uid
    {
      get {return "Christmas"; }
    }

    // === Methods ==============================================

    public void Attach(Transform parent)
    {
      _view.Attach( parent);
      _instance = _stations.Current;
      // Finds the tree view through the builder by the station uid with its first character
      // removed.
      _tree = FindTree();
    }
    
    public void Detach()
    {
      _view.Detach();
    }

    public void Listen()
    {
      _selection.PutFilter(PutFilter);
      _selection.Filter(FilterClick);
      _selection.Listen(Refresh);
      _selection.Register( _instance.StorageInput );

      
      string header = _localization.Get( "Station." + Uid, _instance.Name );
      
      _view.Listen( header, OnCollect, OnTakeGiftAndClose,OnOpenCell, _dragItem,  _instance.StorageOutput );
      _view.ContainerListen( OnClick, OnDrag, _instance.StorageInput );
      
      _selection.Refresh();
      // Listen always resets the recipe to the first one, which Refresh, RefreshToys and OnCollect
      // also read directly.
      _instance.Manufacture.Recipe = _instance.Recipes[0];

      // A filled first output cell means gifts from an earlier collect are still waiting. In that
      // case the gift window reopens with the stored dublon amount instead of the craft view.
      if (_instance.StorageOutput.Cells[0].Thing != null)
      {
        _view.OpenTakeGiftsWindow(_instance.StorageOutput.Cells,(int) _instance.Data.First(x => x.Key == "Dublons").Value);

      }
      else
      {
        _view.OpenCraftWindow(_instance.Manufacture.Recipe);
      }

      // Only the entries Cell0 and Cell1 are checked, and FirstOrDefault lets either one be
      // missing here.
      for (int i = 0; i < 2; i++)
      {
        var activeData = _instance.Data.FirstOrDefault(f => f.Key == "Cell" + i);
        if (activeData != null && activeData.Value == 1) _view.Deactivate(i, true);
      }
      
      Refresh();
    }


    public void Unlisten()
    {
      _selection.PutUnfilter(PutFilter);
      _selection.Unfilter(FilterClick);
      _selection.Unlisten(Refresh);
      _selection.Unregister( _instance.StorageInput );
      _view.ContainerUnlisten(_instance.StorageInput);
      _view.Unlisten();
    }

    private void OnOpenCell(int index)
    {
      _clicked = index;
      _advertise.Show( Advertise.Video, OnCompleteVideoCell );
    }

    /// <summary>
    /// Marks the cell whose video finished by setting its Data entry to 1. Any other result leaves
    /// the entry untouched.
    /// </summary>
    private void OnCompleteVideoCell(AdvertiseResult advertiseResult)
    {
      if (advertiseResult != AdvertiseResult.Success)
      {
        return;
      }
      var id = "Cell" + _clicked;
      _instance.Data.First(x => x.Key == id).Value = 1;
      
      _view.Deactivate( _clicked, false);

      _analytics.Event("station.container.open", new Dictionary<string, object>()
      {
        {
          "containerindex", _clicked.ToString()
        }
      });
    }
    public ChristmasTreeView FindTree()
    {
      return _builder.Find(_instance.Uid.Remove(0,1)).GetComponent<ChristmasTreeView>();
    }

    /// <summary>
    /// Only puts onto a non-empty input cell are checked. They are refused when there is no recipe,
    /// when nothing is selected, when a different thing is selected, or when the stacks would
    /// overflow. For example, a cell of 8 plus a selection of 5 with a stack size of 10 makes 13
    /// and is refused. Every other put is allowed.
    /// </summary>
    private bool PutFilter( Cell cell, int index, CellContainer storage ) {
      
      if( storage.Storage.Uid == _instance.StorageInput.Uid &&
          cell != null && cell.Thing != null ) {

        if( _instance.Manufacture.Recipe == null ) { 
          return false;
        }

        Cell selected = storage.Storage.Selected;
        if( selected != null && selected.Thing != null ) {
          if(selected.Thing.Uid.Uid != cell.Thing.Uid.Uid ) {
            return false;
          }
        }
        else {
          return false;
        }

        if( cell.Thing == null ) {
          return true;
        }
        if(cell.Quantity + selected.Quantity > selected.Thing.StackSize ) {
          return false;
        }
      }   
      return true;
    }

    /// <summary>
    /// For a non-empty cell in the input storage, the thing must match the recipe ingredient at the
    /// same index. The target quantity plus the clicked quantity must also fit the stack size. All
    /// other clicks pass, and a recipe must already be set, which Listen ensures.
    /// </summary>
    private bool FilterClick( Cell cell, int index, CellContainer storage ) {

      if( storage.Storage.Uid == _instance.StorageInput.Uid &&
          cell != null && cell.Thing != null ) {

        Ingredient ingredient = _instance.Manufacture.Recipe.Consume[index];
        Cell target = storage.Storage.Cells[index];
        if( ingredient.Thing.Uid != cell.Thing.Uid.Uid ) {
          return false;
        }
        if( target.Thing == null) {
          return true;
        }
        if( target.Quantity + cell.Quantity > cell.Thing.StackSize ) {
          return false;
        }
      }
      return true;
    }

    public void OnCollect( )
    {

      // _isButtonActive comes from the last Refresh, so collecting is ignored until every
      // ingredient amount is present.
      if (_isButtonActive)
      {
        GenerateGifts();

        // Input cell i pays ingredient i's amount: an amount of 3 taken from a cell of 5 leaves 2.
        for (var i = 0; i < _instance.Recipes[0].Consume.Length; i++)
        {
          _instance.StorageInput.Cells[i].Remove(_instance.Recipes[0].Consume[i].Amount);
        }

        _selection.Refresh();
        _view.OpenTakeGiftsWindow(_instance.StorageOutput.Cells,(int) _instance.Data.First(x => x.Key == "Dublons").Value);

       
      }

    }

    private void OnTakeGiftAndClose()
    {
      // Gifts that do not fit in the container stay in their output cell.
      var storageData = _instance.StorageOutput.Cells[0];
      if (_container.IsEnoughSpace(storageData.Thing.Uid,storageData.Quantity))
      {
        _container.Put(storageData.Thing.Uid,storageData.Quantity);
        storageData.Reset();
      }

      storageData = _instance.StorageOutput.Cells[1];
      // The second gift and the dublons are paid only when the view reports the matching video
      // button, 1 and 0 respectively, as disabled.
      if (_view.IsVideoButtonEnable(1) == false)
      { 
        if (_container.IsEnoughSpace(storageData.Thing.Uid, storageData.Quantity))
        {
          _container.Put(storageData.Thing.Uid, storageData.Quantity);
          storageData.Reset();
        }
      }


      

      if (_view.IsVideoButtonEnable(0) == false)
      {
        _save.GetPlayer().Dublon += (int)_instance.Data.First(x => x.Key == "Dublons").Value;

      }

      // Both cell flags are set back to 0 after each take, so the next round starts with them
      // reset.
      for (int i = 0; i <2; i++)
      {
        _instance.Data.First(x=> x.Key == "Cell"+i).Value = 0;
      }

      _selection.Refresh();
      // Notifies listeners of the output storage after its cells changed.
      _instance.StorageOutput.Fire();

      _view.OpenCraftWindow(_instance.Recipes[0]);
      _backpackClose.Fire();
      _stateChange.Fire ( ScreenState.None );
      _transitions.Back.Fire();
    }
    private void Refresh()
    {
      // Starts true and turns false at the first short ingredient. Amounts 2 and 3 against cells
      // holding 2 and 1 turn it false at index 1.
      _isButtonActive = true;
      for (int i = 0; i < _instance.Recipes[0].Consume.Length; i++)
      {
        if (_instance.StorageInput.Cells[i].Quantity < _instance.Recipes[0].Consume[i].Amount)
        {
          _isButtonActive = false;
          break;
        }
      }

      RefreshToys();
      _view.SetActiveCollect(_isButtonActive);
      _view.Refresh(_instance.StorageInput);
      _view.Refresh(_instance.StorageOutput); 
    }

    /// <summary>
    /// Tree decoration i is shown exactly when input cell i holds enough of ingredient i.
    /// </summary>
    private void RefreshToys()
    {
      for (int i = 0; i < _instance.Recipes[0].Consume.Length; i++)
      {
        if (_instance.StorageInput.Cells[i].Quantity <_instance.Recipes[0].Consume[i].Amount)
        {
          _tree.Hide(i);
        }
        else
        {
          _tree.Show(i);
        }
      }
    }

    public void GenerateGifts()
    {
      // Unity's integer Random.Range excludes its upper bound. The index therefore covers the
      // whole list, the first gift gets 1 to 4 items, the second 10 to 19, and the dublon reward
      // is 50 to 149. The two gifts are drawn independently and may be the same type.
      int index = UnityEngine.Random.Range(0, _gifts.List.Count);
      ThingType thingType = _gifts.List[index];
      int quantity = UnityEngine.Random.Range(1, 5);
      Item item = _gifts.Get(thingType);
      _instance.StorageOutput.Cells[0].Set(item,quantity,0);
      
      
      index = UnityEngine.Random.Range(0, _gifts.List.Count);
      thingType = _gifts.List[index];
      quantity = UnityEngine.Random.Range(10, 20);
      item = _gifts.Get(thingType);
      _instance.StorageOutput.Cells[1].Set(item,quantity,0);

      quantity = UnityEngine.Random.Range(50, 150);
      _instance.Data.First(x => x.Key == "Dublons").Value = quantity;
    }
    
    private void OnClick( int index, IStorage storage)
    {
      _selection.OnClick(index, storage);
    }
    private void OnDrag( int index, IStorage storage)
    {
      _selection.OnDrag(index, storage);
    }
  }
}
