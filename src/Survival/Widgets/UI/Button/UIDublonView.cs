/*
 * Shows or hides a dublon counter view through the Show and Hide Animator triggers and writes the
 * given count as its text.
 */
using UnityEngine;
using UnityEngine.UI;
using Survival.Widgets.UI;
using System;

namespace Survival.Widgets.UI.Button
{
    public partial class UIDublonView : MonoBehaviour
	{
        [SerializeField] private Animator _animator;
        [SerializeField] private Text _dublonCount;

        public void Listen(Action onShop)
        {
        }

        public void Unlisten()
		{
		}

        public void Show()
        {
            _animator.SetTrigger("Show");
        }

        public void Hide()
        {
            _animator.SetTrigger("Hide");
        }

        public void SetDublon(int count)
        {
            // E.g. 250 is shown as "250", with no grouping.
            _dublonCount.text = count.ToString();
        }
    }
}
