using Acme.Helpers;
using Survival.Widgets.UI.Button;

namespace Survival.Map
{
    public partial class UIDublonButton : UISimpleButton
    {
        public void Active()
        {
            GameObjectHelpers.Activate(gameObject);
        }

        public void Deactive()
        {
            GameObjectHelpers.Deactivate(gameObject);
        }

        public void Open(int price)
        {
            _text.color = _activeColor;
            _price.text = $"<color=white>{price}</color>";
            _background.sprite = _active;
        }
        
        public void Close(int price)
        {
            _text.color = _deactiveColor;
            _price.text = $"<color=red>{price}</color>";
            _background.sprite = _deactive;
        }
    }
}
