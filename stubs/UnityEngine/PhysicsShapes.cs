// Stand-in for the Unity engine's physics: the geometry of colliders as plain shapes (an oriented
// box, or a segment with a radius for spheres and capsules), ray and sphere casts against them
// and their overlap depths. Written from what the game's scripts call; not the engine's code.
using System;

namespace UnityEngine
{
	internal struct Shape
	{
		public bool isBox;
		public Vector3 center, half;
		public Quaternion rotation;
		public Vector3 a, b;
		public float radius;

		public static Shape Box(Vector3 center, Quaternion rotation, Vector3 half)
		{
			Shape s = new Shape();
			s.isBox = true;
			s.center = center;
			s.rotation = rotation;
			s.half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
			return s;
		}

		public static Shape Segment(Vector3 a, Vector3 b, float radius)
		{
			Shape s = new Shape();
			s.a = a;
			s.b = b;
			s.radius = radius;
			return s;
		}

		Vector3 Axis(int i) { return rotation * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward); }
		Vector3 ToLocal(Vector3 p) { return Quaternion.Inverse(rotation) * (p - center); }
		static Vector3 Clamp(Vector3 p, Vector3 h)
		{
			return new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
		}

		public Bounds bounds
		{
			get
			{
				if (isBox)
				{
					Vector3 e = Vector3.zero;
					for (int i = 0; i < 3; i++)
					{
						Vector3 ax = Axis(i) * half[i];
						e += new Vector3(Math.Abs(ax.x), Math.Abs(ax.y), Math.Abs(ax.z));
					}
					return new Bounds(center, e * 2f);
				}
				Vector3 d = b - a;
				Vector3 extents = new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z)) * 0.5f + Vector3.one * radius;
				return new Bounds { center = (a + b) * 0.5f, extents = extents };
			}
		}

		/// The shape's point nearest to p (p itself when inside).
		public Vector3 ClosestPoint(Vector3 p)
		{
			if (isBox) return center + rotation * Clamp(ToLocal(p), half);
			Vector3 s = OnSegment(a, b, p);
			Vector3 d = p - s;
			float m = d.magnitude;
			return m <= radius ? p : s + d * (radius / m);
		}

		bool Contains(Vector3 p)
		{
			if (!isBox) return (p - OnSegment(a, b, p)).magnitude < radius - 1e-5f;
			Vector3 l = ToLocal(p);
			return Math.Abs(l.x) < half.x - 1e-5f && Math.Abs(l.y) < half.y - 1e-5f && Math.Abs(l.z) < half.z - 1e-5f;
		}

		static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len = Vector3.Dot(ab, ab);
			return len < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}

		/// Casts a sphere of radius r (a ray when 0) from o along the unit direction d; no hit when
		/// it starts inside the shape.
		public bool Cast(Vector3 o, Vector3 d, float max, float r, out RaycastHit hit)
		{
			hit = new RaycastHit();
			bool inside = r > 0f ? (o - ClosestPoint(o)).magnitude < r - 1e-5f : Contains(o);
			if (inside) return false;
			float t = float.PositiveInfinity;
			if (isBox)
			{
				Vector3 lo = ToLocal(o), ld = Quaternion.Inverse(rotation) * d;
				if (r <= 0f) t = Slab(lo, ld, half);
				for (int i = 0; i < 3 && r > 0f; i++)
				{
					Vector3 h = half;
					h[i] += r;
					t = Math.Min(t, Slab(lo, ld, h));
					int j = (i + 1) % 3, k = (i + 2) % 3;
					for (int e = 0; e < 4; e++)
					{
						Vector3 p = Vector3.zero;
						p[j] = (e & 1) == 0 ? -half[j] : half[j];
						p[k] = (e & 2) == 0 ? -half[k] : half[k];
						Vector3 ea = p, eb = p;
						ea[i] = -half[i];
						eb[i] = half[i];
						t = Math.Min(t, RayCapsule(lo, ld, ea, eb, r));
					}
				}
			}
			else t = RayCapsule(o, d, a, b, radius + r);
			if (t > max) return false;
			Vector3 at = o + d * t;
			hit.distance = t;
			if (!isBox)
			{
				hit.normal = (at - OnSegment(a, b, at)).normalized;
				hit.point = at - hit.normal * r;
				return true;
			}
			hit.point = ClosestPoint(at);
			Vector3 n = at - hit.point;
			if (n.magnitude > 1e-5f) hit.normal = n.normalized;
			else
			{
				Vector3 l = ToLocal(hit.point);
				int best = 0;
				for (int i = 1; i < 3; i++) if (Math.Abs(l[i]) - half[i] > Math.Abs(l[best]) - half[best]) best = i;
				hit.normal = Axis(best) * (l[best] >= 0f ? 1f : -1f);
			}
			return true;
		}

		/// The entry distance of a ray into a box at the origin with half size h.
		static float Slab(Vector3 o, Vector3 d, Vector3 h)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > h[i]) return float.PositiveInfinity;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmin <= tmax && tmin >= -1e-5f ? Math.Max(tmin, 0f) : float.PositiveInfinity;
		}

		static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
		{
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), disc = b * b - Vector3.Dot(m, m) + r * r;
			// A ray passing within 1e-5 of the surface (the tolerance of being on it) only grazes.
			if (disc < 2e-5f * r) return float.PositiveInfinity;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= -1e-5f ? Math.Max(t, 0f) : float.PositiveInfinity;
		}

		static float RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r)
		{
			float best = Math.Min(RaySphere(o, d, a, r), RaySphere(o, d, b, r));
			Vector3 ab = b - a;
			float len = ab.magnitude;
			if (len < 1e-6f) return best;
			Vector3 n = ab / len, m = o - a;
			Vector3 dp = d - n * Vector3.Dot(d, n), mp = m - n * Vector3.Dot(m, n);
			float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - r * r;
			float disc = qb * qb - qa * qc;
			if (qa < 1e-12f || disc < 0f) return best;
			float t = (-qb - (float)Math.Sqrt(disc)) / qa;
			float s = Vector3.Dot(m + d * t, n);
			return t >= -1e-5f && s >= 0f && s <= len ? Math.Min(best, Math.Max(t, 0f)) : best;
		}

		/// How deep this shape overlaps the other (below 0: how far apart, roughly), with the
		/// direction n that pushes this shape out of the other along the least overlap.
		public float Overlap(Shape other, out Vector3 n)
		{
			if (!isBox && !other.isBox)
			{
				Vector3 p, q;
				SegmentsClosest(a, b, other.a, other.b, out p, out q);
				Vector3 d = p - q;
				float m = d.magnitude;
				n = m > 1e-6f ? d / m : Vector3.up;
				return radius + other.radius - m;
			}
			if (!isBox) return SegmentBox(this, other, out n);
			if (!other.isBox)
			{
				float depth = SegmentBox(other, this, out n);
				n = -n;
				return depth;
			}
			return BoxBox(this, other, out n);
		}

		static float SegmentBox(Shape s, Shape box, out Vector3 n)
		{
			Vector3 la = box.ToLocal(s.a), lb = box.ToLocal(s.b);
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 40; i++)
			{
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				Vector3 p1 = la + (lb - la) * m1, p2 = la + (lb - la) * m2;
				if ((p1 - Clamp(p1, box.half)).sqrMagnitude < (p2 - Clamp(p2, box.half)).sqrMagnitude) hi = m2;
				else lo = m1;
			}
			Vector3 p = la + (lb - la) * ((lo + hi) * 0.5f);
			Vector3 d = p - Clamp(p, box.half);
			float dist = d.magnitude;
			if (dist > 1e-6f)
			{
				n = box.rotation * (d / dist);
				return s.radius - dist;
			}
			float best = float.PositiveInfinity;
			n = Vector3.up;
			for (int i = 0; i < 3; i++)
			{
				float up = box.half[i] - (Math.Min(la[i], lb[i]) - s.radius);
				float down = Math.Max(la[i], lb[i]) + s.radius + box.half[i];
				if (up < best) { best = up; n = box.Axis(i); }
				if (down < best) { best = down; n = -box.Axis(i); }
			}
			return best;
		}

		static float BoxBox(Shape p, Shape q, out Vector3 n)
		{
			Vector3 between = p.center - q.center;
			float best = float.PositiveInfinity;
			n = Vector3.up;
			for (int i = 0; i < 15; i++)
			{
				Vector3 axis = i < 3 ? p.Axis(i) : i < 6 ? q.Axis(i - 3) : Vector3.Cross(p.Axis((i - 6) / 3), q.Axis((i - 6) % 3));
				if (axis.sqrMagnitude < 1e-6f) continue;
				axis.Normalize();
				float depth = -Math.Abs(Vector3.Dot(between, axis));
				for (int j = 0; j < 3; j++)
				{
					depth += p.half[j] * Math.Abs(Vector3.Dot(p.Axis(j), axis)) + q.half[j] * Math.Abs(Vector3.Dot(q.Axis(j), axis));
				}
				// Edge axes win only when clearly smaller, so resting faces stay stable.
				if (i >= 6 && depth > best * 0.95f - 0.01f) continue;
				if (depth < best)
				{
					best = depth;
					n = Vector3.Dot(between, axis) < 0f ? -axis : axis;
				}
			}
			return best;
		}

		static void SegmentsClosest(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a < 1e-12f && e < 1e-12f) { s = t = 0f; }
			else if (a < 1e-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e < 1e-12f) { t = 0f; s = Mathf.Clamp01(-c / a); }
				else
				{
					float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
					s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}
	}
}
