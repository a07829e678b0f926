/*
 * Each physics step turns the rigidbody by eulerAngleVelocity degrees per second, composed onto
 * its current rotation.
 */
using UnityEngine;

public class Rotate_Rigidbody : MonoBehaviour
{
	public Vector3 eulerAngleVelocity = new Vector3(0, 100, 0);

	void Start()
	{
	}

	void FixedUpdate()
	{
		Quaternion deltaRotation = Quaternion.Euler(eulerAngleVelocity * Time.deltaTime);
		rigidbody.MoveRotation(rigidbody.rotation * deltaRotation);
	}
}
