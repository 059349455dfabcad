// Stand-in for Unity's engine (UnityEngine): plain physics: ray and sphere casts against sphere and axis-aligned box colliders, rigidbodies moved by velocity and gravity, OnTriggerEnter. No collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		internal virtual void World(out Vector3 min, out Vector3 max) { min = max = transform.position; }
		public Vector3 ClosestPointOnBounds(Vector3 p)
		{
			World(out Vector3 a, out Vector3 b);
			return new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z));
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		/// <summary>
		/// No center offset: the sphere always sits at the transform position, unlike Unity's
		/// SphereCollider.
		/// </summary>
		internal Vector3 C { get { return transform.position; } }
		internal float R { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		internal override void World(out Vector3 min, out Vector3 max) { Vector3 r = Vector3.one * R; min = C - r; max = C + r; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		/// <summary>
		/// The box is axis-aligned, ignoring the transform's rotation, and has no center offset,
		/// unlike Unity's BoxCollider.
		/// </summary>
		internal override void World(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale, c = transform.position;
			Vector3 h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
			min = c - h;
			max = c + h;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic, detectCollisions = true;
		/// <summary>
		/// Sleeping is not modelled here, so waking does nothing.
		/// </summary>
		public void WakeUp() { }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public class Collision
	{
		public Collider collider;
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Wall", "StaticBubbles", "Ceiling", "LooseBubble", "Bouncer", "GUI" };
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name); }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return First(Cast(ray.origin, ray.direction, 0, maxDistance, layerMask), out hit);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, 0, maxDistance, layerMask).ToArray();
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return First(Cast(origin, direction, radius, maxDistance, layerMask), out hit);
		}

		static bool First(List<RaycastHit> hits, out RaycastHit hit)
		{
			hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		static List<Collider> Colliders()
		{
			var r = new List<Collider>();
			foreach (GameObject g in Host.all)
				if (g.Live)
					foreach (Component c in g.comps)
						if (c is Collider col && col.enabled && !col.destroyed) r.Add(col);
			return r;
		}

		static List<RaycastHit> Cast(Vector3 o, Vector3 d, float r, float max, int mask)
		{
			d = d.normalized;
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders())
			{
				if ((mask & (1 << c.gameObject.layer)) == 0) continue;
				float t;
				Vector3 n;
				if (c is SphereCollider s)
				{
					Vector3 oc = o - s.C;
					float R = s.R + r, b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - R * R, disc = b * b - cc;
					if (cc <= 0 || disc < 0) continue;
					t = -b - (float)Math.Sqrt(disc);
					if (t < 0) continue;
					n = (o + d * t - s.C).normalized;
				}
				else { n = Vector3.zero; if (!SlabHit(c, o, d, r, out t)) continue; }
				if (t > max) continue;
				Vector3 p = o + d * t;
				if (r > 0) p = c is SphereCollider sc ? sc.C + n * sc.R : c.ClosestPointOnBounds(p);
				hits.Add(new RaycastHit { collider = c, point = p, distance = t });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static bool SlabHit(Collider c, Vector3 o, Vector3 d, float r, out float t)
		{
			c.World(out Vector3 min, out Vector3 max);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			t = 0;
			for (int i = 0; i < 3; i++)
			{
				// For a sphere cast the box is grown by r on each axis, which treats its edges and
				// corners as square, so a hit near them registers sooner than in Unity's exact
				// sweep of a sphere.
				float oi = Get(o, i), di = Get(d, i), lo = Get(min, i) - r, hi = Get(max, i) + r;
				if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			t = tmin;
			return tmin >= 0;
		}

		static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		struct Body { public Collider c; public Rigidbody rb; public Vector3 min, max; }

		static bool Overlap(Body a, Body b)
		{
			if (!(a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z)) return false;
			if (b.c is SphereCollider) { Body x = a; a = b; b = x; }
			if (!(a.c is SphereCollider)) return true;
			Vector3 c = (a.min + a.max) / 2, p = b.c is SphereCollider ? (b.min + b.max) / 2 : new Vector3(Mathf.Clamp(c.x, b.min.x, b.max.x), Mathf.Clamp(c.y, b.min.y, b.max.y), Mathf.Clamp(c.z, b.min.z, b.max.z));
			return (p - c).magnitude < (a.max.x - a.min.x) / 2 + (b.c is SphereCollider ? (b.max.x - b.min.x) / 2 : 0);
		}

		internal static void Step()
		{
			foreach (GameObject g in Host.all.ToArray())
			{
				Rigidbody rb = g.Live ? g.GetComponent<Rigidbody>() : null;
				if (rb == null || rb.isKinematic) continue;
				// No drag is applied here: velocity changes only through gravity.
				rb.velocity += gravity * Time.fixedDeltaTime;
				g.transform.position += rb.velocity * Time.fixedDeltaTime;
			}
			var bodies = new List<Body>();
			foreach (Collider c in Colliders())
			{
				var b = new Body { c = c, rb = c.attachedRigidbody };
				if (b.rb != null && !b.rb.detectCollisions) continue;
				c.World(out b.min, out b.max);
				bodies.Add(b);
			}
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < bodies.Count; i++)
			{
				if (bodies[i].rb == null) continue;
				for (int j = 0; j < bodies.Count; j++)
				{
					Body a = bodies[Math.Min(i, j)], b = bodies[Math.Max(i, j)];
					if (i == j || (j < i && bodies[j].rb != null) || (!a.c.isTrigger && !b.c.isTrigger) || ReferenceEquals(a.rb, b.rb) || !Overlap(a, b)) continue;
					now.Add((a.c, b.c));
					if (overlaps.Contains((a.c, b.c))) continue;
					// Only OnTriggerEnter is ever sent; OnTriggerStay, OnTriggerExit and the
					// OnCollision messages never are, unlike Unity.
					Trigger(a.c, b.c);
					Trigger(b.c, a.c);
				}
			}
			overlaps = now;
		}

		static void Trigger(Collider self, Collider other)
		{
			if (self.destroyed || other.destroyed || !self.gameObject.Live) return;
			foreach (Component c in self.gameObject.comps.ToArray())
				if (c is MonoBehaviour m && m.awoken && !m.destroyed) Host.Call(m, "OnTriggerEnter", other, 1);
		}
	}
}
