// Stand-in for Unity's engine (UnityEngine): Component, Behaviour, MonoBehaviour and coroutines (simulated time; a WWW is waited for). No editor.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Collider collider { get { return go.collider; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public AudioSource audio { get { return go.audio; } }
	}

	public class Behaviour : Component
	{
		bool on = true;
		[NonSerialized] internal bool awoken, started, onEnabled;

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (!value) Host.Disable(this);
				else if (awoken && go.Live) Host.Enable(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCo(this, routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = (value != null ? Host.Method(GetType(), methodName, 1, value) : null) ?? Host.Method(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Host.StartCo(this, e, methodName);
		}

		/// <summary>
		/// Only the by-name form exists here; Unity can also stop a coroutine given its IEnumerator
		/// or Coroutine.
		/// </summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Host.coroutines) if (c.owner == this && c.name == methodName) c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Host.coroutines) if (c.owner == this) c.done = true;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator e;
		internal string name;
		internal bool done;
		internal Coroutine child;
		internal WWW www;
		internal double until = -1;
		internal int frame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
