using System;
using Containers.Models;
using DamageSystem.HealthBar;
using Gui.Window.WindowParts.Craft;
using Survival.Windows;
using Things.Models;
using UnityEngine;

namespace Survival.Components {
    public class DropContainerEnums {
        public enum Type {
            Opened,
            Closed
        }
    }
}
