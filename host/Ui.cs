// Builds the UI objects of the scenes: named objects with a RectTransform, buttons bound to what
// the scenes would bind them to, and Fill, which gives each unset UI reference of an object a child
// named after its field.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class Ui
{
	/// <summary>A UI object under parent, or a root when parent is null.</summary>
	public static GameObject Node(string name, Transform parent, bool active = true)
	{
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		if (!active)
		{
			go.SetActive(false);
		}
		return go;
	}

	public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
	{
		return Node(name, parent, active).AddComponent<T>();
	}

	public static Button Button(string name, Transform parent, UnityAction action, bool active = true)
	{
		Button button = Add<Button>(name, parent, active);
		if (action != null)
		{
			button.onClick.AddListener(action);
		}
		return button;
	}

	/// <summary>The three save slots: buttons named name + slot, each with its date text, calling click with the slot.</summary>
	public static Text[] Slots(string name, Transform parent, System.Action<int> click)
	{
		var dates = new Text[3];
		for (int i = 0; i < dates.Length; i++)
		{
			int slot = i;
			Button slotButton = Button(name + i, parent, delegate { click(slot); });
			dates[i] = Add<Text>("saveDate" + i, slotButton.transform);
		}
		return dates;
	}

	public static RectTransform Rect(string name, Transform parent)
	{
		return (RectTransform)Node(name, parent).transform;
	}

	/// <summary>
	/// For each unset serialized field of target that holds a GameObject or a component, creates a
	/// child of parent named after the field, with that component; an unset Sprite gets a
	/// placeholder from "Pics/".
	/// </summary>
	public static void Fill(object target, Transform parent)
	{
		for (System.Type type = target.GetType(); type != typeof(object) && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
				{
					continue;
				}
				if (field.GetCustomAttribute<HideInInspector>() != null)
				{
					continue;
				}
				object value = field.GetValue(target);
				bool set = value is Object o ? o != null : value != null;
				if (set)
				{
					continue;
				}
				// A field whose name starts with a Cyrillic letter gets its Latin look-alike, so
				// the name can be typed.
				string name = field.Name.Replace('\u0441', 'c');
				System.Type fieldType = field.FieldType;
				if (fieldType == typeof(Sprite))
				{
					field.SetValue(target, Resources.Load<Sprite>("Pics/" + name));
				}
				else if (fieldType == typeof(GameObject))
				{
					field.SetValue(target, Node(name, parent));
				}
				else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
				{
					field.SetValue(target, Node(name, parent).AddComponent(fieldType));
				}
			}
		}
	}
}
