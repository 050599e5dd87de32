/*
 * Static helpers for the wrapping world map. They convert between compass directions and vectors,
 * find the compass direction from one point to another across the wrap seams, wrap indices, work
 * out distance fades, and do small number conversions. DirectionBetweenPoints reads the world size
 * from the WorldMap instance, so that instance must exist. The other methods depend only on their
 * arguments.
 */
using UnityEngine;
using System.Text;

public class MapUtilities  {
	
	public static int BoolToInt(bool b)
	{
		if(b == true)
		{
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Only exactly 1 is true; any other value, such as 2 or -1, gives false.
	/// </summary>
	public static bool IntToBool(int i)
	{
		if(i == 1)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Diagonals are not normalised and have length about 1.41; None or any unlisted value gives
	/// Vector2.zero.
	/// </summary>
	public static Vector2 DirectionToVector(CardinalDirection direction)
	{
		switch(direction)
		{
		case CardinalDirection.East:
			return new Vector2(1.0f, 0.0f);
		case CardinalDirection.North:
			return new Vector2(0.0f, 1.0f);
		case CardinalDirection.NorthEast:
			return new Vector2(1.0f, 1.0f);
		case CardinalDirection.NorthWest:
			return new Vector2(-1.0f, 1.0f);
		case CardinalDirection.South:
			return new Vector2(0.0f, -1.0f);
		case CardinalDirection.SouthEast:
			return new Vector2(1.0f, -1.0f);
		case CardinalDirection.SouthWest:
			return new Vector2(-1.0f, -1.0f);
		case CardinalDirection.West:
			return new Vector2(-1.0f, 0.0f);
		}
		return Vector2.zero;
	}
	
	public static string DirectionToString(CardinalDirection direction)
	{
		return direction.ToString();
	}
	
	public static CardinalDirection DirectionBetweenPoints(Vector2 a, Vector2 b)
	{		
		float halfHorizontal = WorldMap.GetInstance().worldWidth * 0.5f;
		float halfVertical = WorldMap.GetInstance().worldHeight * 0.5f;
		// When the straight gap along an axis is more than half the world size, the point further
		// along is moved to a negative coordinate, so the angle points back across the wrap seam.
		if(b.x > a.x)
		{
			float distance = b.x - a.x;
			if(distance > halfHorizontal)
			{
				b.x = b.x - WorldMap.GetInstance().worldWidth;
			}
		}
		else if(a.x > b.x)
		{
			float distance = a.x - b.x;
			if(distance > halfHorizontal)
			{
				a.x = a.x - WorldMap.GetInstance().worldWidth;
			}
		}
		
		if(b.y > a.y)
		{
			float distance = b.y - a.y;
			if(distance > halfVertical)
			{
				b.y = b.y - WorldMap.GetInstance().worldHeight;
			}
		}
		else if(a.y > b.y)
		{
			float distance = a.y - b.y;
			if(distance > halfVertical)
			{
				a.y = a.y - WorldMap.GetInstance().worldHeight;
			}
		}
		
		// Atan2 gives degrees from -180 to 180, with 0 pointing east and 90 north. Each compass
		// point owns a 45 degree sector around it; for example, 100 degrees falls in North's 67.5
		// to 112.5. The tests run in order, so the shared edge -112.5 counts as SouthWest.
		// Identical points give 0, which is East.
		float angle = AngleBetween(a, b);
		
		if(angle >= 67.5f && angle < 112.5f)
		{
			return CardinalDirection.North;
		}
		else if(angle >= 112.5f && angle < 157.5f)
		{
			return CardinalDirection.NorthWest;
		}
		else if(angle <= -112.5f && angle > -157.5f)
		{
			return CardinalDirection.SouthWest;
		}
		else if(angle >= -112.5f && angle < -67.5f)
		{
			return CardinalDirection.South;
		}
		else if(angle < -22.5f && angle >= -67.5f)
		{
			return CardinalDirection.SouthEast;
		}
		else if(angle >= -22.5f && angle < 22.5f)
		{
			return CardinalDirection.East;
		}
		else if(angle >= 22.5f && angle < 67.5f)
		{
			return CardinalDirection.NorthEast;
		}
		else if(angle >= 157.5f || angle <= -157.5f)
		{
			return CardinalDirection.West;
		}
		
		// Reached only when the angle is NaN, because the sectors above cover the whole range.
		return CardinalDirection.None;
	}
	
	public static float AngleBetween(Vector2 a, Vector2 b)
	{
		float angle = (float)((Mathf.Atan2(b.y - a.y, b.x - a.x))*180f/System.Math.PI);
		return angle;
	}
	
	public static void GetStringSize(string str, out float mB, out float kB)
	{
		if(string.IsNullOrEmpty(str))
		{
			mB = 0.0f;
			kB = 0.0f;
			return;
		}
		
		// UTF-16 uses two bytes per character, so 512 characters give kB 1.0; mB divides the same
		// byte count by 1024000.
		mB = Encoding.Unicode.GetByteCount(str) / 1024000.0f;
		kB = Encoding.Unicode.GetByteCount(str) / 1024.0f;
	}
	
	public static Vector2 GetDirectionBetween(Vector2 a, Vector2 b)
	{
		// Returns the vector pointing from b to a, not normalised.
		return a - b;
	}
	
	public static int WrapNumber(int number, int maximum)
	{
		// For example, WrapNumber(7, 5) gives 2, and WrapNumber(-3, 5) gives 5 + (-3) = 2, because
		// C# % keeps the sign of the number being divided. Values already from 0 to maximum - 1
		// pass through unchanged.
		int result = number; 
		if(number >= maximum)
		{
			result = number % maximum;
		}
		else if(number < 0)
		{
			result = (maximum + (number % maximum)) % maximum;
		}
		return result;
	}
	
	public static bool IsWithinRadius(Vector3 focus, Vector3 target, float drawRadius, out float alpha)
	{
		// Alpha falls in a straight line from 1 at the focus to 0 at drawRadius + 1; for example,
		// drawRadius 9 at distance 5 gives 0.5. The target counts as within range while alpha is
		// not negative, and alpha is set even when the method returns false.
		float dist = Mathf.Abs(Vector3.Distance(target, focus));
		alpha = 1.0f - (dist / (drawRadius + 1));
		if(alpha < 0.0f)
		{
			return false;
		}
		return true;
	}
	
	public static Vector2 GetPointAlongLine(Vector2 origin, float distance, float angle)
	{
		// The angle is in degrees, measured counter-clockwise from the positive x axis.
		float x = origin.x + distance * Mathf.Cos(angle * Mathf.Deg2Rad);
		float y = origin.y + distance * Mathf.Sin(angle * Mathf.Deg2Rad);
		return new Vector2(x, y);
	}
	
	public static int GetNearestPowerOfTwo(int n)
	{
		// Returns the smallest power of two that is at least n, starting from 2. For n = 5 it
		// tries 2 and 4, then stops at 8; any n up to 2 gives 2.
		int power = 2;
		int i = 1;
		do
		{
			power = (int)Mathf.Pow(2, i);
			i++;
		} while(power < n);
		
		return power;
	}
}
