/*
 * Holds the finger and circle images of the inventory selector and hides the object as soon as it
 * wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class InteractableSelecterInventory : MonoBehaviour {
    [SerializeField] private Image _finger;
    [SerializeField] private Image _circle;

    public Image Finger => _finger;

    public Image Circle => _circle;

    private void Awake() {
        // Replaces the serialized finger with this object's own Image.
        _finger = GetComponent<Image>();
        gameObject.SetActive( false);
    }
}
