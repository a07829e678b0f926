/*
 * Child trigger created by LedgeObject.CreateLedgeTrigger. In each physics step that the player's
 * collider stays inside, it passes the parent LedgeObject and itself to the player.
 */
using UnityEngine;

public class LedgeTrigger : MonoBehaviour
{
	protected LedgeObject mLedgeObj;

	// Use this for initialization
	protected void Start ()
	{
		mLedgeObj = transform.parent.gameObject.GetComponent<LedgeObject>();
	}

	// Unity Event: OnTriggerStay()
	protected void OnTriggerStay(Collider other)
	{
		if (Player.Instance)
		{
			if (other.collider == Player.Instance.collider)
			{
				Player.Instance.SetNearLedgeObject(mLedgeObj, this);
			}
		}
	}
}
