/*
 * Drives a lever switch and the objects it moves. When the lever is up and all movers are done,
 * Switch animates the lever down and then sends Activate to every mover. Each mover reports back
 * through MoveDone, and once all have reported the lever may animate back up. The lights and lever
 * collider follow the up state.
 */
using System.Collections;
using UnityEngine;

public class Switch_Mover : MonoBehaviour
{
	public Transform switchbox;
	public Transform lever;
	public Transform lights;
	public Transform animTransform;
	public bool switching = false;
	public bool up = false;

	public GameObject[] mover;
	public int n = 0;
	public bool toggle;
	private bool doneMoving = true;
	public int offWayPoint = 0;
	public Color onCol;
	public Color offCol;


	void Start()
	{
		if (up == false)
		{
			lever.animation.Play("down");
			doneMoving = false;
			SetInactive();
		}
	}

	IEnumerator Switch()
	{
		if (up == true && doneMoving == true)
		{
			lever.collider.enabled = false;
			StartCoroutine(AnimateLever());
			switching = true;
			doneMoving = false;
			// AnimateLever clears switching when its animation ends, so the movers start only
			// after the lever has moved.
			while (switching == true)
			{
				yield return null;
			}
			for (int i = 0; i < mover.Length; i++)
			{
				mover[i].SendMessage("Activate", gameObject);
			}
		}
	}

	public void MoveDone(int wayPoint)
	{
		n++;
		// n counts reports. With two movers, the first call only raises n to 1 and the second
		// finishes the round. Only the last report's wayPoint is checked.
		if(n >= mover.Length)
		{
			doneMoving = true;
			if (up == true && wayPoint == offWayPoint)
			{
				StartCoroutine(AnimateLever());
			}
			else if (up == false && wayPoint != offWayPoint)
			{
				StartCoroutine(AnimateLever());
			}
			n = 0;
		}
	}

	public IEnumerator AnimateLever()
	{
		switching = true;
		if (up == true)
		{
			lever.animation.Play("down");
		}
		else
		{
			lever.animation.Play("up");
		}

		audio.Play();
		while (lever.animation.isPlaying == true)
		{
			yield return null;
		}
		// up flips only after the animation, so the branch above picked the animation from the old
		// state.
		up = !up;
		if (up == false)
		{
			SetInactive();
		}
		if (up == true)
		{
			SetActive();
		}
		switching = false;
	}

	void SetInactive()
	{
		lights.light.color = offCol;
		lights.renderer.material.color = offCol;
		lever.collider.enabled = false;
	}

	void SetActive()
	{
		lights.light.color = onCol;
		lights.renderer.material.color = onCol;
		lever.collider.enabled = true;
	}

	public bool CanActivate()
	{
		if(up == true && doneMoving == true)
		{
			return true;
		}
		return false;
	}

	void OnTriggerEnter(Collider other)
	{
		if (Player.Instance && other.collider == Player.Instance.collider)
		{
			Switch_Mouseover switchMouseover = GetComponentInChildren<Switch_Mouseover>();
			if (switchMouseover)
			{
				Player.Instance.SetNearActionTrigger(true, switchMouseover, animTransform);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (Player.Instance && other.collider == Player.Instance.collider)
		{
			Switch_Mouseover switchMouseover = GetComponentInChildren<Switch_Mouseover>();
			if (switchMouseover)
			{
				Player.Instance.SetNearActionTrigger(false, switchMouseover, animTransform);
			}
		}
	}
}
