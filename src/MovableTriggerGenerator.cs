/*
 * Places up to six grab triggers around the object from TriggerPrefab, destroying the previous set
 * first. MovableObject calls GenerateTriggers after an action press or when its rigidbody falls
 * asleep.
 */
using UnityEngine;

public class MovableTriggerGenerator : MonoBehaviour
{
	public GameObject TriggerPrefab;

	protected GameObject[]	mTriggers = new GameObject[6];

	protected void DestroyAllTriggers()
	{
		for (int i = 0; i < 6; ++i)
		{
			if (mTriggers[i])
			{
				Destroy(mTriggers[i]);
			}
		}
	}

	public void GenerateTriggers()
	{
		DestroyAllTriggers();

		float rayLength = 1.25f;

		Vector3[] dirs = new Vector3[]
		{
			transform.right * rayLength,
			-transform.right * rayLength,
			transform.up * rayLength,
			-transform.up * rayLength,
			transform.forward * rayLength,
			-transform.forward * rayLength,
		};

		Vector3 newPos;
		Vector3 newDir = Vector3.zero;
		// Only the Solid layer counts as ground for placement.
		int layerMask = 1 << LayerMask.NameToLayer("Solid");
		for (int i = 0; i < 6; ++i)
		{
			newPos = transform.position + dirs[i];
			newDir = transform.position - newPos;
			newDir.Normalize();

			// Only near-horizontal offsets are kept, so on an unrotated object the up and down
			// offsets, whose direction has a y of ±1, never get a trigger. Each kept point, 1.25
			// units out, is dropped onto solid ground within 1 unit and raised by 0.01.
			if (newDir.y > -0.125f && newDir.y < 0.125f)
			{
				RaycastHit hit;
				if (Physics.Raycast(newPos, Vector3.down, out hit, 1, layerMask))
				{
					newPos = hit.point;
					newPos.y += 0.01f;
					mTriggers[i] = GenerateTrigger(newPos);
				}
			}
		}
	}

	protected GameObject GenerateTrigger(Vector3 position)
	{
		//Calculate the rotation
		Vector3 direction = transform.position - position;
		// Flattening the direction makes each trigger turn only around the vertical axis to face
		// the object's centre.
		direction.y = 0;
		direction.Normalize();

		Quaternion rot = Quaternion.LookRotation(direction);

		GameObject resultGo = (GameObject) GameObject.Instantiate(TriggerPrefab, position, rot);		
		resultGo.transform.parent = gameObject.transform;

		return resultGo;
	}
}
