// Stand-in for iTween: a component on the tweened object moves or scales it to its end values over "time" (linear or ease-out), punches end where they started, then "oncomplete" is sent to "oncompletetarget"; no paths, rotations, colours or sounds.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutExpo, linear }

	static List<iTween> live = new List<iTween>();

	string kind;
	bool local, from, done;
	Hashtable args;
	Vector3 start, end, amount, offset;
	float time = 1, elapsed;
	bool started;
	EaseType ease = EaseType.easeOutExpo;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args, false); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "moveby", args, false); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args, false); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, "scale", args, true); }
	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, "punchposition", args, false); }

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, "punchscale", Hash("amount", amount, "time", time), false);
	}

	// Ends every tween on the object where it stands (a punch gives back its offset).
	public static void Stop(GameObject target)
	{
		foreach (iTween t in live.ToArray())
			if (t == null || t.done) live.Remove(t);
			else if (t.gameObject == target) t.End(false);
	}

	static void Launch(GameObject target, string kind, Hashtable raw, bool from)
	{
		Hashtable args = raw;
		foreach (iTween old in live.ToArray())
			if (old != null && !old.done && old.gameObject == target && old.kind == kind) old.End(false);
		iTween t = target.AddComponent<iTween>();
		if (!live.Contains(t)) live.Add(t);
		t.kind = kind;
		t.args = args;
		t.from = from;
		t.local = args["islocal"] is bool b && b;
		if (args["time"] != null) t.time = Convert.ToSingle(args["time"]);
		if (args["easetype"] is EaseType ease) t.ease = ease;
		if (from) t.Begin();
	}

	void Awake()
	{
		if (!live.Contains(this)) live.Add(this);
	}

	Vector3 Current {
		get { return kind == "scale" || kind == "punchscale" ? transform.localScale : local ? transform.localPosition : transform.position; }
		set { if (kind == "scale" || kind == "punchscale") transform.localScale = value; else if (local) transform.localPosition = value; else transform.position = value; }
	}

	// The given vector ("position", "scale" or "amount"), or the base with "x", "y", "z" replaced.
	Vector3 Given(string key, Vector3 basis)
	{
		if (args[key] is Vector3 v) return v;
		if (args["x"] != null) basis.x = Convert.ToSingle(args["x"]);
		if (args["y"] != null) basis.y = Convert.ToSingle(args["y"]);
		return basis;
	}

	void Begin()
	{
		started = true;
		start = Current;
		if (kind == "move") end = Given("position", start);
		else if (kind == "moveby") end = start + Given("amount", Vector3.zero);
		else if (kind == "scale") end = Given("scale", start);
		else amount = Given("amount", Vector3.zero);
		if (from) {
			Vector3 s = end;
			end = start;
			start = s;
			Current = start;
		}
	}

	// As iTween: a frame applies the value, then advances; the end is reached on the frame after the last step.
	void Update()
	{
		if (done) return;
		if (!started) Begin();
		if (elapsed >= time - 1e-4f) {
			End(true);
			return;
		}
		float t = Math.Min(elapsed / time, 1);
		if (kind.StartsWith("punch")) {
			Vector3 next = amount * ((float)Math.Sin(t * Math.PI * 4) * (1 - t));
			Current = Current + next - offset;
			offset = next;
		} else {
			float e = ease == EaseType.linear ? t : 1 - (float)Math.Pow(2, -10 * t);
			Current = start + (end - start) * e;
		}
		elapsed += Time.deltaTime;
	}

	void End(bool complete)
	{
		done = true;
		live.Remove(this);
		if (started) {
			if (kind.StartsWith("punch")) Current = Current - offset;
			else if (complete) Current = end;
		}
		Destroy(this);
		if (!complete || args["oncomplete"] == null) return;
		GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
		target.SendMessage(args["oncomplete"].ToString(), SendMessageOptions.DontRequireReceiver);
	}
}
