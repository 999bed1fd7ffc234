/*
 * Process-wide, lazily created singleton that caches delegate wrappers by an integer hash and
 * exposes one shared DelegateFactory.
 */
using System;
using System.Collections.Generic;

namespace Assets.Views.Base.Common.Binding2.Core
{
   public class DelegatesCashe
   {
      private static DelegatesCashe _instance;

      private readonly Dictionary<int, IDelegateBase> _cashedDelegates = new Dictionary<int, IDelegateBase>();
      private readonly IDelegateFactory _factory = new DelegateFactory();

      private DelegatesCashe()
      {
      }

      public static DelegatesCashe GetInstance()
      {
         if (_instance == null)
            _instance = new DelegatesCashe();

         return _instance;
      }

      public IDelegateFactory Factory { get { return _factory; } }

      /// <summary>
      /// genMethod runs only on a cache miss. Two requests that share a hash get the first cached
      /// delegate.
      /// </summary>
      public IDelegateBase GetOrAddDelegate(int hash, Func<IDelegateBase> genMethod)
      {
         IDelegateBase commandDelegate;
         if (!_cashedDelegates.TryGetValue(hash, out commandDelegate))
            _cashedDelegates.Add(hash, commandDelegate = genMethod());
         return commandDelegate;
      }

   }
}
