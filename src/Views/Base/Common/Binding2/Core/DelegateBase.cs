/*
 * Abstract invocable delegate wrapper whose GetParameters flattens the incoming arguments into an
 * array of the size MethodParamsCount.
 */
using System.Collections;
using System.Collections.Generic;

namespace Assets.Views.Base.Common.Binding2.Core
{
   public abstract class DelegateBase : IDelegateBase
   {
      protected DelegateBase()
      {
      }

      public abstract object Invoke(object target, params object[] parameters);

      protected abstract int MethodParamsCount { get; }

      /// <summary>
      /// Null arguments are skipped, and an argument whose type is exactly List&lt;object&gt; is
      /// spread out. Example: (a, null, [b, c]) with count 3 gives [a, b, c]. Unfilled slots stay
      /// null, and more values than the count throws.
      /// </summary>
      protected object[] GetParameters(params object[] parameters)
      {
         var index = 0;

         var methodParams = new object[MethodParamsCount];

         foreach (var p in parameters)
         {
            if (p == null)
               continue;

            if (p.GetType() != typeof (List<object>))
            {
               methodParams[index++] = p;
            }
            else
            {
               var enumParam = p as IEnumerable;

               foreach (var value in enumParam)
               {
                  methodParams[index++] = value;
               }
            }
         }
         return methodParams;
      }
   }
}
