/*
 * Displays one drop container row: icon, count and name.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UIDropContainerCell : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private Text _count;
    [SerializeField] private Text _name;

    public void Set(Sprite sprite, int count, string name, Color countColor)
    {
        _icon.enabled = true;
        _icon.sprite = sprite;
        _count.text = count.ToString();
        _name.text = name;
        // The color applies to the count text only; Clear leaves it as last set.
        _count.color = countColor;
    }

    public void Clear()
    {
        _icon.enabled = false;
        _count.text = string.Empty;
        _name.text = string.Empty;
    }
}
