// Stand-in for HOTween (Holoville.HOTween): tweens a target's named field or property (Color, Rect) over simulated frame time with the default ease-out, then runs OnComplete; no sequences, loops or other eases.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal TweenDelegate.TweenCallback onComplete;

		public TweenParms Prop(string name, object value)
		{
			props.Add(new KeyValuePair<string, object>(name, value));
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback callback)
		{
			onComplete = callback;
			return this;
		}
	}

	public class Tweener
	{
		internal object target;
		internal float duration, elapsed;
		internal TweenDelegate.TweenCallback onComplete;
		internal readonly List<Prop> props = new List<Prop>();

		internal class Prop
		{
			public MemberInfo member;
			public object from, to;

			public Type Type { get { return member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType; } }
			public object Get(object o) { return member is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)member).GetValue(o); }
			public void Set(object o, object v) { if (member is PropertyInfo p) p.SetValue(o, v); else ((FieldInfo)member).SetValue(o, v); }
		}

		internal bool TargetGone { get { return target == null || (target is UnityEngine.Object u && u == null); } }

		// Returns true when the tween has ended.
		internal bool Step(float dt)
		{
			elapsed += dt;
			float t = elapsed >= duration - 1e-4f ? 1 : elapsed / duration;
			float e = t * (2 - t);
			foreach (Prop p in props)
				p.Set(target, Lerp(p.from, p.to, e));
			return t >= 1;
		}

		static object Lerp(object a, object b, float t)
		{
			if (a is Color c) { Color d = (Color)b; return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t); }
			if (a is Rect r) { Rect s = (Rect)b; return new Rect(r.x + (s.x - r.x) * t, r.y + (s.y - r.y) * t, r.width + (s.width - r.width) * t, r.height + (s.height - r.height) * t); }
			// Only Color and Rect values blend; a float, Vector3 or other type that HOTween tweens
			// throws here, from the frame's update rather than from To or From.
			throw new NotSupportedException("HOTween stand-in cannot tween a " + a.GetType().Name);
		}
	}

	public static class HOTween
	{
		static List<Tweener> tweens = new List<Tweener>();
		static Runner runner;
		static bool overwrite;

		// Drives the tweens each frame from a kept, hidden object, made again after it was destroyed.
		class Runner : MonoBehaviour
		{
			void Update()
			{
				foreach (Tweener tw in tweens.ToArray()) {
					if (!tweens.Contains(tw)) continue;
					if (tw.TargetGone) { tweens.Remove(tw); continue; }
					if (tw.Step(Time.deltaTime)) {
						tweens.Remove(tw);
						if (tw.onComplete != null) tw.onComplete();
					}
				}
			}
		}

		static void EnsureRunner()
		{
			if (runner != null) return;
			tweens.Clear();
			GameObject go = new GameObject("HOTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}

		// allowOverwriteManager: a new tween of a property takes it from older tweens of the same target.
		public static void Init(bool permanentInstance, bool renameInstance, bool allowOverwriteManager)
		{
			overwrite = allowOverwriteManager;
			EnsureRunner();
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			return Add(target, duration, parms, false);
		}

		public static Tweener To(object target, float duration, string propName, object value)
		{
			return Add(target, duration, new TweenParms().Prop(propName, value), false);
		}

		// Starts at the given values and goes back to the current ones.
		public static Tweener From(object target, float duration, TweenParms parms)
		{
			return Add(target, duration, parms, true);
		}

		public static int Kill(object target)
		{
			return tweens.RemoveAll(tw => tw.target == target);
		}

		static Tweener Add(object target, float duration, TweenParms parms, bool from)
		{
			EnsureRunner();
			Tweener tw = new Tweener { target = target, duration = duration, onComplete = parms.onComplete };
			foreach (KeyValuePair<string, object> kv in parms.props) {
				const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
				MemberInfo m = (MemberInfo)target.GetType().GetProperty(kv.Key, flags) ?? target.GetType().GetField(kv.Key, flags);
				if (m == null) throw new MissingMemberException(target.GetType().Name, kv.Key);
				Tweener.Prop p = new Tweener.Prop { member = m };
				object value = kv.Value;
				object now = p.Get(target);
				p.from = from ? value : now;
				p.to = from ? now : value;
				if (from) p.Set(target, value);
				tw.props.Add(p);
				if (overwrite)
					foreach (Tweener old in tweens)
						if (old.target == target) old.props.RemoveAll(op => op.member.Name == kv.Key);
			}
			tweens.RemoveAll(old => old.props.Count == 0);
			tweens.Add(tw);
			return tw;
		}
	}
}
