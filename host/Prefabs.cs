// The start's prefab builder: Unity's prefab assets are not shipped, so each prefab the game loads from Resources is
// made here from a component type, its references filled as the prefab's children held them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Prefabs
{
	static readonly Assembly game = typeof(GameManager).Assembly;

	// What an abstract field type is filled with.
	static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type> { { typeof(UITweener), typeof(TweenAlpha) }, { typeof(UIRect), typeof(UIWidget) } };

	// A prefab of T: T on an object outside the scene (inactive, as an asset is), each of its unset serialized reference
	// fields filled with a child carrying that field's type.
	public static T Build<T>(string name = null) where T : Component
	{
		return (T)Build(typeof(T), name ?? typeof(T).Name);
	}

	public static Component Build(Type type, string name)
	{
		Component c = EngineHost.MakePrefab(new GameObject(name)).AddComponent(type);
		Fill(c, 0);
		return c;
	}

	// A prefab of T alone, outside the scene: what it refers to is set by its builder.
	public static T Asset<T>(string name) where T : Component
	{
		return EngineHost.MakePrefab(new GameObject(name)).AddComponent<T>();
	}

	// Builds the prefab and registers it under its Resources path.
	public static T Register<T>(string path, string name = null) where T : Component
	{
		T prefab = Build<T>(name ?? path.Substring(path.LastIndexOf('/') + 1));
		EngineHost.RegisterResource(path, prefab);
		return prefab;
	}

	// Fills the game's serialized GameObject, Transform and Component fields left unset (and shown in the inspector) with
	// children of their types.
	// A child's own game fields are filled one level down; the game's singletons (found at run time) are left unset, and
	// so are the fields named in leave (references the prefab leaves empty, set or found by the code at run time).
	public static void Fill(Component c, int depth, params string[] leave)
	{
		for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type type = f.FieldType;
				if (Array.IndexOf(leave, f.Name) >= 0 || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))
					|| !typeof(UnityEngine.Object).IsAssignableFrom(type) || (UnityEngine.Object)f.GetValue(c) != null)
				{
					continue;
				}
				if (type == typeof(GameObject))
				{
					f.SetValue(c, Child(f.Name, c.gameObject));
				}
				else if (type == typeof(Transform))
				{
					f.SetValue(c, Child(f.Name, c.gameObject).transform);
				}
				else if (typeof(Component).IsAssignableFrom(type) && (!type.IsAbstract || concrete.TryGetValue(type, out type)) && !Singleton(type))
				{
					Component child = Child(f.Name, c.gameObject).AddComponent(type);
					if (depth < 1)
					{
						Fill(child, depth + 1);
					}
					f.SetValue(c, child);
				}
			}
		}
	}

	static bool Singleton(Type type)
	{
		const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && t.Assembly == game; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(all))
			{
				if (f.FieldType == t)
				{
					return true;
				}
			}
			foreach (PropertyInfo p in t.GetProperties(all))
			{
				if (p.PropertyType == t)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static T Add<T>(string name, GameObject parent) where T : Component
	{
		return Child(name, parent).AddComponent<T>();
	}

	// A popup over the board (GUIManager.Add3DGUI anchors its widget): a label that goes after a second.
	public static GameObject Popup(GameObject popup)
	{
		EngineHost.MakePrefab(popup).AddComponent<UIWidget>();
		Add<UILabel>("Label", popup);
		popup.AddComponent<DestroyOnAction>().Delay = 1f;
		return popup;
	}
}
