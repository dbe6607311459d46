using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace InteractableDescription.Component
{
    public partial class LinkComponent : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(_tmpText, Input.mousePosition, null);

            if (linkIndex == -1)
            {
                return;
            }

            var linkInfo = _tmpText.textInfo.linkInfo[linkIndex];

            _linkObject.transform.SetParent(_description.transform, false);
            _linkObject.transform.position = eventData.pressPosition;

            _linkObject.Show(linkInfo.GetLinkID(), _description);
            _description.AddLifeTime();
        }
    }
}
