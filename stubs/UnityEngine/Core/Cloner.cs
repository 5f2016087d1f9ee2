// Stand-in for Unity's Instantiate copying: clones a hierarchy or an asset by copying its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Placement? pose, Transform parent, bool worldStays)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object copy = (Object)New(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject)
				{
					Engine.Awaken(copy);
				}
				return copy;
			}
			GameObject root = CloneTree(src, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, map, 0);
				}
			}
			root.name = src.name + "(Clone)";
			root.transform.localPosition = pose?.position ?? (parent == null || worldStays ? src.transform.position : src.transform.localPosition);
			root.transform.localRotation = pose?.rotation ?? (parent == null || worldStays ? src.transform.rotation : src.transform.localRotation);
			if (parent != null)
			{
				root.transform.SetParent(parent, worldStays);
			}
			root.offScene = false;
			Engine.RefreshTree(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, parent == null) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null)
			{
				go.transform.parentTr = parent;
				parent.children.Add(go.transform);
			}
			foreach (Component c in src.components)
			{
				if (!(c is Transform) && !c.destroyed)
				{
					var copy = (Component)New(c.GetType());
					Engine.Attach(go, copy);
					if (copy is Behaviour b)
					{
						b.enabledFlag = ((Behaviour)c).enabledFlag;
					}
					map[c] = copy;
				}
			}
			foreach (Transform child in src.transform.children)
			{
				CloneTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
		}

		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] found))
			{
				return found;
			}
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t.Assembly == engine || IsSerialized(f))
					{
						list.Add(f);
					}
				}
			}
			return fieldCache[type] = list.ToArray();
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType);
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(t.GetGenericArguments()[0]);
			}
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == engine
				|| (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && t.Assembly != typeof(object).Assembly);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				f.SetValue(dst, Copy(f.GetValue(src), map, depth, f.DeclaringType.Assembly == engine));
			}
		}

		internal static void InitSerialized(object target, int depth)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				Type t = f.FieldType;
				if (f.DeclaringType.Assembly == engine || depth > 7 || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t))
				{
					continue;
				}
				if (t == typeof(string))
				{
					f.SetValue(target, "");
				}
				else if (t.IsArray)
				{
					f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				}
				else if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
				{
					object value = Activator.CreateInstance(t);
					InitSerialized(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		static object Copy(object value, Dictionary<object, object> map, int depth, bool shallow)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
			{
				return value;
			}
			if (value is Object o)
			{
				return map.TryGetValue(o, out object mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Copy(array.GetValue(i), map, depth + 1, shallow), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
			{
				if (value is IList list && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					var copy = (IList)Activator.CreateInstance(t);
					foreach (object item in list)
					{
						copy.Add(Copy(item, map, depth + 1, shallow));
					}
					return copy;
				}
				try
				{
					return Activator.CreateInstance(t, value);
				}
				catch (MissingMethodException)
				{
					return value;
				}
			}
			if (shallow || t.Assembly == engine || depth > 7 || !IsSerializable(t))
			{
				return value;
			}
			object clone = t.IsValueType ? value : New(t);
			CopyFields(value, clone, map, depth + 1);
			return clone;
		}
	}
}
