// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and the pointer and drag handlers
// (UnityEngine.EventSystems): the components keep their values and fire their events as Unity's do;
// the host's commands deliver the pointer events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A call wired in the scene: a method by name on a target object, with a fixed argument or the
	/// event's own; Instantiate points a target inside the copied hierarchy at its copy.</summary>
	public class PersistentCall
	{
		public Object target;
		public string method;
		public object argument;
		public bool hasArgument;
	}

	public abstract class UnityEventBase
	{
		internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

		public void AddPersistentListener(Object target, string method) { persistentCalls.Add(new PersistentCall { target = target, method = method }); }
		public void AddPersistentListener(Object target, string method, object argument)
		{
			persistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument, hasArgument = true });
		}

		protected void InvokePersistent(object dynamicArgument, bool hasDynamic)
		{
			foreach (PersistentCall c in persistentCalls.ToArray())
			{
				if (c.target == null) continue;
				object arg = c.hasArgument ? c.argument : (hasDynamic ? dynamicArgument : null);
				if (c.target is GameObject && c.method == "SetActive") ((GameObject)c.target).SetActive((bool)arg);
				else Messages.Invoke(c.target, c.method, arg);
			}
		}

		internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
		{
			UnityEventBase n = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (PersistentCall c in persistentCalls)
			{
				Object t;
				if (ReferenceEquals(c.target, null) || !map.TryGetValue(c.target, out t)) t = c.target;
				n.persistentCalls.Add(new PersistentCall { target = t, method = c.method, argument = c.argument, hasArgument = c.hasArgument });
			}
			return n;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void Invoke() { InvokePersistent(null, false); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
		public void Invoke(T0 value)
		{
			InvokePersistent(value, true);
			foreach (UnityAction<T0> a in listeners.ToArray()) a(value);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public class BaseEventData { public bool used; public void Use() { used = true; } }

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public Vector2 position, delta, pressPosition;
		public bool dragging;
		public GameObject pointerDrag, pointerEnter, pointerPress;
		public InputButton button;
		public int clickCount = 1;
	}

	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}
	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string textValue = "";
		public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		float fill = 1;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public bool IsInteractable()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable) return false;
			}
			// Unity's IsInteractable looks only at interactable and the CanvasGroups; this one is
			// also false while the component is disabled or its object is inactive.
			return interactable && isActiveAndEnabled;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// The event's button is ignored here, so any button clicks, whereas Unity's Button reacts
		/// only to the left button.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		[SerializeField] bool isOnValue;
		[SerializeField] ToggleGroup groupValue;

		public ToggleGroup group
		{
			get { return groupValue; }
			set { groupValue = value; if (value != null && isOnValue) value.NotifyToggleOn(this); }
		}
		public bool isOn
		{
			get { return isOnValue; }
			set
			{
				if (isOnValue == value) return;
				if (!value && groupValue != null && !groupValue.allowSwitchOff && !groupValue.OtherOn(this)) return;
				isOnValue = value;
				if (graphic != null) graphic.enabled = value;
				if (value && groupValue != null) groupValue.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
		public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		IEnumerable<Toggle> Members() { return Object.FindObjectsOfType<Toggle>().Where(t => t.group == this); }
		internal bool OtherOn(Toggle t) { return Members().Any(o => o != t && o.isOn); }
		internal void NotifyToggleOn(Toggle on)
		{
			foreach (Toggle t in Members().ToList()) if (t != on && t.isOn) { t.group = null; t.isOn = false; t.group = this; }
		}
		public bool AnyTogglesOn() { return Members().Any(t => t.isOn); }
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		/// <summary>
		/// Nothing in this stub invokes onEndEdit; in Unity it fires when the field loses focus or
		/// the edit is submitted.
		/// </summary>
		public SubmitEvent onEndEdit = new SubmitEvent();
		public Text textComponent;
		[SerializeField] string textValue = "";
		/// <summary>Typing: the value changes and onValueChanged fires; the host then ends the edit (onEndEdit).</summary>
		public string text
		{
			get { return textValue; }
			set
			{
				string v = value ?? "";
				if (textValue == v) return;
				textValue = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		[SerializeField] float valueValue;
		public float value
		{
			get { return valueValue; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (valueValue == v) return;
				valueValue = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	/// <summary>A scroll view: dragging moves the content; the horizontal normalized position follows the content's place.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler
	{
		public RectTransform content;
		public bool horizontal = true, vertical = true;
		/// <summary>
		/// decelerationRate is never read here. The content stops where the drag leaves it and
		/// stays past an end, unlike Unity's ScrollRect, which glides on after release and springs
		/// back inside its bounds.
		/// </summary>
		public float decelerationRate = 0.135f;

		float Room(int axis)
		{
			RectTransform view = (RectTransform)transform;
			return axis == 0 ? content.rect.width - view.rect.width : content.rect.height - view.rect.height;
		}
		public float horizontalNormalizedPosition
		{
			get { float r = Room(0); return r <= 0 ? 0 : -content.anchoredPosition.x / r; }
			set { float r = Room(0); content.anchoredPosition = new Vector2(r <= 0 ? 0 : -value * r, content.anchoredPosition.y); }
		}
		Vector2 dragStart, dragged;
		public void OnBeginDrag(PointerEventData e) { dragged = Vector2.zero; if (content != null) dragStart = content.anchoredPosition; }
		public void OnDrag(PointerEventData e)
		{
			if (content == null) return;
			dragged += new Vector2(horizontal ? e.delta.x : 0, vertical ? e.delta.y : 0);
			content.anchoredPosition = new Vector2(Elastic(dragStart.x + dragged.x, 0), Elastic(dragStart.y + dragged.y, 1));
		}
		/// <summary>Elastic movement: past an end, the content moves only a rubber-band part of the drag.</summary>
		float Elastic(float position, int axis)
		{
			Rect view = ((RectTransform)transform).rect;
			float size = axis == 0 ? view.width : view.height;
			float end = Mathf.Clamp(position, -Mathf.Max(Room(axis), 0), 0), over = position - end;
			return end + (1 - 1 / (Mathf.Abs(over) * 0.55f / size + 1)) * size * Mathf.Sign(over);
		}
	}

	public class LayoutElement : UIBehaviour
	{
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
	}

	public class Outline : UIBehaviour
	{
		/// <summary>
		/// Opaque black here, whereas Unity's Outline defaults to black at half alpha; this stub
		/// also draws no outline.
		/// </summary>
		public Color effectColor = Color.black;
		public Vector2 effectDistance = new Vector2(1, -1);
	}
}
