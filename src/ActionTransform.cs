/*
 * Holds a standalone snapshot of a pose: position, rotation, three basis axes and parent object.
 * It is filled by copying from a Unity Transform or another snapshot, or by deriving the axes from
 * a rotation or a forward/up pair.
 */
using UnityEngine;

public class ActionTransform
{
		public GameObject Parent;
		public Vector3 Position = Vector3.zero;
		public Vector3 Right = Vector3.zero;
		public Vector3 Up = Vector3.zero;
		public Vector3 Forward = Vector3.zero;
		public Quaternion Rotation = Quaternion.identity;

		public ActionTransform ()
		{
		}

		public void CopyFromTransform (Transform transform)
		{
				Position = transform.position;
				Forward = transform.forward;
				Right = transform.right;
				Up = transform.up;
				Rotation = transform.rotation;

				// Parent is cleared when the source has none, so a reused snapshot never keeps an
				// earlier parent.
				if (transform.parent) {
						Parent = transform.parent.gameObject;
				} else {
						Parent = null;
				}
		}

		public void CopyFromTransform (ActionTransform transform)
		{
				Position = transform.Position;
				Forward = transform.Forward;
				Right = transform.Right;
				Up = transform.Up;
				Rotation = transform.Rotation;
				Parent = transform.Parent;
		}

		public void SetFromRotation (Vector3 position, Quaternion rot)
		{
				Position = position;
				Rotation = rot;

				Right = Rotation * Vector3.right;
				Up = Rotation * Vector3.up;
				Forward = Rotation * Vector3.forward;
		}

		public void SetFromForwardUp (Vector3 position, Vector3 forward, Vector3 up)
		{
				Position = position;
				// The axes are rebuilt from the rotation, so the stored Up comes out perpendicular
				// to forward even when the given up is not.
				Rotation = Quaternion.LookRotation (forward, up);

				Right = Rotation * Vector3.right;
				Up = Rotation * Vector3.up;
				Forward = Rotation * Vector3.forward;
		}
}
