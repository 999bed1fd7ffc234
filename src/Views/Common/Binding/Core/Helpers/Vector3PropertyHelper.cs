/*
 * Reads and writes a Vector3 from properties holding vectors, textures or scene objects, picking a
 * conversion from the property's exact value type each time a property is bound. For object-typed
 * properties, reading yields the object's world position, and writing moves the object rather than
 * replacing the property's value.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Common.Binding.Core.Helpers
{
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

        /// <summary>
        /// Tried in order: Vector3, Vector2, Transform, Texture2D, Component, GameObject. Type
        /// matching is exact, so a property typed as some Component subclass does not match the
        /// Component branch. With no match the getter stays null, and GetValue returns
        /// Vector3.zero.
        /// </summary>
        public override bool UpdateGetter(Property p)
        {
            if (TryCreateGetter(p, out _getter))
                return true;

            Func<Vector2> vector2Getter;
            if (TryCreateGetter(p, out vector2Getter))
            {
                // The implicit Vector2 conversion sets z to 0, so (3, 4) reads as (3, 4, 0).
                _getter = () => vector2Getter();
                return true;
            }

            Func<Transform> transformGetter;
            if (TryCreateGetter(p, out transformGetter))
            {
                _getter = () =>
                              {
                                  var transform = transformGetter();
                                  // Reads the world position, not the local one.
                                  return transform != null ? transform.position : Vector3.zero;
                              };
                return true;
            }

            Func<Texture2D> textureGetter;
            if (TryCreateGetter(p, out textureGetter))
            {
                _getter = () =>
                              {
                                  var texture = textureGetter();
                                  // Texture size is exposed as (width, height, 0), for example a
                                  // 256x128 texture gives (256, 128, 0). A destroyed or missing
                                  // texture reads as Vector3.zero, like the other object branches.
                                  return texture != null ? new Vector3(texture.width, texture.height, 0) : Vector3.zero;
                              };
                return true;
            }

            Func<Component> componentGetter;
            if (TryCreateGetter(p, out componentGetter))
            {
                _getter = () =>
                              {
                                  var component = componentGetter();
                                  return component != null ? component.transform.position : Vector3.zero;
                              };
                return true;
            }

            Func<GameObject> gameObjectGetter;
            if (TryCreateGetter(p, out gameObjectGetter))
            {
                _getter = () =>
                              {
                                  var gameObject = gameObjectGetter();
                                  return gameObject != null ? gameObject.transform.position : Vector3.zero;
                              };
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same order as the getter minus Texture2D, so a texture property is read-only
        /// here.
        /// </summary>
        public override bool UpdateSetter(Property p)
        {
            if (TryCreateSetter(p, out _setter))
                return true;

            Action<Vector2> vector2Setter;
            if (TryCreateSetter(p, out vector2Setter))
            {
                // Writing to a Vector2 property drops z: (1, 2, 5) stores (1, 2).
                _setter = (val) => vector2Setter(val);
                return true;
            }

            Func<Transform> transformGetter;
            // For object properties only a getter is built: the property is read at set time and
            // the object it holds is moved, so the property itself is never assigned. A null or
            // destroyed object ignores the value.
            if (TryCreateGetter(p, out transformGetter))
            {
                _setter = v =>
                              {
                                  var val = transformGetter();
                                  if (val != null) val.position = v;
                              };
                return true;
            }

            Func<Component> componentGetter;
            if (TryCreateGetter(p, out componentGetter))
            {
                _setter = v =>
                              {
                                  var val = componentGetter();
                                  if (val != null) val.transform.position = v;
                              };
                return true;
            }

            Func<GameObject> gameObjectGetter;
            if (TryCreateGetter(p, out gameObjectGetter))
            {
                _setter = v =>
                              {
                                  var val = gameObjectGetter();
                                  if (val != null) val.transform.position = v;
                              };
                return true;
            }

            // No match leaves _setter null, so SetValue does nothing.
            return false;
        }
    }
}
