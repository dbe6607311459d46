/*
 * Picks up the nearest pickable item. IsActual sphere-casts for a PickableComponent using
 * Settings' distance and layer mask. The DoPickup signal can also supply a component directly and
 * run Act without a cast. For an ordinary pickable, Act adds each entry to the inventory, records
 * statistics and awards experience. A special pickable is handed to the special-item signal. In
 * both cases the pickable is then announced and destroyed.
 */
using System.Linq;
using Survival.Components;
using Survival.Windows.Panels;
using UnityEngine;
using Survival.Controllers;
using Survival.Helpers;
using Survival.Models;
using Survival.Signals;
using Survival.Windows;
using Things.Models;

namespace Survival.Activities
{
	public partial class Pickup : IActivity
	{
		[System.Serializable]
		public class Settings
		{
			public LayerMask RayCastLayer;
			/// <summary>
			/// The default reach is 2 units unless the serialized settings override it.
			/// </summary>
			public float     Distance = 2f;
		}

		private readonly Settings                         _settings;
		private readonly Caster                           _caster;
		private readonly PickablesManager                 _pickables;
		private readonly AddItem                          _addItem;
		private readonly Statistics.Signals.StatisticsAdd _statisticsAdd;
		private readonly AddExpirience                    _addExpirience;
		private readonly AddSpecialItem                   _addSpecialItem;
		private readonly GetPickable                      _getPickable;
		private readonly DoPickup                         _doPickup;

		private PickableComponent _current;

		private bool _isCheck;

		public Pickup(Settings settings, Caster caster, PickablesManager pickables, AddItem addItem, Statistics.Signals.StatisticsAdd statisticsAdd,
			AddExpirience addExpirience, AddSpecialItem addSpecialItem, GetPickable getPickable, DoPickup doPickup)
		{
			_settings = settings;
			_caster = caster;
			_pickables = pickables;
			_addItem = addItem;
			_statisticsAdd = statisticsAdd;
			_addExpirience = addExpirience;
			_addSpecialItem = addSpecialItem;
			_getPickable = getPickable;
			_doPickup = doPickup;
			// The signal path sets _current itself, so it does not depend on IsActual having found
			// anything.
			_doPickup.Listen(ActPickup);
		}

		public string Icon { get{ return "function_icon_06"; } }

		public int Priority
		{
			get { return 1000; }
		}
		
		private void ActPickup(PickableComponent component)
		{
			_current = component;
			Act();
		}

		public bool IsActual(ScreenState state)
		{
			if (state != ScreenState.Default)
			{
				return false;
			}
			_current = _caster.SphereCast<PickableComponent>(_settings.Distance, _settings.RayCastLayer);
			_isCheck = _current != null;
			return _isCheck;
		}

		public void Act()
		{
			if (!_current.Special)
			{
				// The entries are listed once, so they can be both looped over and counted.
				var entries = _pickables.Get(_current.Uid).GetEntries().ToList();

				var allCount = 0;
				foreach (var item in entries)
				{
					// Trash entries are skipped, and special entries are only logged through
					// AddSpecial.
					if (!item.Special && item.Uid != "Trash")
					{
						var count = item.Count;
						allCount += count;
						_addItem.Fire(item.Uid, count);
						_statisticsAdd.Fire("resource.collected." + item.Uid, count);
					}
					else if (item.Special)
					{
						AddSpecial(item);
					}
				}
				_statisticsAdd.Fire("resource.collected.all", allCount);

				if ((_pickables.Get(_current.Uid) as PickableRandom).IsAvailable)
				{
					// Experience counts entries, not item amounts, so Trash and special entries
					// count too. For example, 5 wood plus one Trash entry gives 20.
					var exp = 10 * entries.Count;
					if (exp > 0)
					{
						_addExpirience.Fire(exp);
					}
				}
			}
			else
			{
				_addSpecialItem.Fire(_current.Uid);
			}
			// Both branches announce the uid and then destroy the component.
			_getPickable.Fire(_current.Uid);
			_current.Destroy();
		}

		void AddSpecial(IItemEntry item)
		{
			Debug.Log("Собран специальный предмет " + item.Uid + " в количестве " + item.Count);
		}

		public bool Check()
		{
			return _isCheck;
		}
	}
}
