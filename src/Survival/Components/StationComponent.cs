/*
 * Holds a placed station's icon name, station id and uid, and turns IDestroyable.OnDestroyed into
 * the Disposed event. The empty default handler lets the event be raised with no subscribers.
 */
using System;
using Construct.Intereface;
using UnityEngine;

namespace Survival.Components
{
	public partial class StationComponent : MonoBehaviour, IDestroyable
	{
		[SerializeField] private string _icon;
		[SerializeField] private string _station;
		[SerializeField] private string _uid;

		public string Icon { get { return this._icon; } }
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

		public string Station { get { return this._station; } }
		public event Action Disposed = delegate
		{
		};

		public void OnDestroyed()
		{
			this.Disposed();
		}
	}
}
