// Stand-in for the Unity engine: the host's pointer (click, enter, exit on a named object), as the EventSystem and mouse messages deliver it.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static partial class Engine
	{
		// A press and release on the object: pointer down, click (a Button's onClick when it is interactable), then OnMouseDown (as the mouse messages are, to the object itself).
		public static void Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return;
			PointerEventData data = new PointerEventData();
			foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(go)) Deliver(() => h.OnPointerDown(data));
			foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(go)) Deliver(() => h.OnPointerClick(data));
			Mouse(go, "OnMouseDown");
		}

		public static void PointerEnter(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return;
			PointerEventData data = new PointerEventData();
			foreach (IPointerEnterHandler h in Handlers<IPointerEnterHandler>(go)) Deliver(() => h.OnPointerEnter(data));
			Mouse(go, "OnMouseOver");
		}

		public static void PointerExit(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return;
			PointerEventData data = new PointerEventData();
			foreach (IPointerExitHandler h in Handlers<IPointerExitHandler>(go)) Deliver(() => h.OnPointerExit(data));
			Mouse(go, "OnMouseExit");
		}

		// The mouse message goes to the enabled scripts of the object, if it is still active.
		static void Mouse(GameObject go, string message)
		{
			if (!go.activeInHierarchy) return;
			foreach (MonoBehaviour b in Handlers<MonoBehaviour>(go)) Call(b, message, null);
		}

		// The enabled components of the object that handle the event, taken before any of them runs.
		static List<T> Handlers<T>(GameObject go) where T : class
		{
			List<T> found = new List<T>();
			foreach (Component c in go.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (c is T && (b == null || b.enabled)) found.Add(c as T);
			}
			return found;
		}

		// As the EventSystem does, a handler's exception is logged and the other handlers still run.
		static void Deliver(Action call)
		{
			try { call(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
