using System;
using System.Collections.Generic;

namespace Assets.Views.Base.Common.Binding2.PropertyBlock
{
   /// <summary>
   /// The view-model side of a binding: the properties, collections or commands it reads, each
   /// named by a path.
   /// </summary>
   [Serializable]
   public sealed class PropertyBlock : BindingContainsBase
   {
      public List<PropertyData> Properties = new List<PropertyData>();

      public PropertyBlock(Binding binding)
      {
         OuterBinding = binding;
      }

      /// <summary>
      /// Registers every path with the owning binding; a null path becomes an empty one.
      /// </summary>
      public void RegisterPaths()
      {
         foreach (PropertyData propertyData in Properties)
         {
            OuterBinding.RegisterPath(ref propertyData.Path);
         }
      }
   }
}
