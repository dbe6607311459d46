/*
 * Holds the data for one HUD marker: a world position, an icon, colours and flags that
 * UIHudMarkerView reads when it places, shows and wires the marker's panel. The constructors
 * differ only in which of these values they take. SupportUid, NewRomb, IsAlwaysSelect and
 * WithArrow are set by no constructor and keep their defaults unless a caller assigns them.
 */
using System;
using UnityEngine;

namespace Markers.Models
{
    public partial class Marker
    {
        public string Uid;
        public Vector3 Position;
        
        public float DrawDistance;

        /// <summary>
        /// When false, the marker is hidden while the player is closer than DrawDistance. When
        /// true, it is hidden while the player is farther than DrawDistance. The comparison happens
        /// in UIHudMarkerView.LateUpdate.
        /// </summary>
        public readonly bool Less;
        public string Icon;
        /// <summary>
        /// Keeps a marker that is behind the camera on screen, mirrored and clamped to the inset
        /// screen area.
        /// </summary>
        public bool IsAlwaysVisible;
        /// <summary>
        /// Each constructor sets at most one of the two click callbacks, and the view subscribes
        /// whichever is non-null.
        /// </summary>
        public readonly Action OnClick;
        public readonly Action<string> OnClickWithUID;
        public bool IsPulse;
        /// <summary>
        /// Only values other than 1 are applied to the panel.
        /// </summary>
        public float Scale;
        public string SupportUid;
        public string NewRomb;
        public bool IsAlwaysSelect;
        public bool WithArrow;
        public Color IconColor;
        public Color CircleColor;

        /// <summary>
        /// Uses a fixed default circle colour and a white icon.
        /// </summary>
        public Marker(string uid, string icon, Vector3 position, float drawDistance, bool less = false, bool isAlwaysVisible = false, bool isPulse = false, Action onClick = null)
        {
            Uid = uid;
            Icon = icon;
            Position = position;
            DrawDistance = drawDistance;
            Less = less;
            OnClick = onClick;
            IsAlwaysVisible = isAlwaysVisible;
            CircleColor = new Color(1.0f, 0.5647059f, 0.0f);
            IconColor = Color.white;
            IsPulse = isPulse;
            Scale = 1f;
        }

        public Marker(string uid, string icon, Vector3 position, float drawDistance, Color iconColor, Color circleColor, bool isPulse = false, bool less = false, bool isAlwaysVisible = false, Action onClick = null)
        {
            Uid = uid;
            Icon = icon;
            Position = position;
            DrawDistance = drawDistance;
            Less = less;
            OnClick = onClick;
            OnClickWithUID = null;
            IsAlwaysVisible = isAlwaysVisible;
            IconColor = iconColor;
            CircleColor = circleColor;
            IsPulse = isPulse;
            Scale = 1f;
        }

        public Marker(string uid, string icon, Vector3 position, float drawDistance, Color iconColor, Color circleColor, bool isPulse = false, float scale = 1f)
        {
            Uid = uid;
            Icon = icon;
            Position = position;
            DrawDistance = drawDistance;
            Less = false;
            IsAlwaysVisible = false;
            OnClick = null;
            OnClickWithUID = null;
            IconColor = iconColor;
            CircleColor = circleColor;
            IsPulse = isPulse;
            Scale = scale;
        }
        
        /// <summary>
        /// Takes no draw distance and fixes it at 0.1, so with Less false the marker shows at
        /// almost any distance.
        /// </summary>
        public Marker(string uid, string icon, Vector3 position, Color iconColor, Color circleColor, Action onClick = null, float scale = 1f)
        {
            Uid = uid;
            Icon = icon;
            Position = position;
            DrawDistance = 0.1f;
            Less = false;
            IsAlwaysVisible = false;
            OnClick = onClick;
            OnClickWithUID = null;
            IconColor = iconColor;
            CircleColor = circleColor;
            IsPulse = false;
            Scale = scale;
        }
        
        /// <summary>
        /// The only constructor that sets OnClickWithUID, which is given the marker's Uid on click.
        /// </summary>
        public Marker(string uid, string icon, Vector3 position, float drawDistance, Color iconColor, Color circleColor, bool isPulse = false, bool less = false, Action<string> onClick = null)
        {
            Uid = uid;
            Icon = icon;
            Position = position;
            DrawDistance = drawDistance;
            Less = less;
            OnClick = null;
            OnClickWithUID = onClick;
            IsAlwaysVisible = false;
            IconColor = iconColor;
            CircleColor = circleColor;
            IsPulse = isPulse;
            Scale = 1f;
        }
    }
}
