/*
 * Serializable pair of window path and component uid naming one component; the constructor copies
 * both from a ComponentData.
 */
using System;

namespace InteractableInterface
{
   [Serializable]
   public struct Select
   {
      public string Path;
      public string ComponentUid;

      public Select(InteractableInterface.Models.ComponentData data)
      {
         Path = data.IComponent.Path;
         ComponentUid = data.IComponent.ComponentUid;
      }
   }
}
