using UnityEngine;

public static class IntersectTest
	{
	
	public static Vector3 GetCrossingPoint(LineSegment lineA, LineSegment lineB)
		{
		Vector3 point = new Vector3();
		float mA;
		float mB;
		float bA;
		float bB;
		
		// A line with constant x has no slope, so x is taken from it directly and only the other
		// line's equation is used.
		if(lineA.a.x == lineA.b.x)
			{
			mB = (lineB.a.z - lineB.b.z) / (lineB.a.x - lineB.b.x);
			bB = lineB.a.z - mB * lineB.a.x;
			point.x = lineA.a.x;
			point.z = bB + mB * point.x;
			point.y = 0;
			}
		else if(lineB.a.x == lineB.b.x)
			{
			mA = (lineA.a.z - lineA.b.z) / (lineA.a.x - lineA.b.x);
			bA = lineA.a.z - mA * lineA.a.x;
			point.x = lineB.a.x;
			point.z = bA + mA * point.x;
			point.y = 0;
			}
		else
			{
			mA = (lineA.a.z - lineA.b.z) / (lineA.a.x - lineA.b.x);
			mB = (lineB.a.z - lineB.b.z) / (lineB.a.x - lineB.b.x);
			
			bA = lineA.a.z - mA * lineA.a.x;
			bB = lineB.a.z - mB * lineB.a.x;
			
			// Where the two line equations z = m*x + b meet.
			point.x = (bB - bA) / (mA - mB);
			point.z = bA + mA * point.x;
			point.y = 0;
			}
		
		return point;
		}
	
	public static Vector3 GetCrossingPoint(Vector3 a, Vector3 aDir, Vector3 b, Vector3 bDir)
		{
		Vector3 point = new Vector3();
		float mA;
		float mB;
		float bA;
		float bB;
		
		// Turns the direction vectors into second points so the two-point slope form applies. This
		// overload works in the x/y plane; the segment overload works in x/z.
		aDir = a + aDir;
		bDir = b + bDir;
		
		if(a.x == aDir.x)
			{
			mB = (b.y - bDir.y) / (b.x - bDir.x);
			bB = b.y - mB * b.x;
			point.x = a.x;
			point.y = bB + mB * point.x;
			point.z = 0;
			}
		else if(b.x == bDir.x)
			{
			mA = (a.y - aDir.y) / (a.x - aDir.x);
			bA = a.y - mA * a.x;
			point.x = b.x;
			point.y = bA + mA * point.x;
			point.z = 0;
			}
		else
			{
			mA = (a.y - aDir.y) / (a.x - aDir.x);
			mB = (b.y - bDir.y) / (b.x - bDir.x);
			
			bA = a.y - mA * a.x;
			bB = b.y - mB * b.x;
			
			point.x = (bB - bA) / (mA - mB);
			point.y = bA + mA * point.x;
			point.z = 0;
			}
		
		return point;
		}
		
	
	public static bool IsPointInsideOutline(Vector3 p, Line outline)
		{
		if(outline.vertices.Length < 3)
			return false;
		
		int crossingCount = 0;
		
		// Even-odd rule: this counts edges that pass the point on one side of it, and an odd count
		// means inside.
		foreach(LineSegment line in outline.segments)
			{
			//do scanline test
			if(p.z >= line.bounds.max.z || p.z < line.bounds.min.z)
				continue;//line outside scanline range. cant cross.
			
			Vector3[] v = new Vector3[] { p, line.a, line.b };
			// Which side of the edge p lies on decides whether the edge's direction makes it
			// count.
			if(IsOrderClockWise(v))
				{
				if(line.a.z > line.b.z)
					{
					crossingCount++;
					continue;
					}
				else
					{
					continue;
					}
				}
			else
				{
				if(line.a.z < line.b.z)
					{
					crossingCount++;
					continue;
					}
				else
					{
					continue;
					}
				}
			}
		
		
		if(crossingCount % 2 == 0)
			return false;
		else
			return true;
		}
		
	
	
	
	public static bool DoOutlinesIntersect(Line outlineA, Line outlineB)
		{
		if(DoBoundsIntersect(outlineA.bounds, outlineB.bounds) == false)
			return false;
			
		foreach(LineSegment lineA in outlineA.segments)
			{
			foreach(LineSegment lineB in outlineB.segments)
				{
				//do segment intersection test
				if(DoSegmentsIntersect(lineA, lineB))
					{
					return true;
					}
				}
			}
		
		return false;
		}
	
	public static bool DoSegmentsIntersect(LineSegment lineA, LineSegment lineB)
		{
		// The cheap box reject runs first. A crossing needs both tests, so each segment must
		// straddle the other's line.
		return DoBoundsIntersect(lineA.bounds, lineB.bounds) &&
				LineCrossesLineSegment(lineA, lineB) &&
				LineCrossesLineSegment(lineB, lineA);
		}
	
	public static bool DoBoundsIntersect(MyBounds boundA, MyBounds boundB)
		{
		//trivially reject disjoint boxes
		//(there is a separating axis)
		
		//[     ]
		//    [    ]
		if(boundA.min.x > boundB.max.x)return false;
		//   [     ]
		//[    ]
		if(boundA.max.x < boundB.min.x)return false;
		//[     ]
		//    
		//    [    ]
		if(boundA.min.z > boundB.max.z)return false;
		//   [     ]
		//[    ]
		if(boundA.max.z < boundB.min.z)return false;
		
		return true;
		}
	
	//segment AB checks if it intersects LineSegment lineSegment
	public static bool LineCrossesLineSegment(LineSegment dirLine, LineSegment lineSegment)
		{
		// When one segment ends where the other begins, it is not a crossing. This keeps
		// neighbouring edges of one outline from reporting a hit at their shared vertex.
		if(dirLine.b == lineSegment.a)
			{
			//hitting corner of the box
			return false;
			}
			
			
		Vector3 AB = dirLine.b - dirLine.a;
		Vector3 AC = lineSegment.a - dirLine.a;
		Vector3 AD = lineSegment.b - dirLine.a;
		
		float crossAC = Vector3.Cross(AB, AC).y;
		float crossAD = Vector3.Cross(AB, AD).y;
		
		// Collinear segments always count as not crossing, even if they overlap.
		if(crossAC == 0 && crossAD == 0)
			{
			//they are on the same line...could be anywhere
			return false;
			}
		
		// A product of 0 or less means C and D are on opposite sides of AB or touch it, so AB's
		// line reaches the segment.
		return Vector3.Cross(AB, AC).y * Vector3.Cross(AB, AD).y > 0 ? false : true;
		}
	
	//segment AB checks if it intersects line 
	public static bool SegmentCrossesLine(Vector3 a, Vector3 b, Line line)
		{
		LineSegment lineSegment = new LineSegment();
		lineSegment.a = a;
		lineSegment.b = b;
		lineSegment.RecalculateBounds();
		
		foreach(LineSegment line2 in line.segments)
			{
			if(DoSegmentsIntersect(lineSegment, line2))
				return true;
			}
			
		return false;
		}
		
	//returns true if order is clockwise, or false if counter-clockwise
	public static bool IsOrderClockWise(Vector3[] verts)
		{
		float sum = 0;
		//subtraction of x values between all points then multiplying by sum of z values
		//the order you inputted the verts will determine what the number means (more than 0 is either clockwise or counter clockwise)
		for(int i = 0; i < verts.Length; i++)
			{
			Vector3 current = verts[i];
			Vector3 next = verts[(i+1) % verts.Length];
			//doesnt take y axis into account
			sum += (next.x - current.x) * (next.z + current.z);
			}
		
		return sum > 0;
		}
	}
