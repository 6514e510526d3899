// Stand-in for the Unity engine: the host's pointer (hover and click on a named object), as the EventSystem and mouse messages deliver it.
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

		static List<GameObject> hovered = new List<GameObject>();

		// The pointer moves onto the object (null: off every object). As the EventSystem does, what it
		// was over gets pointer exit, from that object up through its parents, then the object and its
		// parents get pointer enter; the mouse messages go to the object itself.
		public static void Hover(GameObject go)
		{
			PointerEventData data = new PointerEventData();
			foreach (GameObject g in hovered)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (IPointerExitHandler h in Handlers<IPointerExitHandler>(g)) Deliver(() => h.OnPointerExit(data));
			if (hovered.Count > 0 && !hovered[0].destroyed) Mouse(hovered[0], "OnMouseExit");
			hovered.Clear();
			if (go == null || !go.activeInHierarchy) return;
			for (Transform t = go.transform; t != null; t = t.parent) hovered.Add(t.gameObject);
			foreach (GameObject g in hovered)
				foreach (IPointerEnterHandler h in Handlers<IPointerEnterHandler>(g)) Deliver(() => h.OnPointerEnter(data));
			Mouse(go, "OnMouseOver");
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
