/*
 * Nests a two-value enum, Opened and Closed, inside an otherwise empty class.
 */
using System;
using Containers.Models;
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
