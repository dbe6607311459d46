/*
 * Puts a clickable boat marker on the map in any scene other than "Game", and opens the
 * back-to-raft popup when the marker is clicked. Start builds and registers the marker and fetches
 * the popup signal, and OnDestroy unregisters the marker. While the tutorial is unfinished, the
 * boat also listens for quest starts so it can note the return-to-raft quest.
 */
using Acme.Utils;
using Markers.Models;
using Statistics.Models;
using Statistics.Signals;
using Survival.Activities;
using Survival.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

public partial class BoatView : MonoBehaviour
{
    [Inject] private Markers.Signals.ListenMarker _listenMarker;
    [Inject] private Markers.Signals.UnlistenMarker _unlistenMarker;
    [Inject] private Acme.Gui.Controllers.WindowsController _windows;
    [Inject] private Installers.TutorialQuestStart _tutorialQuestStart;
    [Inject] private Survival.Controllers.PlayerManager _player;

    private Marker _marker;
    private Acme.Gui.Signals.OpenSignal<BackToRaftPopupManager> _openSignal;
    private bool _questWithNameExitFromIsland;

    private void Start()
    {
        // In the "Game" scene no marker is made, so _marker stays null and OnDestroy skips
        // unregistering.
        if (SceneManager.GetActiveScene().name == "Game") { return; }

        // The instance id keeps marker ids unique per boat, and the marker sits one unit above the
        // boat.
        _marker = new Marker("Boat" + GetInstanceID(), "boat", transform.position + Vector3.up, 5,
            true, false, false, ActionOnMarker);
        _marker.SupportUid = "ReturnRaft";
        _listenMarker.Fire(_marker);
        _openSignal = _windows.Window<BackToRaftPopupManager>();

        if (!TutorDone())
        {
            _tutorialQuestStart.Listen(OnQuestStart);
        }
    }

    private void OnDestroy()
    {
        if(_marker != null)
            _unlistenMarker.Fire(_marker);
    }

    private void OnQuestStart(string quest)
    {
        if (quest == "Tutorial38_ReturnToRaft")
        {
            _questWithNameExitFromIsland = true;
            // Only this quest matters, so the listener removes itself after the first match.
            _tutorialQuestStart.Unlisten(OnQuestStart);
        }
    }

    private void ActionOnMarker()
    {
        if (SceneManager.GetActiveScene().name == "Game") { return; }
        Debug.Log($"Click me {TutorDone()},{_questWithNameExitFromIsland}");

        _openSignal.Fire();
    }

    private bool TutorDone()
    {
        return _player.GetPlayerJson() != null && _player.GetPlayerJson().IsDoneTutorial;
    }
}
