// Stand-in for NGUI (not NGUI): the widgets the scripts use hold their state and fire their events; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback _callback;
	private bool _oneShot;

	public EventDelegate(Callback callback) { _callback = callback; }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		EventDelegate del = new EventDelegate(callback) { _oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			if (del._oneShot) list.Remove(del);
			del._callback();
		}
	}
}

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 20;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public bool isSelected;
	private string _value = string.Empty;

	/// <summary>Setting a new value fires onChange, with UIInput.current set to this input.</summary>
	public string value
	{
		get { return _value; }
		set
		{
			value = value ?? string.Empty;
			if (value == _value) return;
			_value = value;
			if (label != null) label.text = value;
			UIInput previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}

	public string text { get { return value; } set { this.value = value; } }
}

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public State state { get; protected set; }

	/// <summary>
	/// Empty in this stub; NGUI's UpdateColor moves the target widget toward the color of the
	/// current state.
	/// </summary>
	public void UpdateColor(bool instant) { }

	public virtual void SetState(State state, bool instant) { this.state = state; }
}

public class UIButton : UIButtonColor
{
	private bool _isEnabled = true;

	public string normalSprite = string.Empty;

	public bool isEnabled
	{
		get { return _isEnabled && enabled; }
		set
		{
			_isEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>
	/// Does nothing in this stub; NGUI moves the scroll view back to its starting position.
	/// </summary>
	public void ResetPosition() { }
	public void UpdateScrollbars(bool recalculateBounds) { }
}

public class UISlider : MonoBehaviour
{
	private float _value;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return _value; }
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (clamped == _value) return;
			_value = clamped;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UITable : MonoBehaviour
{
	public bool repositionNow;

	/// <summary>
	/// Only clears the flag in this stub; NGUI's UITable first lays out its children when the flag
	/// is set.
	/// </summary>
	void LateUpdate() { repositionNow = false; }
}

public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject;
}

public class TweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 0f;
	public float duration = 1f;
	public float value = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	private float _factor;
	private bool _playing;

	public void ResetToBeginning()
	{
		_factor = 0f;
		value = from;
	}

	public void PlayForward()
	{
		_playing = true;
		enabled = true;
	}

	void Update()
	{
		if (!_playing) return;
		_factor = duration > 0f ? Mathf.Clamp01(_factor + Time.deltaTime / duration) : 1f;
		value = from + (to - from) * _factor;
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.color.a = value;
		if (_factor < 1f) return;
		_playing = false;
		EventDelegate.Execute(onFinished);
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		// Unlike NGUI's AddChild, the new child keeps the prefab's layer instead of taking the
		// parent's.
		GameObject go = Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null) return found;
		}
		return null;
	}
}
