using UnityEngine;

public class LadderTrigger : MonoBehaviour
{
		protected LadderObject mLadderObject;

		// Use this for initialization
		protected void Start ()
		{
				// Must be a child of the ladder; with no parent this throws.
				mLadderObject = transform.parent.gameObject.GetComponent<LadderObject> ();
		}

		protected void OnTriggerStay (Collider other)
		{
				// Notify Player system to allow climbing this ladder when near.
				if (Player.Instance && Player.Instance.collider == other) {
						// Sent on every physics step while inside, not only on entry.
						Player.Instance.SetNearLadderObject (true, mLadderObject, this);
				}
		}

		protected void OnTriggerExit (Collider other)
		{
				// Notify Player system to disallow climbing this ladder after leaving the trigger.
				if (Player.Instance && Player.Instance.collider == other) {
						Player.Instance.SetNearLadderObject (false, mLadderObject, this);
				}
		}
}
