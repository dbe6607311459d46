/*
 * Shows the backpack window, pairing the extendable inventory panel as the main panel with one
 * secondary panel chosen by uid. Open must run before Listen, because Listen subscribes the
 * secondary panel only when one is set. Listen and Unlisten add and remove the view, panel,
 * low-status and bonfire-tutorial subscriptions as matching pairs. On close, the panel uid decides
 * whether an analytics event or the backpack-close signal is sent. The window then leaves through
 * the back transition, which can carry a blink-reset handler that was added by a low-status
 * signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Gui.Abstractions;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Survival.Controllers;
using Survival.Drag;
using Survival.Helpers;
using Survival.Models;
using Survival.Signals;
using Survival.Views;
using Survival.Views.Panels;
using Containers.Models;
using Survival.Widgets;
using Survival.Widgets.Enums;
using Statistics.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Acme.Localization.Controllers;
using Other;
using Pause = Installers.Pause;

namespace Survival.Windows
{
  public partial class BackpackManager : AbstractWindowManager, IOpen<string>
  {
    private readonly UIBackpackView _view;
    private readonly Transitions _transitions;
    private readonly List<IBackpack> _panels;
    private readonly ScreenStateChange _stateChange;
    private readonly AnalyticsManager _analitics;
    private readonly BackpackClose _backpackClose;
    private readonly StatisticsInc _statisticsInc;
    private readonly DragInventoryManager _inventoryManager;
    private readonly LowStatusSignal _lowStatus;
    private readonly InterstitialController _interstitialController;
    private readonly BonfireTutorial _onBonfireTutorial;
    private readonly IBackpack _inventory;
    private IBackpack _active;
    private string _panel;
    private DateTime _openTime;
    private bool _isBonfireTutorial;
    private bool _resetBlinkOnBack;

    /// <summary>
    /// Activates the shared drag item and resolves the extendable inventory panel. It then removes
    /// that panel from the injected list, so later Find calls see only secondary panels. The
    /// removal changes the list instance that was passed in, so a later Find for that uid throws.
    /// </summary>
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
      foreach (var panel in _panels)
      {
        D.Log("PANEL",panel.Uid);
      }

    }

    /// <summary>
    /// Detaches the previous secondary panel before replacing it and reattaches the main inventory
    /// on every call.
    /// </summary>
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

    /// <summary>
    /// Single needs exactly one panel with the uid and throws an InvalidOperationException when
    /// there are none or several.
    /// </summary>
    private IBackpack Find( string search )
    {
      return _panels.Single( x => x.Uid == search ); 
      
    }
    public override void Listen()
    {
      try
      {
        // Start time that OnClose reads to report how long an info panel stayed open.
        _openTime = DateTime.Now;
        _view.Listen(OnClose);

        // The secondary panel is subscribed only if Open has already set it.
        if (_active != null)
        {
          _active.Listen();
        }
        _lowStatus.Listen(OnLowStatus);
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
      _lowStatus.Unlisten(OnLowStatus);
      _inventory.Unlisten();
      _onBonfireTutorial.Unlisten(OnBonfireTutorial);

    }

    private void OnBonfireTutorial(bool cond)
    {
      _isBonfireTutorial = cond;
    }
    /// <summary>
    /// Each low-status signal hooks ResetBlink onto the back transition. The flag lets OnClose
    /// remove that handler after it fires back.
    /// </summary>
    private void OnLowStatus(bool cond, string statusUid)
    {
      _transitions.Back.Listen(_inventoryManager.ResetBlink);
      _resetBlinkOnBack = true;
    }
    public void OnClose( )
    {

      switch (_panel)
      {
        // Info panels report their view time: InventoryInfo sends window.look.InventoryInfo with
        // the rounded seconds. Drop-container panels send nothing, and every other panel fires the
        // backpack-close signal.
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
      // Back fires before ResetBlink is removed, so a pending blink reset still runs on this
      // transition.
      _transitions.Back.Fire();
      if (_resetBlinkOnBack)
      {
        _transitions.Back.Unlisten(_inventoryManager.ResetBlink);
        _resetBlinkOnBack = false;
      }

      // An interstitial is requested after every close, whichever panel was shown.
      _interstitialController.Show();
    }

    #region Transitions

    public partial class Transitions
    {
      public readonly OnBack Back;

      public Transitions(
        WindowsController window, OnBack onBack)
      {
        Back = onBack;
      }
    }

    #endregion
  }
}
