// Stand-in for the engine's UI (UnityEngine.UI: Graphic, Image, Text, Selectable, Button), events
// (UnityEngine.Events: UnityAction, UnityEvent) and event system (UnityEngine.EventSystems:
// UIBehaviour, EventTrigger, BaseEventData). Nothing is drawn; the host reads and clicks them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class BaseEventData { }

	public enum EventTriggerType
	{
		PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick
	}

	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		/// <summary>Host surface: a pointer event on this object calls the entries for it.</summary>
		public void Raise(EventTriggerType id)
		{
			foreach (Entry e in triggers.ToArray())
				if (e.eventID == id) e.callback.Invoke(new BaseEventData());
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	/// <summary>
	/// This stub has no interactable flag, unlike Unity's Selectable, whose interactable defaults
	/// to true and, when false, keeps a Button from raising onClick.
	/// </summary>
	public class Selectable : UIBehaviour
	{
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}
