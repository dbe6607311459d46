/*
 * Runs the popup shown when the backpack has no room. Show pauses the game, takes the next
 * backpack size and its dublon price from the settings, and fills the view. Extending spends the
 * player's dublons and resizes the injected backpack storage. Every exit goes through OnClose,
 * which fires back and unpauses the game. Initialize must run before an extend, because it caches
 * the player data that OnExtend reads.
 */
using Acme.Analytics;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Survival.Controllers;
using Survival.Drag;
using Survival.Models;
using Survival.Signals;
using Survival.Views.UIView;
using UnityEngine;
using Zenject;
using Acme.Gui.Abstractions;
using Acme.Localization.Controllers;
using Storage = Containers.Models.Storage;
using Containers;
using Installers;

// ReSharper disable once CheckNamespace
namespace Survival.Windows
{
  public partial class NotEnoughSpacePopupManager : AbstractWindowManager, IInitializable
  {
    private readonly UINotEnoughSpacePopup _view;
    private readonly OnBack _onBack;
    private readonly LocalizationManager _localization;
    private readonly PlayerManager _playerManager;
    private readonly IStorage _inventory;
    private readonly ExtendableBackpackSettings _settings;
    private readonly ScreenStateChange _stateChange;
    private readonly Pause _pause;
    private Save.Models.PlayerJson _player;
    private int _nextSize;
    private int _nextCost;

    public NotEnoughSpacePopupManager(UINotEnoughSpacePopup view, OnBack onBack, PlayerManager playerManager, [Inject(Id = "backpack")] IStorage inventory,
      ExtendableBackpackSettings settings, ScreenStateChange stateChange, Pause pause, LocalizationManager localization) : base(view)
    {
      _view = view;
      _onBack = onBack;
      _localization = localization;
      _playerManager = playerManager;
      _inventory = inventory;
      _settings = settings;
      _stateChange = stateChange;     
      _pause = pause;
    }


    public override void Listen()
    {
      // Three of the four view callbacks only close the popup; one attempts the purchase.
      _view.Listen(OnClose, OnClose, OnExtend, OnClose);
    }

    public override void Unlisten()
    {
      _view.Unlisten();
    }

    public override void Show()
    {
      base.Show();
      string description;
      RefreshNext(out description);
      string header = _localization.Get("Popups.NotEnoughSpace.Header");
      _view.Refresh(header, description, _nextCost);
      _pause.Fire(true);
    }

    private void OnClose()
    {
      _onBack.Fire();
      _pause.Fire(false);
    }

    private void OnExtend()
    {
      // Without enough dublons nothing is bought, but the popup still closes. For example, 40
      // dublons against a cost of 50 leaves the storage and the balance unchanged.
      if (_player.Dublon >= _nextCost)
      {
        ((Storage)_inventory).Resize(_nextSize);
        _player.Dublon -= _nextCost;
        Debug.Log("Количество дублонов : "+_player.Dublon);
      }
      OnClose();
    }

    public void Initialize()
    {
      _player = _playerManager.GetPlayerJson();
    }
    private void RefreshNext( out string description)
    {
      // At the configured maximum, the view switches to its full state and _nextSize and _nextCost
      // keep their earlier values. Show then passes the last computed cost.
      if( _inventory.Cells.Length >= _settings.MaxSize( "Backpack" ) ) {
        
        _view.InventoryFull(true);
        description = _localization.Get("Popups.NotEnoughSpace.Description");
        return;
      }
      _view.InventoryFull(false);
      
      description = _localization.Get("Popups.NotEnoughSpaceEx.Description");
      description = string.Format(description, 5);
      _settings.Next( "Backpack", _inventory.Cells.Length,
        out _nextSize, out _nextCost);
    }
  }
}
