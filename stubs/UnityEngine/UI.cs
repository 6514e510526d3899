// Stand-in for the Unity engine: UnityEngine.UI components. They keep their state; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		// A UI graphic always has a RectTransform (Unity requires one): its transform is made one if it is not yet.
		public RectTransform rectTransform { get { return gameObject.AddComponent<RectTransform>(); } }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!enabled || !gameObject.activeInHierarchy || !interactable) return;
			onClick.Invoke();
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }

		// Setting the text, from code or by typing, tells the listeners.
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		string m_Text = "";
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (v == m_Text) return;
				m_Text = v;
				onValueChanged.Invoke(m_Text);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		float m_Value;
		public float value
		{
			get { return m_Value; }
			set { m_Value = value < 0 ? 0 : value > 1 ? 1 : value; }
		}
	}

	public class CanvasScaler : MonoBehaviour
	{
		public float scaleFactor = 1;
	}
}
