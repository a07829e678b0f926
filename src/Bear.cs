/*
 * Keeps a teddy object stuck to an attach point. It detaches from its parent on Awake, copies
 * AttachObj's pose each frame while CanAttach is set, and in physics steps turns toward
 * AttachObj's right axis. EnableRagdoll switches every child rigidbody between kinematic with
 * colliders off and simulated with colliders on; Start leaves the ragdoll off.
 */
using UnityEngine;

public class Bear : MonoBehaviour
{
    protected Boy mBoy;
    public GameObject AttachObj;
    public bool CanAttach = true;

    public void Awake()
    {
        // This expects to start as a child of the Boy object; after reading Boy there it detaches.
        mBoy = transform.parent.GetComponent<Boy>();
        transform.parent = null;
    }

    public void Start()
    {
        EnableRagdoll(false);
    }

	public void Update()
	{
        if (CanAttach && AttachObj)
        {
            transform.position = AttachObj.transform.position;
            transform.rotation = AttachObj.transform.rotation;
        }
	}

    public void FixedUpdate()
    {
        // Turns toward AttachObj's right axis at no more than 360 degrees per second.
        if (AttachObj)
        {
            Quaternion quat = Quaternion.LookRotation(AttachObj.transform.right);
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so a 0.02 s step allows
            // at most 7.2 degrees of turn.
            transform.rotation = Quaternion.RotateTowards(transform.rotation,
                quat, Time.deltaTime * 360);
        }
    }

    public void EnableRagdoll(bool enable)
    {
        Rigidbody[] rigs = GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rigs.Length; ++i)
        {
            if (rigs[i])
            {
                if (enable)
                {
                    if (rigs[i].collider)
                    {
                        rigs[i].collider.enabled = true;
                    }
                    rigs[i].isKinematic = false;
                }
                else
                {
                    if (rigs[i].collider)
                    {
                        rigs[i].collider.enabled = false;
                    }
                    rigs[i].isKinematic = true;
                }
            }
        }
    }
}
