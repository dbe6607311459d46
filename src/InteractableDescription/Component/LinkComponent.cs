using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace InteractableDescription.Component
{
    public partial class LinkComponent : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private TMP_Text _tmpText;

        [Inject] private DiContainer _container;

        /// <summary>The scene's link object, asked for when a link is tapped: this component is made (PrefabsInstaller)
        /// before the description signals that object needs are declared.</summary>
        private Views.LinkObjectDescription _linkObject => _container.Resolve<Views.LinkObjectDescription>();

        private Views.BaseDescription _description;

        /// <summary>The description's text; its &lt;link="Type.Key"&gt; parts open what they name when tapped.</summary>
        public string Text
        {
            get => _tmpText.text;
            set => _tmpText.text = value;
        }

        private void Awake()
        {
            // Looked up once. This component must sit under a BaseDescription, or clicks on a link
            // fail.
            _description = GetComponentInParent<Views.BaseDescription>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A null camera makes TextMeshPro treat the text as lying on a screen-space overlay
            // canvas.
            var linkIndex = TMP_TextUtilities.FindIntersectingLink(_tmpText, Input.mousePosition, null);

            // -1 means the tap missed every link, so nothing opens.
            if (linkIndex == -1)
            {
                return;
            }

            var linkInfo = _tmpText.textInfo.linkInfo[linkIndex];

            // Every access resolves again, but the AsSingle binding returns the same object.
            // Passing false keeps its local values, and it is then moved to the press point.
            _linkObject.transform.SetParent(_description.transform, false);
            _linkObject.transform.position = eventData.pressPosition;

            // The link ID is the "Type.Key" text from the link tag.
            _linkObject.Show(linkInfo.GetLinkID(), _description);
            _description.AddLifeTime();
        }

        public class Factory : Factory<LinkComponent>
        {
        }
    }
}
