// Small working replacement for the NGUI toolkit: widgets that keep the values the screens set and
// read, the event listener that turns OnClick/OnPress/OnSelect messages into its callbacks, tweens,
// event delegates and the helpers src/ calls. Written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public GameObject anchorTarget;
	public Vector2 localSize { get { return new Vector2(width, height); } }
	public void SetAnchor(GameObject go) { anchorTarget = go; }
}

public class UILabel : UIWidget { public string text = ""; }
public class UISprite : UIWidget { }
public class UITexture : UIWidget { public Texture mainTexture; }
public class UIInput : MonoBehaviour { public string value = ""; }
/// <summary>
/// Setting this fires no onChange and switches no group, unlike NGUI's UIToggle.value.
/// </summary>
public class UIToggle : MonoBehaviour { public bool value; }
public class UIPanel : MonoBehaviour { public Vector4 baseClipRegion; }

public class UISlider : MonoBehaviour
{
	/// <summary>
	/// Assigning it fires no onChange either, unlike NGUI's UISlider.
	/// </summary>
	public float value;
	/// <summary>The older name of the same value.</summary>
	public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public object parameter;
	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }

	/// <summary>The listener of that object, added on first use.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float factor;
	public void ResetToBeginning() { factor = 0; Sample(0); }
	void Update()
	{
		// Plays once and linearly, while NGUI's tweener also has curves, delays, loop and
		// ping-pong styles and onFinished delegates.
		factor = Mathf.Min(1f, factor + (duration > 0 ? Time.deltaTime / duration : 1f));
		Sample(factor);
		if (factor >= 1f) enabled = false;
	}
	protected abstract void Sample(float f);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	protected override void Sample(float f) { transform.localPosition = from * (1f - f) + to * f; }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	public float value = 1f;
	/// <summary>
	/// Only keeps the value, while NGUI's TweenAlpha applies it as its widget's or panel's alpha.
	/// </summary>
	protected override void Sample(float f) { value = from + (to - from) * f; }
}

[Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;
	EventDelegate() { }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			if (d.target) Engine.Call(d.target, d.methodName, null);
	}
}

public class BetterList<T> : IEnumerable<T>
{
	readonly List<T> items = new List<T>();
	public int size { get { return items.Count; } }
	public T this[int i] { get { return items[i]; } set { items[i] = value; } }
	public void Add(T item) { items.Add(item); }
	public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
}

public static class NGUITools
{
	/// <summary>Both ends included.</summary>
	public static int RandomRange(int min, int max) { return min >= max ? min : UnityEngine.Random.Range(min, max + 1); }
}

public static class NGUIDebug
{
	public static void Log(string text) { Console.WriteLine("[debug] " + text); }
}
