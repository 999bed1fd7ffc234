/*
 * Non-generic, serializable PropertyReferenceOf over Component; constructors pass the component
 * and member name straight to the base.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.Core
{
   [Serializable]
   public class ComponentPropertyReference : PropertyReferenceOf<Component>
   {
      public ComponentPropertyReference()
      {
      }

      public ComponentPropertyReference(Component component, string field)
         : base(component, field)
      {
      }
   }
}
