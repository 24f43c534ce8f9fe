// Stand-in for the iTween tweening library: MoveTo, MoveBy and ScaleTo with hash arguments (position,
// amount, scale, x/y/z, islocal, time, delay, easetype, oncomplete, oncompletetarget,
// oncompleteparams). Each call adds an iTween component to the target that moves the value over time
// on the frame loop (Time.deltaTime), or sets the end value at once when time is 0, then sends the
// oncomplete message (to oncompletetarget, else the target) and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeOutCubic,
		easeOutExpo,
	}

	enum Kind { Move, MoveBy, Scale }

	const float DefaultTime = 1.0f;
	const EaseType DefaultEase = EaseType.easeOutExpo;

	Kind kind;
	Hashtable args;
	float duration;
	float delay;
	EaseType ease;
	bool isLocal;
	bool begun;
	float elapsed;
	Vector3 from, to;

	/// Builds the argument table from alternating names and values; names are matched without case.
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash: an odd number of arguments");
			return table;
		}
		for (int i = 0; i < args.Length; i += 2)
			table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		var lowered = new Hashtable();
		foreach (DictionaryEntry e in args) lowered[((string)e.Key).ToLowerInvariant()] = e.Value;

		// A new tween replaces a running one of the same kind on the same object.
		foreach (var other in target.GetComponents<iTween>())
			if (other.args != null && (other.kind == kind || (other.kind != Kind.Scale && kind != Kind.Scale)))
			{
				other.args = null;
				Destroy(other);
			}

		var tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = lowered;
		tween.duration = lowered.ContainsKey("time") ? Convert.ToSingle(lowered["time"]) : DefaultTime;
		tween.delay = lowered.ContainsKey("delay") ? Convert.ToSingle(lowered["delay"]) : 0f;
		tween.isLocal = lowered.ContainsKey("islocal") && (bool)lowered["islocal"];
		tween.ease = ParseEase(lowered["easetype"]);
		if (tween.delay <= 0f && tween.duration <= 0f) tween.Finish();
	}

	static EaseType ParseEase(object value)
	{
		if (value == null) return DefaultEase;
		if (value is EaseType t) return t;
		EaseType parsed;
		if (Enum.TryParse(value.ToString(), true, out parsed)) return parsed;
		Debug.LogWarning("iTween: unknown easetype " + value);
		return DefaultEase;
	}

	Vector3 Current
	{
		get
		{
			if (kind == Kind.Scale) return transform.localScale;
			if (kind == Kind.MoveBy) return transform.position;
			return isLocal ? transform.localPosition : transform.position;
		}
		set
		{
			if (kind == Kind.Scale) transform.localScale = value;
			else if (kind == Kind.MoveBy) transform.position = value;
			else if (isLocal) transform.localPosition = value;
			else transform.position = value;
		}
	}

	/// Takes the start value now and works out the end value from the arguments.
	void Begin()
	{
		begun = true;
		from = Current;
		to = from;
		if (kind == Kind.MoveBy)
		{
			if (args.ContainsKey("amount")) to = from + transform.TransformDirection((Vector3)args["amount"]);
		}
		else
		{
			string key = kind == Kind.Scale ? "scale" : "position";
			if (args.ContainsKey(key)) to = args[key] is Transform tr ? (kind == Kind.Scale ? tr.localScale : isLocal ? tr.localPosition : tr.position) : (Vector3)args[key];
		}
		if (args.ContainsKey("x")) to.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) to.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) to.z = Convert.ToSingle(args["z"]);
	}

	void Update()
	{
		if (args == null) return;
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!begun) Begin();
		float t = duration > 0f ? (elapsed - delay) / duration : 1f;
		if (t >= 1f)
		{
			Finish();
			return;
		}
		float k = Ease(ease, t);
		Current = from + (to - from) * k;
	}

	void Finish()
	{
		if (!begun) Begin();
		Current = to;
		var onComplete = args["oncomplete"] as string;
		var completeTarget = args["oncompletetarget"] as GameObject ?? gameObject;
		var completeParams = args["oncompleteparams"];
		args = null;
		Destroy(this);
		if (!string.IsNullOrEmpty(onComplete))
			completeTarget.SendMessage(onComplete, completeParams, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
			case EaseType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
			case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
			default: return t;
		}
	}
}
