/*
 * Merges keyboard, mouse and PS4 pad input behind one set of axes and buttons. Each axis returns
 * the first non-zero reading, trying the keyboard or mouse axis first and the pad second, so
 * either device works without switching modes.
 */
using UnityEngine;

public static class InputController
{
	public static float LeftHorizontal
	{
		get
		{
			float inp = Input.GetAxis("Move X");
			if(inp != 0)
			{
				return inp;
			}
		
			inp = Input.GetAxis("PS4 Left Horizontal");
			if(inp != 0)
			{
				return inp;
			}
			
			return 0.0f;
		}
	}
	
	public static float LeftVertical
	{
		get
		{
			float inp = Input.GetAxis("Move Y");
			if(inp != 0)
			{
				return inp;
			}
		
			inp = Input.GetAxis("PS4 Left Vertical");
			if(inp != 0)
			{
				return inp;
			}
			
			return 0.0f;
		}
	}
	
	public static float RightHorizontal
	{
		get
		{
			float inp = Input.GetAxis("Mouse X");
			if(inp != 0)
			{
				return inp;
			}
		
			inp = Input.GetAxis("PS4 Right Horizontal");
			if(inp != 0)
			{
				return inp;
			}
			
			return 0.0f;
		}
	}
	
	public static float RightVertical
	{
		get
		{
			float inp = Input.GetAxis("Mouse Y");
			if(inp != 0)
			{
				return inp;
			}
			
			// The pad's right vertical axis is read under one input name in the macOS editor and
			// player and under another name on other platforms.
			if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer )
			{
				inp = Input.GetAxis("PS4 Right Vertical");
				if(inp != 0)
				{
					return inp;
				}
			}
			else
			{
				inp = Input.GetAxis("PS4 Right Vertical Win");
				if(inp != 0)
				{
					return inp;
				}
			}
			
			return 0.0f;
		}
	}
	
	/// <summary>
	/// True when any binding for the button went down this frame: left mouse, PS4 Cross or Space
	/// for Action; Left Control, PS4 Square, R2 or L2 for Crouch; Escape or PS4 Start for Start.
	/// </summary>
	public static bool GetButtonDown(Button type)
	{
		if(type == Button.Action)
		{
			if(Input.GetMouseButtonDown(0))
			{
				return true;
			}
			
			if(Input.GetButtonDown("PS4 Cross"))
			{
				return true;
			}
			
			if(Input.GetKeyDown(KeyCode.Space))
			{
				return true;
			}
		}
		else if(type == Button.Crouch)
		{
			if(Input.GetKeyDown(KeyCode.LeftControl))
			{
				return true;
			}
			if(Input.GetButtonDown("PS4 Square"))
			{
				return true;
			}
			if(Input.GetButtonDown("PS4 R2"))
			{
				return true;
			}
			if(Input.GetButtonDown("PS4 L2"))
			{
				return true;
			}
		}
		else if(type == Button.Start)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				return true;
			}
			if(Input.GetButtonDown("PS4 Start"))
			{
				return true;
			}
		}
		
		return false;
	}
	
	public enum Button
	{
		Action,
		Crouch,
		Start
	}
}
