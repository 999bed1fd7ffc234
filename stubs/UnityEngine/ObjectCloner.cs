// Stand-in for the Unity engine: Instantiate. A game object is copied with its children and
// components; the fields the engine would save (public or [SerializeField], of savable types) are
// copied, and references to objects inside the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		private const int MaxDepth = 10;

		/// <summary>A copy at the top of the active scene, at the original's place in the world.</summary>
		internal static Object Clone(Object original)
		{
			if (ReferenceEquals(original, null) || original._destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}

			GameObject sourceRoot = original as GameObject;
			if (sourceRoot == null && original is Component) sourceRoot = ((Component)original).gameObject;
			if (sourceRoot == null)
			{
				Object copy = original.CloneShallow();
				copy._destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(sourceRoot, map, pairs);
			root.name = sourceRoot.name + "(Clone)";

			foreach (var pair in pairs)
			{
				CopyFields(pair.Key, pair.Value, map);
			}

			Transform source = sourceRoot.transform;
			Transform target = root.transform;
			root._scene = SceneManagement.SceneManager.ActiveSceneData;
			foreach (Transform t in target.SelfAndDescendants()) t._gameObject._scene = root._scene;
			target._localPosition = source.position;
			target._localRotation = source.rotation;

			foreach (Transform t in target.SelfAndDescendants())
			{
				EngineLoop.Register(t._gameObject);
				foreach (Component c in t._gameObject._components)
				{
					var b = c as MonoBehaviour;
					if (b != null) EngineLoop.Register(b);
				}
			}
			EngineLoop.RefreshTree(root);

			return original is GameObject ? (Object)root : map[original];
		}

		private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var copy = new GameObject(source.name, false);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy._activeSelf = source._activeSelf;
			map[source] = copy;

			Transform from = source.transform, to = copy.transform;
			map[from] = to;
			to._localPosition = from._localPosition;
			to._localRotation = from._localRotation;
			to._localScale = from._localScale;

			foreach (Component c in source._components)
			{
				if (c is Transform) continue;
				Component cc = EngineLoop.CreateComponent(c.GetType(), copy);
				copy._components.Add(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}

			foreach (Transform child in from._children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map, pairs);
				childCopy.transform._parent = to;
				to._children.Add(childCopy.transform);
			}
			return copy;
		}

		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			var behaviour = from as Behaviour;
			if (behaviour != null) ((Behaviour)to)._enabled = behaviour._enabled;

			bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineType ? f.IsInitOnly : !IsSaved(f)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
				}
			}
		}

		private static bool IsSaved(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSavable(f.FieldType);
		}

		private static bool IsSavable(Type t)
		{
			// Any struct counts as savable here and is copied, while Unity saves a custom struct
			// only when it carries [Serializable].
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			// A jagged array (an element type that is itself an array) passes this check, as a
			// List of Lists does, while Unity saves neither nested kind.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSavable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSavable(t.GetGenericArguments()[0]);
			if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the copy; Unity's serializer fills a null field of a
			// [Serializable] class with a fresh instance instead.
			if (value == null) return null;

			var o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : o;
			}

			Type t = value.GetType();
			if (t.IsValueType || value is string || depth > MaxDepth) return value;

			var array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1) return value;
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}

			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}

			if (IsSavable(t) && !(value is Delegate))
			{
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true)
					: RuntimeHelpers.GetUninitializedObject(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (IsSaved(f)) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
					}
				}
				return copy;
			}

			return value;
		}
	}
}
