/*
 * Builds a construction with the selected hammer. IsActual checks that the selected belt cell
 * holds a hammer of a build kind. It then casts a horizontal plane from the main camera and shows
 * a construction preview at the hit point. Press records which thing is used and plays the arm
 * animation. Release asks the preview to accept and then either completes the build or resets it.
 * IsActual must run before Press and Release, because the construction, icon and check flag all
 * come from it.
 */
using Construct.Model;
using UnityEngine;

namespace Survival.Activities
{
	using Signals;
	using Windows;

	public partial class Build : IActivityLerp
	{
		/// <summary>
		/// The icon is whatever the preview's Show wrote into _icon during the last IsActual.
		/// </summary>
		public string Icon { get { return _icon; } private set { value = _icon; } }

		private readonly Survival.Windows.BuilderPreviewManager _preview;
		private readonly Arms                                   _arms;
		private readonly Survival.Signals.Swimming              _onSwimming;
		private readonly Survival.Signals.BuildComplete         _buildComplete;
		private readonly HorizontalPlane                        _plane;
		private readonly Statistics.Signals.StatisticsInc       _statisticsInc;
		private readonly Survival.Signals.ResetBuilding         _onResetBuilding;

		private readonly Coordinates _coordinates;
		private readonly Containers.Controllers.StackContainer _container;
		private readonly Constructions _constructions;
		private readonly Transform _transform;

		/// <summary>
		/// Looked up afresh on every IsActual that passes the hammer test.
		/// </summary>
		private Construct.Model.Construction _construction;
		private bool                         _use;
		private string                       _icon;
		/// <summary>
		/// Set in Press and read in Release, so it names the thing type that started the current
		/// build.
		/// </summary>
		private Things.Models.ThingType      _currentUsed;

		/// <summary>
		/// Filled by the preview's Show and reported by Check.
		/// </summary>
		private bool _isCheck;

		public Build(Containers.Controllers.StackContainer container, Constructions constructions,
			Survival.Windows.BuilderPreviewManager preview, BuildComplete buildComplete, Arms arms, Survival.Signals.Swimming onSwimming,
			HorizontalPlane plane, Statistics.Signals.StatisticsInc statisticsInc, Survival.Signals.ResetBuilding onResetBuilding)
		{
			_container = container;
			_constructions = constructions;
			_preview = preview;
			_buildComplete = buildComplete;
			_arms = arms;
			_onSwimming = onSwimming;
			_plane = plane;
			_statisticsInc = statisticsInc;
			// The main camera is read once, here, and its transform is the origin and direction of
			// every plane cast.
			_transform = Camera.main.transform;
			// Entering water hides the preview; a false value leaves it alone.
			_onSwimming.Listen(b =>
			{
				if (b)
				{
					_preview.Hide();
				}
			});
			_onResetBuilding = onResetBuilding;
		}

		public int Priority
		{
			// Fixed at 650, which is above Station (500) and below Swimming (990) and Pickup
			// (1000).
			get { return 650; }
		}

		public bool IsActual(ScreenState state)
		{
			// Any screen other than Default hides the preview.
			if (state != ScreenState.Default)
			{
				_preview.Hide();
				return false;
			}
			var cell = _container.Selected();
			// Both tests must pass: the use is Hammer or MetalHammer, and the kind is Build or
			// SingleBuild.
			var hammer = cell != null && cell.Thing != null && (cell.Thing.Use == Things.Enums.ThingUse.Hammer || cell.Thing.Use == Things.Enums.ThingUse.MetalHammer) &&
			             (cell.Thing.Kind == Things.Enums.ThingClass.Build || cell.Thing.Kind == Things.Enums.ThingClass.SingleBuild);
			if (hammer)
			{
				// An empty build element returns false without hiding the preview.
				if (cell.Thing.OnBuild.Element == string.Empty)
				{
					return false;
				}
				_construction = _constructions.Find(cell.Thing.OnBuild.Element);
				var planePosition = Vector3.zero;
				var comparePoint = _transform.position;
				if (_plane.Cast(_transform.position, _transform.rotation, out planePosition))
				{
					// The camera point is dropped to the plane's height, so dist is the horizontal
					// distance. Example: camera at (0,1.7,0) and hit at (3,0,4) gives (0,0,0) to
					// (3,0,4), a distance of 5, which is over 4, so the preview is hidden.
					comparePoint.y = planePosition.y;
					var dist = Vector3.Distance(comparePoint, planePosition);
					if (dist < 0.4f || dist > 4f)
					{
						_preview.Hide();
						return false;
					}
					_preview.Show(_transform.position, planePosition, _construction, out _icon,out _isCheck);
					_arms.Draw(cell.Thing.Uid, cell.Thing.Use);
					return true;
				}
				_preview.Hide();
				return false;
			}
			_preview.Hide();
			return false;
		}

		public void Act()
		{
			Press();
		}

		public bool Check()
		{
			return _isCheck;
		}

		public bool IsUse()
		{
			return _use;
		}

		public float Press()
		{
			// _use stays true until Release.
			_use = true;
			var cell = _container.Selected();
			// The cell itself is not null-checked. With no thing in it, _currentUsed keeps its
			// previous value.
			if (cell.Thing != null)
			{
				_currentUsed = cell.Thing.Uid;
				_arms.Use(cell.Thing.Use, () => { });
			}
			return 0f;
		}

		public void Release()
		{
			_use = false;
			// When the preview rejects, the selection, building state and arms are reset and
			// nothing is consumed.
			if (!_preview.Accept())
			{
				_container.Deselect();
				_onResetBuilding.Fire();
				_arms.Disable();
				return;
			}
			// On success the build-complete signal, the removal of the item and the statistic key
			// "build.item.<uid>" all use the type recorded at Press.
			_buildComplete.Fire(_currentUsed.Uid);
			_container.RemoveSelected();
			_statisticsInc.Fire("build.item."+_currentUsed.Uid);
			D.Log("item build " + _currentUsed.Uid);
		}

		public void NotActual()
		{
		}
	}
}
