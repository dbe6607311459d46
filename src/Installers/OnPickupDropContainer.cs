/*
 * Zenject signal type whose single parameter is the DropContainerComponent involved.
 */
using Survival.Components;
using UnityEngine;
using Zenject;

namespace Installers
{
    public class OnPickupDropContainer : Signal<DropContainerComponent, OnPickupDropContainer>
    {
    }
}
