// Stand-in for the Unity engine's navigation on a flat, open mesh, written from what the game's
// scripts call; not the engine's code. A path is the straight line from its start to its target,
// tested a little (0.1) above the ground: it is complete when the target is within a step (0.5) of
// the start's height and the line meets no Default or Solid collider; otherwise it is partial and
// ends on that line the mesh's agent radius (0.5) across the ground before the block (at the
// target if nothing blocks), and invalid where the block is nearer than that. Agents walk only to
// the end of their path, at their speed, turning at their angular speed.
namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
		internal Vector3 mEnd;
	}

	public static class NavMesh
	{
		const float STEP = 0.5f, LIFT = 0.1f, AGENT_RADIUS = 0.5f;

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			Vector3 line = targetPosition - sourcePosition;
			Vector3 flat = new Vector3(line.x, 0f, line.z);
			RaycastHit hit;
			int mask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Solid"));
			bool blocked = Physics.Raycast(sourcePosition + Vector3.up * LIFT, line, out hit, line.magnitude, mask);
			// The share of the line the path takes: all of it, or up to the agent radius (across the
			// ground) short of the block.
			float share = blocked ? hit.distance / line.magnitude - AGENT_RADIUS / flat.magnitude : 1f;
			if (!blocked && Mathf.Abs(line.y) <= STEP) path.status = NavMeshPathStatus.PathComplete;
			else path.status = share > 0f ? NavMeshPathStatus.PathPartial : NavMeshPathStatus.PathInvalid;
			path.mEnd = sourcePosition + line * share;
			return share > 0f;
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
			mHasPath = NavMesh.CalculatePath(transform.position, target, -1, mPath);
			if (mHasPath) mDestination = mPath.mEnd;
			mStopped = false;
			return mHasPath;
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
