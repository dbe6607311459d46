/*
 * Resizes an inventory panel to the height of a base rect plus an extra amount, one frame after
 * Refresh is called. It also shows a banner only while the base rect is short.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public partial class NewInventorySizeFitter : MonoBehaviour
{
    [SerializeField] private RectTransform _baseTransform;
    [SerializeField] private RectTransform _transform;
    [SerializeField] private RectTransform _banner;

    private float _width;

    private void LateUpdate()
    {
    }

    public void Refresh(float delta)
    {
        StartCoroutine(CheckSize(delta));
    }

    IEnumerator CheckSize(float delta)
    {
        // Waiting for the end of the frame lets layout settle before the base size is read.
        yield return new WaitForEndOfFrame();

        var size = _baseTransform.sizeDelta;
        // E.g. a base height of 400 with delta 50 turns the banner on and sets the panel height to
        // 450, keeping its width.
        if (size.y < 454)
        {
            _banner.gameObject.SetActive(true);
        }
        else
        {
            _banner.gameObject.SetActive(false);
        }

        _width = _transform.sizeDelta.x;
        _transform.sizeDelta = new Vector2(_width, _baseTransform.sizeDelta.y + delta);
    }
}
