/*
 * Trigger zone that opens the back-to-raft popup when the player enters, then ignores further
 * entries for about three seconds.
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

public partial class ExitFromScene : MonoBehaviour
{
    [Inject] private Acme.Gui.Controllers.WindowsController _windows;
    [Inject] private Survival.Controllers.PlayerManager _player;

    private Acme.Gui.Signals.OpenSignal<BackToRaftPopupManager> _openSignal;
    /// <summary>
    /// Zero means idle; otherwise this holds the unscaled time of the last popup, so the cooldown
    /// runs even when game time is paused or slowed.
    /// </summary>
    private float _startTime;

    void OnEnable() {
        _openSignal = _windows.Window<BackToRaftPopupManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && _startTime == 0)
        {
            _startTime = Time.realtimeSinceStartup;
            _openSignal.Fire();
        }
    }

    private void Update()
    {
        if (_startTime == 0) { return; }
        // Example: a popup at 12.0 clears the cooldown on the first frame at or after 15.0.
        if (_startTime + 3f <= Time.realtimeSinceStartup)
        {
            _startTime = 0;
        }
    }

    private bool TutorDone()
    {
        return _player.GetPlayerJson() != null && _player.GetPlayerJson().IsDoneTutorial;
    }
}
