using System.Collections.Generic;

namespace Assets.Views.Common.Utils
{
    /// <summary>
    /// Keeps the objects enabled since the last instantiation and initialises them at once when
    /// the instantiation is done, instead of waiting for the engine's next Start pass.
    /// </summary>
    public static class InstantiateInitController
    {
        private static readonly List<IInstantiateInitable> ToInit = new List<IInstantiateInitable>();

        public static void AddToInit(IInstantiateInitable initable)
        {
            if (initable != null && !ToInit.Contains(initable))
            {
                ToInit.Add(initable);
            }
        }

        /// <summary>
        /// The list is cleared before the calls, so objects enabled by an initialisation wait for
        /// the next call.
        /// </summary>
        public static void InitAndClear()
        {
            var initables = ToInit.ToArray();
            ToInit.Clear();

            foreach (var initable in initables)
            {
                // Objects destroyed meanwhile are skipped.
                var unityObject = initable as UnityEngine.Object;
                if (unityObject is object && !unityObject)
                {
                    continue;
                }
                initable.InstantiateInit();
            }
        }
    }
}
