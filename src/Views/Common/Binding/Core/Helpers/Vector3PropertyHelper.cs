using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Common.Binding.Core.Helpers
{
    /// <summary>
    /// Maps vectors, transforms, textures and scene objects onto a Vector3 for position- or
    /// size-driven views.
    /// </summary>
    public class Vector3PropertyHelper: PropertiesHelper<Vector3>
    {
        private Action<Vector3> _setter;
        private Func<Vector3> _getter;

        public override Vector3 GetValue()
        {
            return _getter != null ? _getter() : Vector3.zero;
        }

        public override void SetValue(Vector3 val)
        {
            if (_setter != null) _setter(val);
        }

        public override bool UpdateGetter(Property p)
        {
            if (TryCreateGetter(p, out _getter))
                return true;

            Func<Vector2> res;
            if (TryCreateGetter(p, out res))
            {
                // A Vector2 widens with z set to 0; (3, 4) becomes (3, 4, 0).
                _getter = () => res();
                return true;
            }

            Func<Transform> res1;
            if (TryCreateGetter(p, out res1))
            {
                _getter = () =>
                              {
                                  var v2 = res1();
                                  // A destroyed or missing Transform reads as Vector3.zero instead
                                  // of throwing.
                                  return v2 != null ? v2.position : Vector3.zero;
                              };
                return true;
            }

            Func<Texture2D> res2;
            if (TryCreateGetter(p, out res2))
            {
                _getter = () =>
                              {
                                  var v2 = res2();
                                  // Texture size is exposed as (width, height, 0), for example a
                                  // 256x128 texture gives (256, 128, 0). A destroyed or missing
                                  // texture reads as Vector3.zero, like the other object branches.
                                  return v2 != null ? new Vector3(v2.width, v2.height, 0) : Vector3.zero;
                              };
                return true;
            }

            Func<Component> res3;
            if (TryCreateGetter(p, out res3))
            {
                _getter = () =>
                              {
                                  var v2 = res3();
                                  return v2 != null ? v2.transform.position : Vector3.zero;
                              };
                return true;
            }

            Func<GameObject> res4;
            if (TryCreateGetter(p, out res4))
            {
                _getter = () =>
                              {
                                  var v2 = res4();
                                  return v2 != null ? v2.transform.position : Vector3.zero;
                              };
                return true;
            }

            return false;
        }

        public override bool UpdateSetter(Property p)
        {
            if (TryCreateSetter(p, out _setter))
                return true;

            Action<Vector2> res;
            if (TryCreateSetter(p, out res))
            {
                // Narrowing to Vector2 drops z, so (1, 2, 5) is stored as (1, 2).
                _setter = (val) => res(val);
                return true;
            }

            Func<Transform> res1;
            // For object properties the setter moves the object rather than replacing the property
            // value, so only the getter of the property is needed.
            if (TryCreateGetter(p, out res1))
            {
                _setter = v =>
                              {
                                  var val = res1();
                                  if (val != null) val.position = v;
                              };
                return true;
            }

            Func<Component> res3;
            if (TryCreateGetter(p, out res3))
            {
                _setter = v =>
                              {
                                  var val = res3();
                                  if (val != null) val.transform.position = v;
                              };
                return true;
            }

            Func<GameObject> res4;
            if (TryCreateGetter(p, out res4))
            {
                _setter = v =>
                              {
                                  var val = res4();
                                  if (val != null) val.transform.position = v;
                              };
                return true;
            }

            return false;
        }
    }
}
