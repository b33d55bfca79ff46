// Stand-in for iTween (not iTween): PunchScale and MoveTo animate the transform over frames.
using System.Collections;
using UnityEngine;

/// <summary>
/// Adds a self-removing component that animates the target's local scale or position per frame.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInOutBack }

	private Vector3 _from, _to;
	private float _time, _elapsed;
	private EaseType _ease;
	private bool _punch;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		iTween tween = target.AddComponent<iTween>();
		tween._punch = true;
		tween._from = target.transform.localScale;
		tween._to = amount;
		tween._time = time;
	}

	/// <summary>Moves to "position" (local when "islocal") over "time" seconds with "easetype".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		// Unlike iTween, this stub ignores "islocal" and always moves in local space.
		tween._from = target.transform.localPosition;
		tween._to = (Vector3)args["position"];
		tween._time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween._ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeInOutBack;
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
		if (_punch)
			transform.localScale = _from + _to * (Mathf.Sin(t * Mathf.PI * 3f) * (1f - t));
		else
			transform.localPosition = _from + (_to - _from) * Ease(t);
		if (t >= 1f) Destroy(this);
	}

	private float Ease(float t)
	{
		if (_ease == EaseType.linear) return t;
		const float s = 1.70158f * 1.525f;
		t *= 2f;
		if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
		t -= 2f;
		return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
	}
}
