using Survival.Widgets.UI.Button;
using TMPro;

namespace Survival.GameOver
{
    public partial class OpenButtonForBox : UISimpleButton
    {
        public void SetKind(BoxesWindowManager.BoxKind kind)
        {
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
            _coinText.text = cost.ToString();
        }
    }
}
