/*
 * Exposes a UI station's uid, its station id and an icon name read from the sprite asset's name.
 * IDestroyable.OnDestroyed raises Disposed, which has an empty default handler so it can fire with
 * no subscribers.
 */
using System;
using Construct.Intereface;
using UnityEngine;

namespace Survival.Components
{
	public partial class UIStationComponent : MonoBehaviour, IDestroyable
	{
		[SerializeField] private Sprite _sprite;
		[SerializeField] private string _station;
		[SerializeField] private string _uid;

		public string Icon
		{
			get
			{
				return this._sprite.name;
			}
		}

		public string Station { get { return this._station; } }
		public event Action Disposed = delegate
		{
		};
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

		public void OnDestroyed()
		{
			this.Disposed();
		}
	}
}
