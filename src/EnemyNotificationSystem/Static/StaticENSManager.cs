/*
 * Shows a HUD panel with the icon of the nearest tracked enemy and lets the player tap it to look
 * at that enemy. Enemies enter and leave through created and destroyed signals, and two parallel
 * lists hold each enemy and its squared distance to the player at the same index. Each Step
 * recomputes the distances, picks the nearest, swaps the icon when the nearest changes, and shows
 * the panel while at least one enemy is tracked. Attach must run before any created signal
 * arrives, because distances are measured from the player transform it looks up.
 */
using Acme.Gui.Interfaces;
using Acme.Localization.Controllers;
using DefaultNamespace.Survival.Ai.Enemy;
using InteractableInterface.Signals;
using Spreadsheets.Stepables;
using Statistics.Signals;
using Survival;
using Survival.Ai.Enemy;
using Survival.Signals;
using Survival.Views;
using Survival.Windows;
using UnityEngine;
using Zenject;

namespace EnemyNotificationSystem.Static
{
public partial class StaticENSManager : IHud, IStepable, IPanel
{
    private readonly UIStaticENSPanel _panel;
    private readonly PlayerLookAt _onLookAt;
    private readonly EnemyCreate _onCreate;
    private readonly EnemyDestroy _onDestroy;
    private readonly StatisticsInc _statisticsInc;
    private readonly UpdateInterfaceTree _updateTree;
    private readonly System.Collections.Generic.List<BaseEnemyManager> _enemyList;
    private readonly System.Collections.Generic.List<float> _enemyDistances;
    private ScreenState _screenState;
    private Transform _player;
    private BaseEnemyManager _nearest;

    public StaticENSManager(
        UIStaticENSPanel panel,
        PlayerLookAt onLookAt,
        EnemyCreate onCreate,
        EnemyDestroy onDestroy,
        StatisticsInc statisticsInc,
        UpdateInterfaceTree updateTree)
    {
        _panel = panel;
        _onLookAt = onLookAt;
        _onCreate = onCreate;
        _onDestroy = onDestroy;
        _statisticsInc = statisticsInc;
        _updateTree = updateTree;
        _screenState = ScreenState.None;
        _enemyList = new System.Collections.Generic.List<BaseEnemyManager>();
        _enemyDistances = new System.Collections.Generic.List<float>();
    }

    public string Uid => "StaticENSManager";

    public bool IsPaused => false;

    public void Attach(UnityEngine.Transform parent)
    {
        _panel.Attach(parent);
        _panel.transform.SetAsLastSibling();
        _player = Object.FindObjectOfType<Movement>().transform;
    }

    public void Detach()
    {
        _panel.Detach();
    }

    public void Listen()
    {
        _panel.Listen(OnLookAt);
        _onCreate.Listen(OnCreate);
        _onDestroy.Listen(OnDestroy);
    }

    public void Unlisten()
    {
        _panel.Unlisten();
        // Unsubscribes only while listeners remain; a ZenjectException from the destroyed signal
        // is logged instead of propagating.
        if (_onCreate.NumListeners > 0)
            _onCreate.Unlisten(OnCreate);
        try
        {
            if (_onDestroy.NumListeners > 0)
                _onDestroy.Unlisten(OnDestroy);
        }
        catch (ZenjectException)
        {
            Debug.Log("zenject exception on ONDESTROY.Unlisten");
        }
    }

    public void Step()
    {
        if (_enemyList.Count >= 1)
        {
            RefreshList();
            BaseEnemyManager nearest = FindNearest();
            if (_nearest != nearest)
            {
                RefreshNearest(nearest);
            }

            if (!_panel.IsActive)
            {
                _panel.Show(true);
                // Notifies the interface tree only on the transition to visible, not on every
                // step.
                _updateTree.Fire();
            }
        }
        else
        {
            if (_panel.IsActive)
                _panel.Show(false);
        }
    }

    private void OnLookAt()
    {
        GameObject nearby = _nearest.GetObject;
        // Unity's bool conversion is false for a destroyed object, so the look-at is skipped, but
        // the statistic below still fires.
        if (nearby)
        {
            _onLookAt.Fire(_nearest.GetObject.transform.position, 0.5f);
        }

        _statisticsInc.Fire("interface.enemy." + _nearest.GetUid);
    }

    /// <summary>
    /// Linear scan for the smallest distance; ties keep the earlier enemy, e.g. [9, 4, 4] gives
    /// index 1. Step only calls it with a non-empty list.
    /// </summary>
    private BaseEnemyManager FindNearest()
    {
        var index = 0;
        for (var i = 1; i < _enemyDistances.Count; i++)
            if (_enemyDistances[i] < _enemyDistances[index])
                index = i;

        return _enemyList[index];
    }

    private void RefreshNearest(BaseEnemyManager manager)
    {
        _nearest = manager;
        _panel.SetIcon(manager.GetModel.Icon);
    }

    private void OnCreate(BaseEnemyManager manager)
    {
        _enemyList.Add(manager);
        _enemyDistances.Add(GetSqrDistance(manager));
    }

    private void OnDestroy(BaseEnemyManager manager)
    {
        _statisticsInc.Fire("player.kill." + manager.GetTruncateUid);
        Debug.Log("player kill " + manager.GetTruncateUid);
        // The index is taken before removal so the distance at the same position can be dropped,
        // keeping both lists aligned.
        var index = _enemyList.FindIndex(i => i == manager);
        _enemyList.Remove(manager);
        if (index >= 0)
        {
            if (index < _enemyDistances.Count)
                _enemyDistances.RemoveAt(index);
        }
    }

    private void RefreshList()
    {
        for (var i = 0; i < _enemyDistances.Count; i++)
            _enemyDistances[i] = GetSqrDistance(_enemyList[i]);
    }

    /// <summary>
    /// Squared distance avoids a square root and orders enemies the same as true distance.
    /// </summary>
    private float GetSqrDistance(BaseEnemyManager manager) =>
        Vector3.SqrMagnitude(manager.GetObject.transform.position - _player.position);
}
}
