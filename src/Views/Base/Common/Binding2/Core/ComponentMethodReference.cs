/*
 * Non-generic, serializable MethodReferenceOf over Component; constructors pass the component and
 * member name straight to the base.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2.Core
{
   [Serializable]
   public class ComponentMethodReference : MethodReferenceOf<Component>
   {
      public ComponentMethodReference()
      {
      }

      public ComponentMethodReference(Component component, string field)
         : base(component, field)
      {
      }
   }
}
