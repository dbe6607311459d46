using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Survival.Controllers;
using Survival.Data;
using Survival.Data.Enums;
using Survival.Drag;
using Survival.Helpers;
using Survival.Models;
using Survival.Models.Enums;
using Survival.Prefabs;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Containers.Models;
using Survival.Containers;
using Container = Containers.Controllers.Container;
using Manager = Containers.Controllers.Container;
using Survival.Widgets;
using Survival.Widgets.Enums;
using Statistics.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Belt = Survival.Controllers.Belt;
using System.Runtime.Remoting.Messaging;
using Acme.Containers;
using Acme.Localization.Controllers;
using Acme.Programming.Pause.Signals;
using CampFire.Interfaces;
using Car;
using Other;
using Survival.Adapters.Interface;
using Survival.Installers;
using Survival.Localization;
using Survival.Sandbox;
using WorldSituationData;
using Pause = Installers.Pause;

namespace Survival.Windows
{
  public partial class BackpackManager : AbstractWindowManager, IOpen<string>
  {
    public BackpackManager( UIBackpackView view, Transitions transitions,
      List<IBackpack> panels,ScreenStateChange stateChange, AnalyticsManager analitics, BackpackClose backpackClose, UIDragItem dragItem,
      StatisticsInc statisticsInc, DragInventoryManager inventoryManager, LowStatusSignal lowStatus, BonfireTutorial onBonfireTutorial, InterstitialController interstitialController ) : base( view )
    {
      _view = view;
      _transitions = transitions;
      _panels = panels;
      _stateChange = stateChange;
      _analitics = analitics;
      _backpackClose = backpackClose;
      _statisticsInc = statisticsInc;
      _inventoryManager = inventoryManager;
      _lowStatus = lowStatus;
      _interstitialController = interstitialController;
      _onBonfireTutorial = onBonfireTutorial;
      dragItem.gameObject.SetActive( true );
      _inventory = Find( "DragInventoryExtendable" );
      _panels.Remove( _inventory );
      foreach (var save in _panels)
      {
        D.Log("PANEL",save.Uid);
      }

    }

    public void Open( string panel )
    {
      if( _active != null ) {
        _active.Detach();
      }
      _panel = panel;
      _view.AttachMain( _inventory );
      _active = Find( panel );
      _view.AttachSecondary( _active );
    }

    private IBackpack Find( string search )
    {
      return _panels.Single( x => x.Uid == search ); 
      
    }
    public override void Listen()
    {
      try
      {
        _openTime = DateTime.Now;
        _view.Listen(OnClose);

        if (_active != null)
        {
          _active.Listen();
        }
        _lowStatus.Listen(SomeMethod);
        _inventory.Listen();
        _onBonfireTutorial.Listen(OnBonfireTutorial);
      }
      catch (InvalidProgramException exception)
      {
        Debug.LogError("Error in [BackpackManager.Listen]");
      }
      
    }
    public override void Unlisten()
    {
      _view.Unlisten();

      if( _active != null ) {
        _active.Unlisten();
      }
      _lowStatus.Unlisten(SomeMethod);
      _inventory.Unlisten();
      _onBonfireTutorial.Unlisten(OnBonfireTutorial);

    }

    private void OnBonfireTutorial(bool cond)
    {
      _isBonfireTutorial = cond;
    }
    private void SomeMethod(bool cond, string statusUid)
    {
      _transitions.Back.Listen(_inventoryManager.ResetBlink);
      _bool = true;
    }
    public void OnClose( )
    {

      switch (_panel)
      {
        case "InventoryInfo":
        case "InventoryInfoNEW":
          string time = TimeManager.RoundTime((DateTime.Now-_openTime).TotalSeconds);
          _analitics.Event("window.look." + _panel, new Dictionary<string, object>()
          {
            {"Time" , time}
          });
          break;
        case "DropContainer":
        case "DropContainerClosed":
          break;
        default:
          _backpackClose.Fire();
          break;
      }
      
      _stateChange.Fire(ScreenState.None);
      _statisticsInc.Fire("interface.backpack.exit");
      _transitions.Back.Fire();
      if (_bool)
      {
        _transitions.Back.Unlisten(_inventoryManager.ResetBlink);
        _bool = false;
      }

      _interstitialController.Show();
    }

    #region Transitions

    public partial class Transitions
    {
      public Transitions(
        WindowsController window, OnBack onBack)
      {
        Back = onBack;
      }
    }

    #endregion
  }
}
