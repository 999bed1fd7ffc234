using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Assets.Plugins.Runtime.Library.Extensions {
    public static class TypeExtensions {
        /// <summary>
        /// Finds a public extension method of that name whose first parameter takes the type, in
        /// the static classes of the loaded assemblies; null when there is none. Of several, the
        /// one for the nearest base type wins, so an extension of TweenPosition beats one of
        /// UITweener for a TweenPosition.
        /// </summary>
        public static MethodInfo TryGetMethodInExtensions(this Type type, string name) {
            MethodInfo found = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                Type[] types;
                try {
                    types = assembly.GetTypes();
                } catch (ReflectionTypeLoadException e) {
                    types = e.Types;
                }

                foreach (Type holder in types) {
                    // Extension methods live only in static (sealed and abstract), non-generic,
                    // non-nested classes.
                    if (holder == null || !holder.IsSealed || !holder.IsAbstract || holder.IsGenericType || holder.IsNested) {
                        continue;
                    }

                    foreach (MethodInfo method in holder.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
                        if (method.Name != name || !method.IsDefined(typeof(ExtensionAttribute), false)) {
                            continue;
                        }
                        ParameterInfo[] parameters = method.GetParameters();
                        if (parameters.Length > 0 && parameters[0].ParameterType.IsAssignableFrom(type)
                            && (found == null || found.GetParameters()[0].ParameterType.IsAssignableFrom(parameters[0].ParameterType))) {
                            found = method;
                        }
                    }
                }
            }
            return found;
        }
    }
}
