/*
 * Builds a placement preview for a construction at the point the player aims at and decides
 * whether it can be built there. Show converts the hit point to a build position, a grid cell and
 * a rotation. It checks support, free space, distance, door and enemy blockers and water rules,
 * then paints the preview right or wrong and remembers the result. Accept builds only when the
 * latest Show marked the placement acceptable.
 */
using Construct;
using Construct.Model;
using Survival.Widgets;
using UnityEngine;
using Builder = Construct.Model.Builder;

namespace Survival.Windows
{
    public partial class BuilderPreviewManager
    {
        private readonly BuilderPreview _view;
        private readonly Building _building;
        private readonly Builder _builder;
        private readonly Coordinates _coordinates;
        /// <summary>
        /// These fields hold the result of the latest Show and are read by Accept.
        /// </summary>
        private Air _placement;
        private Vector3 _position;
        private Quaternion _rotation;
        private Construction _construction;
        private bool _acceptable;

        public BuilderPreviewManager(BuilderPreview view, Building building,
             Builder builder, Coordinates coordinates)
        {
            _view = view;
            _building = building;
            _builder = builder;
            _coordinates = coordinates;
        }

        public bool Show(Vector3 position, Vector3 hit,
             Construction construction, out string icon, out bool isCheck)
        {
            // Cleared first, so a hidden or wrong preview can never be accepted on the strength of
            // an earlier result.
            _acceptable = false;
            _construction = construction;
            _placement = _construction.Placement;
            bool isGround = _placement == Air.Ground || _placement == Air.Center;
            _position = _coordinates.ToPosition(hit);
            Location grid = _coordinates.ToGrid(_position);
            _rotation = _coordinates.Orientation(grid);
            bool connected = false;

            // Ground attachment of this cell; how it counts depends on the branches below.
            bool support = _building.IsGroundConnected(grid, _placement);

            bool isWater = _construction.SectionType == SectionType.InWaterConnected 
                            || _construction.SectionType == SectionType.InWater;

            // Cells at Z zero or below count as terrain. Water sections there need only ground
            // support; other terrain sections need builder support if they are center sections,
            // and either kind of support otherwise.
            bool isTerrain = grid.Z <= 0;
            if (isTerrain && (isWater != false))
            {
                connected = support;
            }
            else
            {
                if (isTerrain)
                {
                    bool isCenter = _construction.SectionType == SectionType.Center;
                    bool isSuccess = _builder.HasSupport(
                        _construction.GetSection(grid, (int)_rotation.eulerAngles.y),  _construction.SectionType);
                    if (isCenter)
                    {
                        connected = isSuccess;
                    }
                    else
                    {
                        connected = support ? true : isSuccess;
                    }
                }
                else
                {
                    SectionType sectionType = _construction.SectionType;
                    // Above terrain, a ground section without ground support is checked as
                    // AirGround instead.
                    if (!support && sectionType == SectionType.Ground)
                    {
                        sectionType = SectionType.AirGround;
                    }
                    connected = _builder.HasSupport(
                        _construction.GetSection(grid, (int)_rotation.eulerAngles.y), sectionType);
                }
            }


            // Non-ground placements need a wall at the cell; ground and center placements need a
            // platform.
            bool space = !isGround ? 
                _coordinates.IsWall(grid) : _coordinates.IsPlatform(grid);
            float range = Vector3.Distance(position, _position);
            // Distance from the viewer to the build position; below 0.4 or above 4 the preview is
            // hidden and Show returns false, so a point 4.5 away hides it.
            if (range < .4f || range > 4f)
            {
                _view.Hide();
                icon = "icon-empty";
                isCheck = false;
                return false;
            }
            bool door = false;
            RaycastHit raycastHit;
            // The ray runs from the viewer toward the hit, no farther than range; any object on it
            // whose name contains "Door" blocks building.
            if (Physics.Raycast(position, hit - position, out raycastHit, range))
            {
                string name = raycastHit.transform.gameObject.name;
                door = name != null && name.Contains("Door");
            }

            _view.SetPositionForGizmo(hit);
            
            // Any collider on the Enemy layer within 0.25 of the hit blocks building.
            Collider[] enemies = Physics.OverlapSphere(hit, .25f, LayerMask.GetMask("Enemy")); 
            bool enemy = enemies.Length > 0;
            bool onTheWater = BoatOnTheWatter(_construction, _position);
            // A water section above y 0 hides the preview entirely instead of showing it as wrong.
            if (!onTheWater)
            {
                _view.Hide();
                icon = "icon-empty";
                isCheck = false;
                return false;
            }

            if (connected && space != false 
                 && _building.IsEmpty(_position, _placement) 
                 && !door 
                 && onTheWater != false 
                 && !enemy)
            {
                _view.Right(_construction, _position, _rotation);
                _acceptable = true;
                icon = "function_icon_01";
                isCheck = true;
            }
            else
            {
                _view.Wrong(_construction, _position, _rotation);
                icon = "icon-empty";
                isCheck = false;
            }

            // true means a preview is shown, right or wrong; false means it was hidden and icon is
            // "icon-empty".
            return true;
        }

        private bool BoatOnTheWatter(Construction construction, Vector3 position)
        {
            bool isWater = construction.SectionType == SectionType.InWaterConnected 
                            || construction.SectionType == SectionType.InWater;
            
            // Only in-water sections can fail: one at y 0.5 fails and one at y 0 passes. Every
            // other section type passes.
            if (isWater && position.y > 0)
            {
                return false;
            }

            return true;
        }
        
        public void Hide()
        {
            _view.Hide();
        }

        public bool Accept()
        {
            // Before any Show, _acceptable is false and && stops before the builder is used;
            // otherwise the build counts only if Create returns non-null.
            return _acceptable && _builder.Create(
                _construction, _placement, _position, _rotation) != null;
        }
    }
}
