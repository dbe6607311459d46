/*
 * Pairs an interactable component with its RectTransform; construction stamps the component with
 * its window's path and subscribes the press callback.
 */
using System;
using InteractableInterface.Interfaces;
using UnityEngine;

namespace InteractableInterface.Models
{
   public class ComponentData
   {
      public readonly IInteractableComponent IComponent;
      public readonly RectTransform Transform;

      public ComponentData(IInteractableComponent iComponent, RectTransform thisTransform, string parentPath, Action<string, string> onPress)
      {
         IComponent = iComponent;
         Transform = thisTransform;
         iComponent.Path = parentPath;
         iComponent.Listen(onPress);
      }
   }
}
