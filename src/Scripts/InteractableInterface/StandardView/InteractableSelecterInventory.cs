using UnityEngine;
using UnityEngine.UI;

public partial class InteractableSelecterInventory : MonoBehaviour {
    public Image Finger => _finger;

    public Image Circle => _circle;

    private void Awake() {
        _finger = GetComponent<Image>();
        gameObject.SetActive( false);
    }
}
