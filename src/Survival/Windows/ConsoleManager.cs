/*
 * Shows a gained-item line in the HUD each time the add-item signal fires, with the item's icon,
 * localized name and count. The format label is re-localized when the language changes. Both
 * subscriptions are made in the constructor, so Listen and Unlisten have nothing to do.
 */
using Acme.Localization.Controllers;
using static Acme.Localization.Signals.LocalizationSignal;
using Acme.Gui.Interfaces;
using Survival.Signals;
using Survival.Views;
using Things.Models;
using UnityEngine;
using Zenject;
using ItemType = Things.Models.ThingType;
using Things;
using Survival.Helpers;

namespace Survival.Windows
{
  public partial class ConsoleManager : IHud, IPanel
  {
    private readonly UIConsoleView _view;
    private readonly Items _db;
    private readonly LocalizationManager _localization;
    private readonly AddItemMessage _addItemMessage;
    private readonly OnLanguageChanged _languageChanged;

    public ConsoleManager(UIConsoleView view, Items db, LocalizationManager localization,
      AddItemMessage addItemMessage, OnLanguageChanged  languageChanged)
    {
      _view = view;
      _db = db;
      _localization = localization;
      _addItemMessage = addItemMessage;
      _languageChanged = languageChanged;
      _addItemMessage.Listen(Show);
      _languageChanged.Listen(SetLable);
      SetLable();
    }

    public string Uid
    {
      get{ return "Console";}
    }

    private void SetLable()
    {
      _view.SetLable( _localization.Get( "Console", "GainedItemFormat" ) );
    }
    private void Show( ItemType item, int count )
    {
      D.Log("ShowConsole");
      Item message = _db.Get( item );
      // Item types the database cannot resolve are skipped without showing anything.
      if( message == null ) {
        return;
      }
      // The item's uid string serves as the localization key for its name.
      _view.Show( message.Icon,
        _localization.Get( message.Uid.Uid, "Name" ), count );
    }
    public void Attach(Transform parent)
    {
      _view.Attach(parent);
    }

    public void Detach()
    {
      _view.Detach();
    }

    public void Listen()
    {
    }

    public void Unlisten()
    {
    }
  }
}
