/*
 * Shows a single icon and button, hands the button's click callback through to it, and shows or
 * hides the panel by switching its own GameObject on or off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Acme.Gui.Abstractions;
using Other.UISupport;

namespace EnemyNotificationSystem.Static
{
  public partial class UIStaticENSPanel : AbstractPanel
  {
    [SerializeField] Image _icon;
    [SerializeField] Survival.Widgets.UI.Button.UISimpleButton _button;

    /// <summary>
    /// activeSelf is only this object's own flag, so this can be true while a parent is inactive
    /// and the panel is still not visible.
    /// </summary>
    public bool IsActive => gameObject.activeSelf;

    public void Listen(Action onLookAt)
    {
      _button.Listen(onLookAt);
    }

    public void Unlisten()
    {
      _button.Unlisten();
    }

    public void SetIcon(string icon)
    {
      UISupport.SetSprite(_icon, icon);
    }

    public void Show(bool cond)
    {
      gameObject.SetActive(cond);
    }
  }
}
