/*
 * Grab trigger spawned by MovableTriggerGenerator as a child of the movable object. While the
 * player stays inside, it reports itself to the player and becomes the object's
 * CurrentAnimTransform. On exit it clears that value only if it is still the recorded trigger, so
 * leaving one trigger does not erase another the player has since entered.
 */
using UnityEngine;

public class MovableTrigger : MonoBehaviour
{
	protected MovableObject mMovableObj;

	// Use this for initialization
	protected void Start ()
	{
		mMovableObj = transform.parent.gameObject.GetComponent<MovableObject>();
	}

	// Unity Event: OnTriggerStay()
	protected void OnTriggerStay(Collider other)
	{
		if (Player.Instance)
		{
			if (other.collider == Player.Instance.collider)
			{
				Player.Instance.SetNearActionTrigger(true, mMovableObj, transform);
				mMovableObj.CurrentAnimTransform = transform;
			}
		}
	}

	// Unity Event: OnTriggerExit()
	protected void OnTriggerExit(Collider other)
	{
		if (Player.Instance)
		{
			if (other.collider == Player.Instance.collider)
			{
				Player.Instance.SetNearActionTrigger(false, mMovableObj, transform);
				if (mMovableObj.CurrentAnimTransform &&
				    mMovableObj.CurrentAnimTransform.GetInstanceID() == transform.GetInstanceID())
				{
					mMovableObj.CurrentAnimTransform = null;
				}
			}
		}
	}
}
