// Stand-in for the Unity engine's navigation on a flat, open mesh: every path is the straight
// line to its target, and agents walk it at their speed, turning at their angular speed. Written
// from what the game's scripts call; not the engine's code.
namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new Vector3[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float acceleration = 8f;
		public float angularSpeed = 120f;
		Vector3 mDestination;
		bool mHasPath, mStopped;
		float mSpeed;
		NavMeshPath mPath = new NavMeshPath();

		public NavMeshPath path { get { return mPath; } }
		public NavMeshPathStatus pathStatus { get { return mPath.status; } }

		public bool SetDestination(Vector3 target)
		{
			mPath = new NavMeshPath();
			NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, mPath);
			mDestination = target;
			mHasPath = true;
			mStopped = false;
			return true;
		}
		/// A disabled agent leaves the mesh: it drops its path and its speed.
		internal override void EnabledChanged() { if (!enabled) { mHasPath = false; mSpeed = 0f; } }
		public void Stop() { mStopped = true; mSpeed = 0f; }

		static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0f, v.z); }
		public float remainingDistance { get { return mHasPath ? Flat(mDestination - transform.position).magnitude : 0f; } }

		/// The agents' pass of the frame: each speeds up at its acceleration toward its speed.
		internal static void UpdateAgents(float dt)
		{
			foreach (NavMeshAgent agent in World.All<NavMeshAgent>())
			{
				if (!agent.enabled || !agent.mHasPath || agent.mStopped) continue;
				Transform t = agent.transform;
				Vector3 toGo = Flat(agent.mDestination - t.position);
				float dist = toGo.magnitude;
				if (dist < 1e-4f) continue;
				agent.mSpeed = Mathf.Min(agent.speed, agent.mSpeed + agent.acceleration * dt);
				t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(toGo), agent.angularSpeed * dt);
				t.position += toGo / dist * Mathf.Min(agent.mSpeed * dt, dist);
			}
		}
	}
}
