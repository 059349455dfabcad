// Stand-in for Unity's engine (UnityEngine): GameObject (components, activation, messages by reflection, Find). No rendering.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeSelfF = true, born, prefab, keep, pendingDestroy;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public int layer;
		/// <summary>
		/// A plain field: any string is accepted, where Unity rejects a tag not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)Attach(new Transform());
			Host.all.Add(this);
			if (Host.hold > 0) Host.unborn.Add(this); else born = true;
		}

		internal Component Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			return c;
		}

		internal bool Live { get { return born && !prefab && !destroyed && activeInHierarchy; } }

		public bool activeSelf { get { return activeSelfF; } }
		public bool activeInHierarchy { get { return activeSelfF && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (activeSelfF == value) return;
			bool was = activeInHierarchy;
			activeSelfF = value;
			Host.ActiveChanged(this, was);
		}


		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			if (Live) Host.Wake(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			foreach (Component c in comps) if (c.GetType().Name == type) return c;
			return null;
		}

		public T[] GetComponents<T>() { return GetComponentsInChildren<T>(true, false); }

		public T GetComponentInChildren<T>()
		{
			T[] r = GetComponentsInChildren<T>(false);
			return r.Length > 0 ? r[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive, true); }

		T[] GetComponentsInChildren<T>(bool includeInactive, bool deep)
		{
			var r = new List<T>();
			Collect(this, r, includeInactive, deep);
			return r.ToArray();
		}

		static void Collect<T>(GameObject g, List<T> r, bool inactive, bool deep)
		{
			if (!inactive && !g.activeInHierarchy) return;
			foreach (Component c in g.comps) if (c is T t) r.Add(t);
			if (deep) foreach (Transform ch in g.transform.children) Collect(ch.gameObject, r, inactive, true);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Live) return;
			bool got = false;
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour && !c.destroyed) got |= Host.Call(c, methodName, value, value != null ? 2 : 0);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Live) return;
			// Every object is sent DontRequireReceiver, so no error is logged even when nothing
			// anywhere receives the message, unlike Unity with RequireReceiver.
			SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform ch in transform.children.ToArray()) ch.gameObject.BroadcastMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		/// <summary>
		/// Matches the exact name among live objects only; a path such as Parent/Child, which Unity
		/// accepts, finds nothing here.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject g in Host.all)
				if (g.Live && g.name == name) return g;
			return null;
		}
	}
}
