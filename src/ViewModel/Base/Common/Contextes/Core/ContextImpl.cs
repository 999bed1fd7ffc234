/*
 * Enables and disables the child contexts held in a context's fields. The children are found by
 * reflection on first use: they are instance fields, public or not, declared directly on the
 * context's runtime type and typed as IContext. The field list is cached per type in a static
 * dictionary, while the child array is built once per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;

namespace Assets.ViewModel.Base.Common.Contextes.Core {
    public class ContextImpl : ContextImpl<IContext> {
        public ContextImpl(IContext context) : base(context) {
        }
    }

    public class ContextImpl<T> where T : IContext {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared by all instances and accessed without locking, after the
        /// AppModel.MainThread.CheckCurrent call in BuildChildren.
        /// </summary>
        private static readonly Dictionary<Type, System.Reflection.FieldInfo[]> TypeToFields = new Dictionary<Type, System.Reflection.FieldInfo[]>();
        protected readonly T Context;
        private IContext[] _children;

        public ContextImpl(T context) {
            Context = context;
        }

        /// <summary>
        /// The snapshot is taken on first access, so fields reassigned later, or null at that time,
        /// are never picked up.
        /// </summary>
        private IContext[] Children {
            get { return _children ?? (_children = BuildChildren()); }
        }

        public void EnableChildren() {
            foreach (var cx in Children) {
                cx.Enable();
            }
        }

        public void DisableChildren() {
            foreach (var cx in Children) {
                cx.Disable();
            }
        }

        private IContext[] BuildChildren() {
            AppModel.MainThread.CheckCurrent();

            var type = Context.GetType();
            System.Reflection.FieldInfo[] fieldsInfo;
            if (!TypeToFields.TryGetValue(type, out fieldsInfo)) {
                TypeToFields.Add(type, fieldsInfo = (EnumFields().ToArray()));
            }

            var arr = new IContext[fieldsInfo.Length];
            for (var i = 0; i < fieldsInfo.Length; i++) {
                var field = fieldsInfo[i];
                var cx = (IContext)field.GetValue(Context);
                if (cx != null) {
                    // Null fields leave empty slots, which are dropped before the array is
                    // returned.
                    arr[i] = cx;
                }
                else {
                    Log.ErrorFormat("{0}.{1}: child context is null", type.Name, field.Name);
                }
            }
            return arr.Where(c => c != null).ToArray();
        }

        private IEnumerable<System.Reflection.FieldInfo> EnumFields() {
            var type = Context.GetType();
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)) {
                // Inherited fields are skipped, so contexts held by a base class are not enabled
                // or disabled here.
                if (field.DeclaringType != type) continue;
                if (!typeof(IContext).IsAssignableFrom(field.FieldType)) continue;
                yield return field;
            }
        }
    }
}
