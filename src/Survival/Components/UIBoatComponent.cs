/*
 * Gives a UI boat its uid and an icon name taken from the sprite asset's name.
 * IDestroyable.OnDestroyed raises Disposed, whose empty default handler allows it to fire with no
 * subscribers.
 */
using System;
using Construct.Intereface;
using UnityEngine;

namespace Survival.Components
{
	public partial class UIBoatComponent : MonoBehaviour, IDestroyable
	{
		[SerializeField] private Sprite _sprite;
		[SerializeField] private string _uid;

		public string Icon { get { return _sprite.name; } }
		public string Uid
		{
			get
			{
				return this._uid;
			}
			set
			{
				this._uid = value;
			}
		}

		public event Action Disposed = delegate
		{
		};

		public void OnDestroyed()
		{
			this.Disposed();
		}
	}
}
