/*
 * Panel for a closed drop container: shows a header and image, binds a storage to its inventory
 * display, wires the break button's callback, and forwards per-slot refresh data to the display.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Acme.Gui.Abstractions;
using Containers;

namespace Survival.Views.UIPanels
{
  public partial class UIDropContainerClosedPanel : AbstractPanel
  {
    [SerializeField] Text _header;
    [SerializeField] Image _image;
    [SerializeField] UIDropContainerDisplay _inventory;
    [SerializeField] Survival.Widgets.UI.Button.UISimpleButton _onBreak;

    public void Set(IStorage storage)
    {
      _inventory.Initialize(storage);
    }

    public void Listen(string header, Sprite sprite, Action onBreak)
    {
      _header.text = header;
      _image.sprite = sprite;
      _onBreak.Listen(onBreak);
    }

    /// <summary>
    /// Passes the slot number, sprite, count, name and tint unchanged to the display that Set
    /// initialized.
    /// </summary>
    public void Refresh(int number, Sprite sprite, int count, string name, Color color)
    {
      _inventory.Refresh(number, sprite, count, name, color);
    }
  }
}
