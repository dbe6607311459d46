/*
 * Shows the current station's input storage as a chest whose cells can be opened by watching a
 * rewarded video. Attach captures the station instance that Listen, Unlisten and the video
 * callbacks use. Clicks and drags are passed to the shared selection manager, which refreshes the
 * view. The opened state of a cell is kept in the instance Data, and a successful video sets the
 * entry for the clicked cell to 1 and sends analytics.
 */
using Acme.Advertising;
using Acme.Advertising.Enums;
using Acme.Advertising.Interfaces;
using Acme.Analytics;
using Acme.Gui.Interfaces;
using Acme.Localization.Controllers;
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
using Containers.Controllers;
using Acme.Gui.Controllers;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Construct.Model;
using Things;
using Survival.Helpers;
using Survival.Signals;
using Survival.Windows;
using Containers;
using Acme.Gui.Signals;

namespace Survival.Windows.Panels
{
  public partial class ChestManager : IBackpack, IPanel
  {
    public ChestManager( UIChestPanel view,  SelectionManager selection,
      PaidAdvertise advertise, StationManager stations,LocalizationManager localization, AnalyticsManager analytics,
      UIDragItem dragItem, Transitions transitions)
    {
      _view = view;
      _selection = selection;

      _advertise = advertise;
      _stations = stations;
      _localization = localization;
      _analytics = analytics;
      _dragItem = dragItem;
      _transitions = transitions;
    }
    private readonly UIChestPanel _view;
    private readonly SelectionManager _selection;
    private readonly PaidAdvertise _advertise;
    private readonly StationManager _stations;
    private readonly LocalizationManager _localization;
    private readonly AnalyticsManager _analytics;
    private readonly UIDragItem _dragItem;
    private readonly Transitions _transitions;

    private Survival.Models.StationInstance _instance;
    private int _clicked;
    public string Uid
    {
      get {return "Chest"; }
    }

    // === Transitions ===========================================

    public partial class Transitions
    {
      public readonly OpenSignal<AlertAttentionPopupManager, string> Alert;

      public Transitions(WindowsController window)
      {
        Alert = window.Window<AlertAttentionPopupManager, string>();
      }
    }

    // === Methods ==============================================

    public void Attach(Transform parent)
    {
      _view.Attach( parent);
      // The current station is captured here, so Attach must come before Listen and Unlisten.
      _instance = _stations.Current;
      _view.Set( _instance.StorageInput );
      
    }

    public void Detach()
    {
      _view.Detach();
    }

    public void Listen()
    {
      // The view refresh is subscribed before the storage is registered, and Unlisten removes
      // both.
      _selection.Listen(_view.Refresh);
      _selection.Register( _instance.StorageInput );

      
      string header = _localization.Get( "Station.Chest", _instance.Name );
      
      _view.Listen( header, OnClick, OnDrag, OnVideo, _dragItem );
      _selection.Refresh();
      // Data is read by position, so entry i must belong to cell i. OnComplete looks entries up by
      // the key Cell plus the index instead.
      for (int i = 0; i < _instance.Data.Length; i++)
      {
        if (_instance.Data[i].Value == 1)
        {
          _view.Deactivate(i,true);
        }
      }

      _view.Blink();
    }
    public void Unlisten()
    {
      _selection.Unlisten(_view.Refresh);
      _selection.Unregister( _instance.StorageInput );
      _view.Unlisten();
      _view.Off();
    }


    private void OnClick( int index, IStorage storage)
    {
      _selection.OnClick(index, storage);
    }
    private void OnDrag( int index, IStorage storage)
    {
      _selection.OnDrag(index, storage);
    }

    private void OnVideo( int index)
    {
      D.Log("Click",index);
      // The ad callback carries only the result, so the clicked cell index is kept in a field
      // until the video completes.
      _clicked = index;
      _advertise.Show( Advertise.Video, OnCompleteVideo );
     
    }

    private void OnCompleteVideo(AdvertiseResult result)
    {
      // A skipped or failed video leaves the cell unchanged and sends no analytics.
      if( result != AdvertiseResult.Success ) {
        return;
      }
      OnComplete(result,Advertise.Video);
    }

    private void OnComplete(AdvertiseResult advertiseResult,Advertise advertise)
    {
      // Clicking cell 2 sets the entry keyed Cell2 to 1. First throws if that key is missing.
      string id = "Cell" + _clicked;
      _instance.Data.First(x => x.Key == id).Value = 1;
      D.Log("VV",JsonUtility.ToJson(_instance.Data.First(x => x.Key == id)));
      _view.Deactivate( _clicked, false);
      _view.Refresh();

      _analytics.Event("station.container.open", new Dictionary<string, object>()
      {
        {
          "containerindex", _clicked.ToString()
        }
      });
      // OnComplete is reached only from the video callback, so this always reports
      // ad.impression.vast.
      _analytics.Event("ad.impression." +(advertise == Advertise.Video ?  "vast": "interstitial"),  new Dictionary<string, object>()
      {
        {
          "placement", "cell"
        }
      });
    }
  }
}
