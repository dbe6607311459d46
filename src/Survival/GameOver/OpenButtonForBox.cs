/*
 * Button that shows the right label and icons for a reward box's kind and shows the dublon cost
 * for paid boxes.
 */
using Survival.Widgets.UI.Button;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.GameOver
{
    public partial class OpenButtonForBox : UISimpleButton
    {
        [SerializeField] private TMP_Text _freeText;
        [SerializeField] private TMP_Text _openText;
        [SerializeField] private TMP_Text _coinText;
        [SerializeField] private Image _coinImage;
        [SerializeField] private Image _videoImage;

        public void SetKind(BoxesWindowManager.BoxKind kind)
        {
            // Free shows only the free text; Video shows the open text and video icon; Dublon
            // shows the open text with coin icon and cost. Any other value leaves the current
            // state as it is.
            switch (kind)
            {
                case BoxesWindowManager.BoxKind.Free:
                    _freeText.gameObject.SetActive(true);
                    _openText.gameObject.SetActive(false);
                    _coinText.gameObject.SetActive(false);
                    _coinImage.gameObject.SetActive(false);
                    _videoImage.gameObject.SetActive(false);
                    break;
                case BoxesWindowManager.BoxKind.Video:
                    _freeText.gameObject.SetActive(false);
                    _openText.gameObject.SetActive(true);
                    _coinText.gameObject.SetActive(false);
                    _coinImage.gameObject.SetActive(false);
                    _videoImage.gameObject.SetActive(true);
                    break;
                case BoxesWindowManager.BoxKind.Dublon:
                    _freeText.gameObject.SetActive(false);
                    _openText.gameObject.SetActive(true);
                    _coinText.gameObject.SetActive(true);
                    _coinImage.gameObject.SetActive(true);
                    _videoImage.gameObject.SetActive(false);
                    break;
            }
        }

        public void SetCost(int cost)
        {
            // Only the coin text changes; whether it is visible depends on SetKind.
            _coinText.text = cost.ToString();
        }
    }
}
