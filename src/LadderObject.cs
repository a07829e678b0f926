/*
 * Builds and queries climbing nodes for a ladder. Steps are placed StepHeight apart, going upward
 * from the object's position. Each step probes four horizontal directions with raycasts to find
 * walkable exit points. The node array is rebuilt at start and whenever either height field
 * changes. The query methods map a world position to its nearest step and a direction to one of
 * the four exit slots.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LadderObject : MonoBehaviour
{
		public class ExitInfo
		{
				public bool	Valid;
				public Vector3 Position = Vector3.zero;
		}

		public class StepInfo
		{
				public Vector3 Position = Vector3.zero;
				/// <summary>
				/// Slots are indexed forward, right, back, left, matching both the probe directions
				/// and GetDirectionToStepIndex.
				/// </summary>
				public ExitInfo[] ExitInfos = new ExitInfo[EXIT_COUNT_MAX];

				public StepInfo ()
				{
						for (int i = 0; i < ExitInfos.Length; ++i) {
								ExitInfos [i] = new ExitInfo ();
						}
				}
		}

		protected const int EXIT_COUNT_MAX = 4;

		public float StepHeight = 1.0f;
		public float TotalStepHeight = 5.0f;
		protected float mLastStepHeight = 0;
		protected float mLastTotalStepHeight = 0;
		protected StepInfo[] mStepInfos;

		public StepInfo[] StepInfos {
				get {
						return mStepInfos;
				}
		}

		protected void Start ()
		{
				mLastStepHeight = StepHeight;
				mLastTotalStepHeight = TotalStepHeight;

				CreateStepNodes ();
		}

		protected void Update ()
		{
				// Checking every frame, which also runs in the editor, lets inspector edits to
				// either height regenerate the nodes.
				if (mLastStepHeight != StepHeight
						|| mLastTotalStepHeight != TotalStepHeight) {
						mLastStepHeight = StepHeight;
						mLastTotalStepHeight = TotalStepHeight;

						CreateStepNodes ();
				}
		}

		protected void OnDrawGizmos ()
		{
				if (mStepInfos != null) {
						Gizmos.color = Color.yellow;

						for (int i = 0; i < mStepInfos.Length; ++i) {
								Gizmos.DrawSphere (mStepInfos [i].Position, 0.05f);

								for (int j = 0; j < mStepInfos [i].ExitInfos.Length; ++j) {
										if (mStepInfos [i].ExitInfos [j].Valid) {
												Gizmos.DrawLine (mStepInfos [i].Position, mStepInfos [i].ExitInfos [j].Position);
												Gizmos.DrawSphere (mStepInfos [i].ExitInfos [j].Position, 0.05f);
										}
								}
						}
				}
		}

		protected void CreateStepNodes ()
		{
				// The cast truncates, so a total of 5.0 with steps of 1.5 gives 3 steps at heights
				// +0, +1.5 and +3.0.
				int stepCount = (int)(TotalStepHeight / StepHeight);
				Vector3 stepPos = transform.position;

				float rangeUp = 0.25f;
				float rangeDown = 1.0f;

				mStepInfos = new StepInfo[stepCount];

				for (int i = 0; i < mStepInfos.Length; ++i) {
						mStepInfos [i] = new StepInfo ();

						mStepInfos [i].Position = stepPos;

						Vector3 testPos = Vector3.zero;
						Vector3[] dirs = new Vector3[]{transform.forward, transform.right, -transform.forward, -transform.right};

						RaycastHit outInfo;
						bool isTrail = false;

						// The forward slot is probed only on the top step, with a taller and
						// deeper probe there. The other slots use 1.0 up and 1.5 down.
						for (int j = 0; j < mStepInfos[i].ExitInfos.Length; ++j) {
								rangeUp = 1.0f;
								rangeDown = 1.5f;

								isTrail = false;

								if (i == mStepInfos.Length - 1) {
										if (j == 0) {
												rangeUp = 1.5f;
												rangeDown = 2.0f;
										}
								} else if (j == 0) {
										continue;
								}

								// The probe point sits one unit out in the slot's direction and
								// rangeUp above the step.
								testPos = stepPos + Vector3.up * rangeUp + dirs [j];

								// The exit position defaults to the step itself and stays there
								// when the slot turns out invalid.
								mStepInfos [i].ExitInfos [j].Position = stepPos;

								Vector3 dir = (testPos - stepPos);

								// An exit is valid only if nothing blocks the straight path to the
								// probe point and a downward ray from it hits ground within 30
								// degrees of flat.
								if (!Physics.Raycast (stepPos, dir.normalized, dir.magnitude) || isTrail) {
										if (Physics.Raycast (testPos, Vector3.down, out outInfo, rangeDown)) {
												//logic for adding exits
												if (Vector3.Angle (Vector3.up, outInfo.normal) <= 30) {
														mStepInfos [i].ExitInfos [j].Position = outInfo.point;
														mStepInfos [i].ExitInfos [j].Valid = true;
												}
										}
								}
						}

						stepPos.y += StepHeight;
				}
		}

		public Vector3 GetNearestStepPos (Vector3 pos)
		{
				int dummy = -1;

				return GetNearestStepPos (pos, out dummy);
		}

		public Vector3 GetNearestStepPos (Vector3 pos, out int stepIndex)
		{
				stepIndex = -1;

				if (mStepInfos == null || mStepInfos.Length == 0) {
						return Vector3.zero;
				}

				// Squared distances avoid square roots. On a tie the earlier step wins, and
				// stepIndex stays -1 only when there are no steps.
				Vector3 nearest = mStepInfos [0].Position;
				float nearestDist = float.PositiveInfinity;

				for (int i = 0; i < mStepInfos.Length; ++i) {
						Vector3 dir = mStepInfos [i].Position - pos;
						float dist = dir.sqrMagnitude;

						if (dist < nearestDist) {
								nearestDist = dist;
								nearest = mStepInfos [i].Position;

								stepIndex = i;
						}
				}

				return nearest;
		}

		public bool GetNearestStepPosUp (Vector3 pos, out Vector3 nearest)
		{
				Vector3 testPos = pos + Vector3.up * StepHeight;
				nearest = GetNearestStepPos (testPos);

				// Exact equality, so this is false only when pos is itself the step nearest the
				// shifted point, as on the top step.
				if (nearest == pos) {
						return false;
				}

				return true;
		}

		public bool GetNearestStepPosDown (Vector3 pos, out Vector3 nearest)
		{
				Vector3 testPos = pos + Vector3.down * StepHeight;
				nearest = GetNearestStepPos (testPos);

				if (nearest == pos) {
						return false;
				}

				return true;
		}

		public bool GetExitPos (Vector3 pos, Vector3 direction, out Vector3 exit)
		{
				exit = Vector3.zero;

				int stepIndex = 0;
				GetNearestStepPos (pos, out stepIndex);

				if (stepIndex > -1 && stepIndex < mStepInfos.Length) {
						int dirIndex = GetDirectionToStepIndex (direction);
	
						if (dirIndex != -1 && mStepInfos [stepIndex].ExitInfos [dirIndex].Valid) {
								exit = mStepInfos [stepIndex].ExitInfos [dirIndex].Position;
								return true;
						}
				}

				return false;
		}

		public bool IsOnLastStep (Vector3 pos)
		{
				int stepIndex;
				GetNearestStepPos (pos, out stepIndex);

				if (stepIndex > -1 && stepIndex == mStepInfos.Length - 1) {
						return true;
				}

				return false;
		}

		public int GetDirectionToStepIndex (Vector3 direction)
		{
				// Angle from the ladder's forward to direction around world up, in degrees. For
				// example, 60 falls in 45 to 135 and gives slot 1, and ±180 gives slot 2.
				float angle = Utils.AngleAroundAxis (transform.forward, direction, Vector3.up);

				if (angle > -45.0f && angle < 45.0f) {
						return 0;
				} else if (angle >= 45.0f && angle <= 135.0f) {
						return 1;
				} else if (angle > 135.0f || angle < -135.0f) {
						return 2;
				} else if (angle >= -135.0f && angle <= -45.0f) {
						return 3;
				}

				return -1;
		}
}
