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
            _acceptable = false;
            _construction = construction;
            _placement = _construction.Placement;
            bool _isGround = _placement == Air.Ground || _placement == Air.Center;
            _position = _coordinates.ToPosition(hit);
            Location _grid = _coordinates.ToGrid(_position);
            _rotation = _coordinates.Orientation(_grid);
            bool _connected = false;

            bool _support = _building.IsGroundConnected(_grid, _placement);

            bool _isWater = _construction.SectionType == SectionType.InWaterConnected 
                            || _construction.SectionType == SectionType.InWater;

            bool _isTerrain = _grid.Z <= 0;
            if (_isTerrain && (_isWater != false))
            {
                _connected = _support;
            }
            else
            {
                if (_isTerrain)
                {
                    bool _isCenter = _construction.SectionType == SectionType.Center;
                    bool _isSuccess = _builder.HasSupport(
                        _construction.GetSection(_grid, (int)_rotation.eulerAngles.y),  _construction.SectionType);
                    if (_isCenter)
                    {
                        _connected = _isSuccess;
                    }
                    else
                    {
                        _connected = _support ? true : _isSuccess;
                    }
                }
                else
                {
                    SectionType _ground = _construction.SectionType;
                    if (!_support && _ground == SectionType.Ground)
                    {
                        _ground = SectionType.AirGround;
                    }
                    _connected = _builder.HasSupport(
                        _construction.GetSection(_grid, (int)_rotation.eulerAngles.y), _ground);
                }
            }


            bool _space = !_isGround ? 
                _coordinates.IsWall(_grid) : _coordinates.IsPlatform(_grid);
            float _range = Vector3.Distance(position, _position);
            if (_range < .4f || _range > 4f)
            {
                _view.Hide();
                icon = "icon-empty";
                isCheck = false;
                return false;
            }
            bool _door = false;
            RaycastHit _hit;
            if (Physics.Raycast(position, hit - position, out _hit, _range))
            {
                string _name = _hit.transform.gameObject.name;
                _door = _name != null && _name.Contains("Door");
            }

            _view.SetPositionForGizmo(hit);
            
            Collider[] _other = Physics.OverlapSphere(hit, .25f, LayerMask.GetMask("Enemy")); 
            bool _enemy = _other.Length > 0;
            bool _onTheWater = BoatOnTheWatter(_construction, _position);
            if (!_onTheWater)
            {
                _view.Hide();
                icon = "icon-empty";
                isCheck = false;
                return false;
            }

            if (_connected && _space != false 
                 && _building.IsEmpty(_position, _placement) 
                 && !_door 
                 && _onTheWater != false 
                 && !_enemy)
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

            return true;
        }

        private bool BoatOnTheWatter(Construction construction, Vector3 position)
        {
            bool _isWater = construction.SectionType == SectionType.InWaterConnected 
                            || construction.SectionType == SectionType.InWater;
            
            if (_isWater && position.y > 0)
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
            return _acceptable && _builder.Create(
                _construction, _placement, _position, _rotation) != null;
        }
    }
}
