/*
 * Static helpers for finding components by object name, signed angles about an axis, quadratic
 * easing, parsing a bracketed vector string, and clamping a point onto a segment.
 */
using UnityEngine;

public static class Utils
{
	// 从GameObject名称寻找组件
	public static T FindComponent<T>(string gameObjectName) where T : Component
	{
		var wObj = GameObject.Find( gameObjectName );
		if( wObj )
			return wObj.GetComponent<T>();
		return null;
	}

	//计算绕基轴围绕dirA后面的角度呈现在dirB某种程度上/平面
	public static float AngleAroundAxis( Vector3 dirA , Vector3 dirB , Vector3 axis)
	{
		// 从两个向量中减去作为投射到平面上的一部分的任何轴向轨道部分
		dirA = dirA - Vector3.Project( dirA , axis );
		// Removing each direction's part along axis measures the angle in the plane normal to it.
		// For example, dirA x, dirB z and axis y give 90 degrees, and x cross z points along -y,
		// so the result is -90.
		dirB = dirB - Vector3.Project( dirB , axis );

		// 得到向量之间的角度（总是正）
		float wAngle = Vector3.Angle( dirA , dirB );

		// 确定角度的标志通过比较dirA到dirB（通过叉积并获得该向量与轴的点产物）
		return wAngle * ( Vector3.Dot( axis , Vector3.Cross( dirA , dirB ) ) < 0 ? -1 : 1 );
	}

	//缓动都是Quad
	public static float TweenQuadEaseInOut( float time, float timeMax, float start, float diff)
	{
		if( timeMax == 0 )
			return 1f;

		// Time is scaled to 0..2, easing in over the first half and out over the second; time 0.5
		// of 1 with diff 10 gives 5.
		time /= timeMax / 2f;

		if( time < 1)
			return diff / 2f * time * time + start;
		else
		{
			time--;
			return -diff/2f * ( time * ( time - 2f ) - 1f ) + start;
		}
	}
	public static float TweenQuadEaseIn( float time, float timeMax, float start, float diff)
	{
		if( timeMax == 0 )
			return 1f;
		time /= timeMax;
		return diff * time * time + start; 
	}
	public static float TweenQuadEaseOut( float time, float timeMax, float start, float diff)
	{
		if( timeMax == 0 )
			return 1f;
		time /= timeMax;
		return -diff * time*(time-2f) + start;
	}
	public static Vector3 GetVector3( string rString)
	{
		if(rString == null || rString.Length == 0) return Vector3.zero;
		// Drops the first and last characters before splitting, as in "(1,2,3)".
		string[] temp = rString.Substring(1,rString.Length-2).Split(',');
		float x = float.Parse(temp[0]);
		float y = float.Parse(temp[1]);
		float z = float.Parse(temp[2]);
		return new Vector3(x,y,z);
	}
	
	// 计算一个点上一条线，然后返回该点
	public static Vector3 ClosestPointOnLine(Vector3 vA, Vector3 vB, Vector3 vPoint) 
	{
		var vVector1 = vPoint - vA;
		var vVector2 = (vB - vA).normalized;
	
		var d = Vector3.Distance(vA, vB);
		var t = Vector3.Dot(vVector2, vVector1);
		
		// t is the distance along the segment from vA. With vA at the origin, vB at (10,0,0) and
		// point (4,3,0), t is 4 and the result is (4,0,0).
		if (t <= 0)
			return vA;
		
		if (t >= d)
			return vB;
		
		var vVector3 = vVector2 * t;
		
		var vClosestPoint = vA + vVector3;
		
		return vClosestPoint;
	}
}
