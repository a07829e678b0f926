/*
 * Base component for objects an action can target: subclasses report their type and availability,
 * and the enter and exit calls toggle a flag that subclasses can read.
 */
using UnityEngine;

public class ActionableObject : MonoBehaviour
{
		public enum Type
		{
				None,
				Switch,
				PushPull
		}

		protected bool mIsActionEntered = false;

		public virtual bool CanAction ()
		{
				return true;
		}

		public virtual ActionableObject.Type GetActionType ()
		{
				return ActionableObject.Type.None;
		}

		public virtual void OnActionEnter ()
		{
				mIsActionEntered = true;
		}

		public virtual void OnActionExit ()
		{
				mIsActionEntered = false;
		}
}
