/*
 * Turns a short tap on a UI panel into either a press of a world-space button or a request to
 * focus a map location. OnPointerClick ignores drags, then offers each UI raycast hit on the
 * Marker layer to ClickButton. Only if none of those hits has an IWorldButton does it fire
 * Misclick and cast a physics ray from the main camera, sending the Uid of any LocationView it
 * hits to LookAt.
 */
using static Survival.Map.MapSignals;
using Survival.Widgets.UI.Button.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using Acme.Gui.Abstractions;

namespace Survival.Map
{
	public class UIWorldRaycasterView : AbstractPanel, IPointerClickHandler
	{
		[Inject]
		LookAt _lookAt;
		[Inject]
		Misclick _misclick;
		Camera _cam;
		int _layerMarker;
		int _maskMarker;

		void Start()
		{
			// The layer index is compared with GameObject.layer, while the bit mask filters
			// Physics.Raycast; both come from the Marker layer.
			_layerMarker = LayerMask.NameToLayer("Marker");
			_maskMarker = LayerMask.GetMask("Marker");
			_cam = Camera.main;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// A pointer that moved more than 10 screen units between press and release counts as a
			// drag, not a click.
			float dist = Vector2.Distance(eventData.pressPosition, eventData.position);
			if (dist > 10f)
				return;

			var results = new System.Collections.Generic.List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, results);
			results.RemoveAll( f => f.gameObject.layer != _layerMarker);

			foreach (var result in results)
			{
				// The first hit that has an IWorldButton takes the click and stops all further
				// handling.
				if(ClickButton(result.gameObject))
					return;
			}
			_misclick.Fire();
			RaycastWorldSpace(eventData.pressPosition);  
		}

		bool ClickButton(GameObject target)
		{
			IWorldButton button = target.GetComponent<IWorldButton>();
			if(button != null)
			{
				button.OnClick();
				return true;
			}
			return false;
		}

		void RaycastWorldSpace(Vector2 position)
		{
			var ray = _cam.ScreenPointToRay(position);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 1000f, _maskMarker))
			{
				LocationView location = hit.transform.GetComponent<LocationView>();
				if(location != null)
				{
					_lookAt.Fire(location.Uid);
				}
			}
		}
	}
}
