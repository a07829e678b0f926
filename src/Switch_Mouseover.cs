/*
 * The clickable part of a switch defers to the Switch_Mover on its parent for whether it can act.
 * When the player is near and presses Action, it hands that mover to the player.
 */
using UnityEngine;

public class Switch_Mouseover : ActionableObject
{
	protected Switch_Mover mParentSwitchMover;

	void Start()
	{
		mParentSwitchMover = transform.parent.gameObject.GetComponent<Switch_Mover>();
	}

	public override bool CanAction()
	{
		return mParentSwitchMover.CanActivate();
	}

	public override Type GetActionType()
	{
		return Type.Switch;
	}

	public override void OnActionEnter()
	{
		base.OnActionEnter();

		if (Player.Instance && Player.Instance.IsNearActionTrigger() && InputController.GetButtonDown(InputController.Button.Action))
		{
			Player.Instance.OnSwitchTrigger(mParentSwitchMover);
		}
	}
}
