/*
 * Shows or hides one consumption-effect line and writes its signed amount.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class FoodDescriptionStatus : MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshProUGUI _count;

    public void Show(bool visible)
    {
        gameObject.SetActive(visible);
    }

    public void SetText(int count)
    {
        // The sign comes from the number itself: 5 gives "+5", -3 gives "-3" and 0 gives "0".
        _count.text = count <= 0 ? string.Empty : "+";
        _count.text += count;
    }
}
