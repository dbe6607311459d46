/*
 * Keeps one health-bar panel per damageable object, keyed by that object's base transform, and
 * repositions them on each LateStep. A bar is shown only when its panel allows it, the object lies
 * in front of the player and within 20 units of the camera, and it is placed at the object's
 * screen position raised slightly. Create and Remove keep the dictionary in step with panels made
 * by the view and destroyed here.
 */
using DamageSystem.HealthBar;
using Spreadsheets.Stepables;
using Survival.Ai.Enemy;
using Survival.Views;
using UnityEngine;
using Acme.Gui.Interfaces;
using Survival;

namespace DamageSystem.HelthBar
{
public partial class HealthBarManager : IHud, ILateStepable, IPanel
{
    private readonly UIHealthBarView _view;
    private readonly Movement _player;
    private readonly Camera _camera;
    private readonly System.Collections.Generic.Dictionary<Transform, UIHealthBarPanel> _healthBars;
    private float _delta;

    public HealthBarManager(UIHealthBarView view, Movement player, Camera camera)
    {
        _view = view;
        _player = player;
        _camera = camera;
        _healthBars = new System.Collections.Generic.Dictionary<UnityEngine.Transform, UIHealthBarPanel>();
    }

    public string Uid => "HealthBars";

    public bool IsPaused => !_view.IsActive;

    public void LateStep()
    {
        UpdatePositons();
    }


    public void Attach(Transform parent)
    {
        _view.Attach(parent);
    }

    public void Detach()
    {
    }

    public void Listen()
    {
    }

    public void Unlisten()
    {
    }

    public UIHealthBarPanel Create(GameObject gameObject)
    {
        UIHealthBarPanel healthBar = _view.Create();
        Transform baseObject = gameObject.GetComponent<BaseDamageableView>().BaseTransform;
        // Dictionary.Add throws if the same base transform is registered twice.
        _healthBars.Add(baseObject, healthBar);
        // World-space height added above the transform before projecting it to the screen.
        _delta = 0.2f;
        return healthBar;
    }

    public void Remove(GameObject gameObject)
    {
        if (gameObject == null || gameObject.GetComponent<BaseDamageableView>() == null)
            return;
        Transform baseObject = gameObject.GetComponent<BaseDamageableView>().BaseTransform;
        if (_healthBars.ContainsKey(baseObject))
        {
            _healthBars[baseObject].Destroy();
            _healthBars.Remove(baseObject);
        }
    }

    private void UpdatePositons()
    {
        foreach (var healthBar in _healthBars)
        {
            // Bars not available to show are skipped and keep whatever visibility they had.
            if (!healthBar.Value.AvailableToShow)
                continue;
            var directionToObject = healthBar.Key.position - _player.transform.position;
            // A positive dot product means the object is less than 90 degrees from the player's
            // facing, i.e. in front of the player.
            var dot = Vector3.Dot(_player.transform.forward, directionToObject.normalized);
            var lenght = Vector3.Distance(_camera.transform.position, healthBar.Key.position);
            if (dot > 0 && lenght <= 20)
            {
                healthBar.Value.Show(true);
                Vector3 pos =
                    _camera.WorldToScreenPoint(healthBar.Key.position + Vector3.up * _delta);
                healthBar.Value.SetPosition(pos);
            }
            else
                healthBar.Value.Show(false);
        }
    }
}
}
