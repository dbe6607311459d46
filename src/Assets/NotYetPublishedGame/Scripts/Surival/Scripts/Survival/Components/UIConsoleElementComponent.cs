using System;
using DG.Tweening;
using Other.UISupport;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Components
{
    public partial class UIConsoleElementComponent : MonoBehaviour
    {
        public void Show(Vector3 position, string icon, string text, Action onHide)
        {
            _onHide = onHide;

            transform.position = position;

            _icon.SetSprite(icon);
            _label.text = text;

            Sequence sequence = DOTween.Sequence();
            _canvas.alpha = 0.0f;
            gameObject.SetActive(value: true);
            sequence.Append(_canvas.DoAlpha(1.0f, 0.2f));
            sequence.AppendInterval(1.0f);
            sequence.Append(_canvas.DoAlpha(0.0f, 0.4f));
            sequence.AppendCallback(Hide);
            transform.SetAsLastSibling();
        }

        public void Move(Vector3 position)
        {
            this._position = position;
        }

        void Update()
        {
            if (transform.position != _position)
            {
                transform.position = Vector3.MoveTowards(transform.position, _position, 100.0f * Time.deltaTime);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(value: false);
            _onHide();
        }

        public bool IsFree => !gameObject.activeSelf;
    }
}
