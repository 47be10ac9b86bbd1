// A stand-in for the Unity engine, not the engine itself: only the members that the scripts in src/
// and the example call, with axis-aligned boxes as the only shape and plain physics, and no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => (float)Math.Sqrt(Dot(this, this));

		internal float this[int i]
		{
			get => i == 0 ? x : i == 1 ? y : z;
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public static Vector3 Normalize(Vector3 v)
		{
			float m = v.magnitude;
			return m > 1e-6f ? v / m : zero;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			Quaternion turn = Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(a, b), t);
			return Normalize(turn * a) * (a.magnitude + (b.magnitude - a.magnitude) * t);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 c = Vector3.Cross(u, v) * 2;
			return v + c * q.w + Vector3.Cross(u, c);
		}

		static Quaternion Axis(Vector3 axis, float degrees)
		{
			float half = degrees * (float)Math.PI / 360;
			Vector3 s = axis * (float)Math.Sin(half);
			return new Quaternion(s.x, s.y, s.z, (float)Math.Cos(half));
		}

		// Roll about z first, then pitch about x, then yaw about y.
		public static Quaternion Euler(float x, float y, float z) =>
			Axis(Vector3.up, y) * Axis(new Vector3(1, 0, 0), x) * Axis(Vector3.forward, z);

		// The rotation whose forward, right and up are these, as Euler angles in degrees.
		internal static Vector3 Angles(Vector3 forward, Vector3 right, Vector3 up)
		{
			const float Degrees = 180 / (float)Math.PI;
			return new Vector3((float)Math.Asin(Math.Clamp(-forward.y, -1, 1)) * Degrees,
				(float)Math.Atan2(forward.x, forward.z) * Degrees, (float)Math.Atan2(right.y, up.y) * Degrees);
		}

		public Vector3 eulerAngles
		{
			get
			{
				Vector3 a = Angles(this * Vector3.forward, this * new Vector3(1, 0, 0), this * Vector3.up);
				for (int i = 0; i < 3; i++)
					a[i] = ((a[i] % 360) + 360) % 360;
				return a;
			}
		}

		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			from = Vector3.Normalize(from);
			to = Vector3.Normalize(to);
			Vector3 c = Vector3.Cross(from, to);
			float d = Vector3.Dot(from, to);
			if (c.magnitude < 1e-6f && d < 0)
			{
				// Opposite directions: half a turn about any axis square to them.
				Vector3 side = Vector3.Cross(from, new Vector3(1, 0, 0));
				return Axis(Vector3.Normalize(side.magnitude < 1e-3f ? Vector3.Cross(from, Vector3.up) : side), 180);
			}
			return Normalize(new Quaternion(c.x, c.y, c.z, 1 + d));
		}

		static Quaternion Normalize(Quaternion q)
		{
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return m > 1e-6f ? new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m) : identity;
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float d = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (d < 0)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				d = -d;
			}
			float wa = 1 - t, wb = t;
			if (d < 0.9995f)
			{
				float angle = (float)Math.Acos(d), sin = (float)Math.Sin(angle);
				wa = (float)Math.Sin(wa * angle) / sin;
				wb = (float)Math.Sin(wb * angle) / sin;
			}
			return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}
	}

	public static class Mathf
	{
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
	}

	public static class Time
	{
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow }

	public static class Input
	{
		// Filled by whoever plays the player's part.
		public static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();
		/// <summary>
		/// GetKey only looks up HeldKeys, which the caller fills, while Unity reads the actual
		/// keyboard.
		/// </summary>
		public static bool GetKey(KeyCode key) => HeldKeys.Contains(key);
	}

	public class Object
	{
		bool destroyed;

		/// <summary>
		/// Destruction takes effect at once here, while Unity destroys an object only after the
		/// current update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			obj.destroyed = true;
			if (obj is GameObject gameObject)
			{
				foreach (Component component in gameObject.Components)
					component.destroyed = true;
				GameObject.Scene.Remove(gameObject);
			}
		}

		// A destroyed object counts as null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull == bNull : (object)a == b;
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object obj) => obj != null;
		public override bool Equals(object other) => other is Object obj && this == obj;
		public override int GetHashCode() => base.GetHashCode();
	}

	public class GameObject : Object
	{
		// The live objects of the loaded scene.
		public static readonly List<GameObject> Scene = new List<GameObject>();

		internal readonly List<Component> Components = new List<Component>();
		/// <summary>
		/// Any string may be assigned as a tag here, unlike Unity, which throws for a tag that is
		/// not defined.
		/// </summary>
		public string tag = "Untagged";
		public readonly Transform transform;

		public GameObject()
		{
			transform = AddComponent<Transform>();
			Scene.Add(this);
		}

		/// <summary>
		/// Unity calls Awake on a script as soon as it is added to an active object; this stub
		/// calls nothing, so callers send Awake themselves.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			Components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component => Components.OfType<T>().FirstOrDefault();

		// Calls the method of that name, private ones too, on each component that has it.
		public void SendMessage(string methodName, object value = null)
		{
			// When no component has the method, this stub does nothing, where Unity's default logs
			// an error that the message has no receiver.
			foreach (Component component in Components.ToArray())
			{
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public Collider collider => gameObject.GetComponent<Collider>();
		public Rigidbody rigidbody => gameObject.GetComponent<Rigidbody>();
		public bool CompareTag(string tag) => gameObject.tag == tag;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour { }

	public class Camera : Behaviour { }

	public class GUIText : Behaviour
	{
		public string text;
	}

	// World space only: no parenting.
	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * new Vector3(1, 0, 0);
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public void Rotate(Vector3 eulers) => rotation = rotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

		public void LookAt(Vector3 point, Vector3 worldUp)
		{
			Vector3 f = Vector3.Normalize(point - position);
			Vector3 r = Vector3.Normalize(Vector3.Cross(worldUp, f));
			Vector3 a = Quaternion.Angles(f, r, Vector3.Cross(f, r));
			rotation = Quaternion.Euler(a.x, a.y, a.z);
		}
	}

	// A body of mass 1.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		/// <summary>
		/// Stored only: Simulate never turns a body by it, unlike Unity.
		/// </summary>
		public Vector3 angularVelocity;
		public bool useGravity = true;
		internal Vector3 Force;
		internal readonly HashSet<Collider> Inside = new HashSet<Collider>();

		public void AddForce(Vector3 force) => Force = Force + force;
	}

	// An axis-aligned box of this size around its transform's position.
	public class Collider : Component
	{
		public bool isTrigger;
		public Vector3 size;

		internal Vector3 Min => transform.position - size / 2;
		internal Vector3 Max => transform.position + size / 2;

		internal bool Holds(Vector3 point) =>
			Enumerable.Range(0, 3).All(i => Min[i] <= point[i] && point[i] <= Max[i]);

		internal bool Overlaps(Collider other) =>
			Enumerable.Range(0, 3).All(i => Min[i] < other.Max[i] && other.Min[i] < Max[i]);
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 normal;
		public Collider collider;
	}

	public static class Physics
	{
		static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);

		// The components of type T on the live objects of the scene.
		static IEnumerable<T> InScene<T>() where T : Component =>
			GameObject.Scene.ToArray().Select(o => o.GetComponent<T>()).Where(c => c != null);

		// The nearest box the ray enters within maxDistance; boxes holding the origin are skipped.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			direction = Vector3.Normalize(direction);
			foreach (Collider box in InScene<Collider>().Where(c => !c.Holds(origin)))
			{
				float near = 0, far = maxDistance;
				int face = -1;
				for (int i = 0; i < 3; i++)
				{
					if (direction[i] == 0)
					{
						if (origin[i] < box.Min[i] || origin[i] > box.Max[i])
							far = -1;
						continue;
					}
					float enter = (box.Min[i] - origin[i]) / direction[i], leave = (box.Max[i] - origin[i]) / direction[i];
					if (enter > leave)
						(enter, leave) = (leave, enter);
					if (enter > near)
					{
						near = enter;
						face = i;
					}
					far = Math.Min(far, leave);
				}
				if (face < 0 || near > far || (hitInfo.collider != null && near >= hitInfo.distance))
					continue;
				hitInfo.distance = near;
				hitInfo.collider = box;
				hitInfo.normal = Vector3.zero;
				hitInfo.normal[face] = -Math.Sign(direction[face]);
			}
			return hitInfo.collider != null;
		}

		// One physics step: forces and gravity, motion, landing on solid boxes, trigger entries.
		public static void Simulate(float step)
		{
			foreach (Rigidbody body in InScene<Rigidbody>())
			{
				body.velocity = body.velocity + (body.Force + (body.useGravity ? Gravity : Vector3.zero)) * step;
				body.Force = Vector3.zero;
				body.transform.position = body.transform.position + body.velocity * step;
				Collider own = body.collider;
				// Only the trigger's object gets OnTriggerEnter, and no object ever gets
				// OnTriggerExit; Unity sends both messages, to each of the two objects.
				foreach (Collider box in InScene<Collider>().Where(c => c != own))
				{
					bool overlaps = own.Overlaps(box);
					if (!box.isTrigger)
					{
						// Solid boxes only lift a falling or resting body onto their top; Unity
						// also stops it at their sides and from below.
						if (overlaps && body.velocity.y <= 0)
						{
							body.transform.position.y = box.Max.y + own.size.y / 2;
							body.velocity.y = 0;
						}
					}
					else if (!overlaps)
						body.Inside.Remove(box);
					else if (body.Inside.Add(box))
						box.gameObject.SendMessage("OnTriggerEnter", own);
				}
			}
		}
	}
}
