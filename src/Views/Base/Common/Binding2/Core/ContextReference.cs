/*
 * Serializable reference to a view-model Context together with a member name and a BindingPath,
 * all hidden from the default inspector. ToString renders it as the context's short type name
 * followed by the member name.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;
using Assets.Views.Base.Common.Binding.Core;

namespace Assets.Views.Base.Common.Binding2.Core
{
   [Serializable]
   public class ContextReference
   {
      [HideInInspector, SerializeField]
      private Assets.ViewModel.Base.Common.Contextes.Core.Context _target;

      [HideInInspector, SerializeField]
      private string _name;

      [HideInInspector, SerializeField] public BindingPath Path; 

      public ContextReference()
      {
      }

      public ContextReference(Assets.ViewModel.Base.Common.Contextes.Core.Context target, string name)
      {
         _target = target;
         _name = name;
      }

      public Assets.ViewModel.Base.Common.Contextes.Core.Context Target
      {
         get { return _target; }
         set { _target = value; }
      }

      public string Name
      {
         get { return _name; }
         set { _name = value; }
      }

      public override string ToString()
      {
         return ToString(_target, Name);
      }

      // Класс сформирован для комбобокса с выпадающим риквайрдом, где будут выводиться названия свойств конкретного компонента (почти как в библиотеке элементов). 
      public static string ToString(Assets.ViewModel.Base.Common.Contextes.Core.Context comp, string property)
      {
         if (comp != null)
         {
            // The namespace is cut at the last dot. For example, type A.B.MyContext with property
            // Score gives MyContext.Score, an empty property gives MyContext.[property], and a
            // null context gives null.
            string compTypeShort = comp.GetType().ToString();

            var lastIndex = compTypeShort.LastIndexOf('.');
            if (lastIndex > 0)
               compTypeShort = compTypeShort.Substring(lastIndex + 1);

            if (!string.IsNullOrEmpty(property))
               return compTypeShort + "." + property;

            return compTypeShort + ".[property]";
         }
         return null;
      }
   }
}
