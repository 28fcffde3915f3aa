/*
 * Describes a polyline path and maps elapsed time to a position on it. processPoints turns parsed
 * points into segments with running start and end lengths. The distance travelled is (pathTimer -
 * startTime) * speed, and getPosition turns it into a point, wrapping on a looped path or running
 * back along an open one. For targeting, CalculateBetweenPoints samples the segments every 16
 * units. AimTo then picks the sample nearest a world point, chooses a direction and stores a
 * target distance, which CheckReachTarget compares against to raise reachTargetEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RalnozoPath
{
	/// <summary>
	/// Total length of all segments, summed by addPoint.
	/// </summary>
	protected float length;
	protected bool  loop;
	protected float startTime;

	protected List<Vector2> points = new List<Vector2>();
	public List<Segment> segments = new List<Segment>();

	public int currentSegmentIndex;

	public float speed = 35; //how many units per second

    private float pathTimer;

    private float targetLength;
    public bool haveTargetLength;

    private const float CHECK_CORNER_EXTRA = 16f;
    private const float MODIFY_CURRENT_TARGET_AMOUNT = 32f;

    public List<Vector2> betweenPoints = new List<Vector2>();
    private List<int> indexCorners = new List<int>();
    private List<float> cornerLengths = new List<float>();

    public enum MovementDirection { NORMAL, INVERTED }

    private int currentIndexPos;

    private float cachedSpeed;

    /// <summary>
    /// INVERTED makes UpdateTimer run pathTimer backwards.
    /// </summary>
    private MovementDirection currentMovementDirection;

    public delegate void ReachTargetDelegate();

    public event ReachTargetDelegate reachTargetEvent;

    public void CacheSpeed(float _speed)
    {
        cachedSpeed = _speed;
    }

    public void Reset()
    {
        haveTargetLength = false;
        startTime = 0;
        pathTimer = 0;
        targetLength = 0;

        currentMovementDirection = MovementDirection.NORMAL;
    }

	/// <summary>
	/// Reads grid coordinates written as [x,y] groups and skips '&gt;' and '['. For example,
	/// "[2,3]&gt;[5,3]" adds layer.getPosition(2,3) and then layer.getPosition(5,3). The string
	/// must yield at least one point, because points[0] is read afterwards.
	/// </summary>
	public void processPoints(TileMap layer, string str) 
	{
		string num = string.Empty;
		int xx=0;
		int yy=0;
				
		for (int i=0; i<str.Length; i++) 
		{
			if (str[i] == ']') 
            {
				yy = int.Parse(num);
				addPoint(layer.getPosition(xx,yy));
				num = string.Empty;

			} else if(str[i] == ',')  {
				xx = int.Parse(num);
				num = string.Empty;

			} else if(str[i] != '>' && str[i] != '[') 
            {
				num += str[i];
			}
		}

        // Matching first and last points mark the path as looped; otherwise getPosition runs it
        // out and back.
        if (points[0] == points[points.Count - 1])
        {
			loop = true;
		}

        startTime = pathTimer;
	}

	public void addToStartTime(float t)
	{
		startTime += t;
	}
    public void resetStartTime()
    {
        startTime = pathTimer;
    }
	public float getCurrentTime()
	{
		// This is distance along the path in units: elapsed path seconds times speed.
		return  (pathTimer-startTime)*speed;
	}

    public void UpdateTimer(bool reverse)
    {
        // The direction comes from currentMovementDirection, which AimTo sets.
        pathTimer = currentMovementDirection.Equals(MovementDirection.INVERTED) ? pathTimer - Time.deltaTime : pathTimer + Time.deltaTime;
    }

    private void ChangeMovementDirection(MovementDirection newMovementDirection)
    {
        currentMovementDirection = newMovementDirection;
    }

    public void debugPoints()
	{
		Debug.Log("############");
		for (int i =0; i<points.Count; i++) 
		{
			Debug.Log("["+points[i]+"]");
		}
	}

	public void debugSegments()
	{
		Debug.Log("############");
		for (int i =0; i<segments.Count; i++) 
		{
			Debug.Log("a["+segments[i].a+"]");
			Debug.Log("b["+segments[i].b+"]");
		}
	}

    /// <summary>
    /// Appends samples spaced CHECK_CORNER_EXTRA units along each segment, shifted by (8,-8); an
    /// open path gets one extra sample per segment. The first sample of each segment after the
    /// first is recorded as a corner index.
    /// </summary>
    public void CalculateBetweenPoints()
    {
        for (int i = 0; i < segments.Count; i++)
        {
            Vector2 vecDif = segments[i].b - segments[i].a;
            float length = vecDif.magnitude;
            Vector2 normalized = vecDif / length;
            Vector2 v = normalized * CHECK_CORNER_EXTRA;
            // Example: an open path with segments 64 and 48 long gives j = 5 and 4, nine samples
            // in all, and a corner at index 5.
            int j = Mathf.RoundToInt(length / CHECK_CORNER_EXTRA);
            if (!loop)
            {
                j += 1;
            }

            for (int k = 0; k <= j - 1; k++)
            {
                if (i > 0 && i < segments.Count)
                {
                    if (k == 0 || k == j)
                    {
                        indexCorners.Add(betweenPoints.Count);
                    }
                }

                AddBetweenPoint(segments[i].a + v * k + new Vector2(CHECK_CORNER_EXTRA * 0.5f, -CHECK_CORNER_EXTRA * 0.5f));
            }
        }

        // length here is the field, the whole path length, so each sample stands for an equal
        // share of it. In the example above, corner index 5 maps to 5 * 112 / 9, about 62.2.
        float checkCornerExtraOffset = length / betweenPoints.Count;

        for (int i = 0; i < indexCorners.Count; i++)
        {
            float cornerLengthPos = indexCorners[i] * checkCornerExtraOffset;
            cornerLengths.Add(cornerLengthPos);
        }
    }

    private void AddBetweenPoint(Vector2 newBetweenPoint)
    {
        betweenPoints.Add(newBetweenPoint);
    }

	public void ChangeSpeed(int newSpeed)
	{
        float currentTime = getCurrentTime();
		speed = newSpeed;

        resetStartTime();
        if (speed != 0)
            pathTimer = (currentTime + (startTime * speed)) / speed;
    }

	public void AimTo(Vector2 targetPos)
	{
        //FIND ORIGINAL POS
        int indexResult = GetIndexOfClosestBetweenPoint(targetPos);
        // Progress is measured with cachedSpeed, so this still works while the live speed is 0,
        // and it is converted to the nearest sample index.
        float originalTimer = (pathTimer - startTime) * cachedSpeed;
        currentIndexPos = Mathf.RoundToInt(Mathf.Lerp(0, betweenPoints.Count - 1, originalTimer / length));

        ChangeMovementDirection(CalculateMovementDirection(indexResult));

        // The target is the sample's share of the path: index 5 of 20 on a 320-unit path gives 80.
        float targetOffset = (float)indexResult / (float)betweenPoints.Count;

        targetLength = Mathf.Lerp(0, length, targetOffset);
        targetLength = RemoveCornersFromTarget(targetLength);

        haveTargetLength = true;
    }

    /// <summary>
    /// An open path moves forward only when the target sample is ahead. A looped path counts steps
    /// both ways round and goes forward only if that way is strictly shorter; ties go backward.
    /// </summary>
    private MovementDirection CalculateMovementDirection(int targetIndex)
    {
        if (!loop)
        {
            if (targetIndex > currentIndexPos)
            {
                return MovementDirection.NORMAL;
            }

            return MovementDirection.INVERTED;
        }

        int dist1, dist2;
        dist1 = Mathf.Abs(CalculateClockwiseDistanceToTarget(targetIndex));
        dist2 = Mathf.Abs(CalculateInvertedDistanceToTarget(targetIndex));

        if (dist1 < dist2)
        {
            return MovementDirection.NORMAL;
        }

        return MovementDirection.INVERTED;
    }

    private int CalculateClockwiseDistanceToTarget(int targetIndex)
    {
        if (targetIndex > currentIndexPos)
        {
            return targetIndex - currentIndexPos;
        }
        else
        {
            // With the target behind, the result is negative, and its size is the forward
            // wrap-around count. With 20 samples, current 18 and target 2, it gives -4 against 16
            // the other way, so NORMAL wins.
            int value = currentIndexPos - betweenPoints.Count;
            return value - targetIndex;
        }
    }

    private int CalculateInvertedDistanceToTarget(int targetIndex)
    {
        if (currentIndexPos > targetIndex)
        {
            return currentIndexPos - targetIndex;
        }
        else
        {
            int value = targetIndex - betweenPoints.Count;
            return value - currentIndexPos;
        }
    }

    /// <summary>
    /// On an open path, a target within 16 units of the end snaps to the end. A target within 16
    /// units of a corner moves 32 units past that corner in the travel direction: corner 160 with
    /// target 150 while NORMAL gives 192. Only the first matching corner counts.
    /// </summary>
    private float RemoveCornersFromTarget(float currentTarget)
    {
        if (!loop && currentTarget > length - CHECK_CORNER_EXTRA)
        {
            return length;
        }

        for (int i = 0; i < cornerLengths.Count; i++)
        {
            float pos = cornerLengths[i];

            float lowestValue = pos - CHECK_CORNER_EXTRA;
            float highestValue = pos + CHECK_CORNER_EXTRA;

            if (currentTarget >= lowestValue && currentTarget <= highestValue)
            {
                float modifyTarget = currentMovementDirection.Equals(MovementDirection.NORMAL) ? MODIFY_CURRENT_TARGET_AMOUNT : -MODIFY_CURRENT_TARGET_AMOUNT;
                float newCurrentTarget = pos + modifyTarget;

                return newCurrentTarget;
            }
        }

        return currentTarget;
    }

	/// <summary>
	/// Ties keep the lower index, and an empty sample list gives 0.
	/// </summary>
	private int GetIndexOfClosestBetweenPoint(Vector2 pos)
	{
		int index = 0;
		float lowestValue = float.PositiveInfinity;
		for (int i = 0; i < betweenPoints.Count; i++)
		{
			float dist = Vector2.Distance(betweenPoints[i], pos);
			if (dist < lowestValue)
			{
				lowestValue = dist;
				index = i;
			}
		}

		return index;
	}

    /// <summary>
    /// Each point after the first closes a segment from the previous point, with running start and
    /// end lengths. For example, (0,0) then (30,40) gives a segment spanning 0 to 50.
    /// </summary>
    public void addPoint(Vector2 p)
	{
		points.Add(p);

		if(points.Count > 1) 
		{
			Segment s;
			s=new Segment();
			s.a=points[points.Count-2];
			s.b=points[points.Count-1];
			s.startLength=length;
			length+=Vector2.Distance(p,points[points.Count-2]);
			s.endLength=length;

			segments.Add(s);	
		}
	}

	/// <summary>
	/// A negative distance sets pathTimer 20 ms short of the path end and uses length - 1. This
	/// method writes pathTimer and startTime, so calling it has side effects.
	/// </summary>
	public Vector2 getPosition()
	{
        float t = (pathTimer - startTime) * speed;
		
		if(t < 0)
		{
			pathTimer = startTime + length / speed - 0.020f;
			t = length - 1;
		}
		if(t >= length && loop == true)
		{
			startTime = pathTimer;
			t = 0;
		}
		// On an open path, a distance of twice the length completes the out-and-back cycle and
		// restarts it.
		if(t >= length * 2)
		{
			startTime = pathTimer;
			t = 0;
		}
		if(t<length) 
		{
			Segment s=getSegment(t);
			Vector2 pos= s.a+(s.b-s.a)*(t-s.startLength)/(s.endLength-s.startLength);

			return pos;
		}

		// The return leg mirrors the distance: with length 100, t 130 gives the point at 70.
		t=length*2-t;
		Segment s1=getSegment(t);
		Vector2 pos1= s1.a+(s1.b-s1.a)*(t-s1.startLength)/(s1.endLength-s1.startLength);

		return pos1;
	}

    /// <summary>
    /// Returns true once, when a pending target is within 5 units of the current distance and the
    /// path is moving. That call clears the target and raises reachTargetEvent.
    /// </summary>
    public bool CheckReachTarget()
    {
        if (!haveTargetLength)
        {
            return false;
        }

            if (!HaveReachTarget())
            {
                return false;
            }

        if (speed == 0)
            return false;

        ReachTarget();
        return true;
    }

    private bool HaveReachTarget()
    {
        float currentTimer = (pathTimer - startTime) * speed;
        return currentTimer > (targetLength - 5) && currentTimer < (targetLength + 5);
    }

    public void DebugParams()
    {
        Debug.Log("+++++++++DEBUG PARAMS");
        Debug.Log("t: " + (pathTimer - startTime) * speed);
        Debug.Log("startTime: " + startTime);
        Debug.Log("pathTimer: " + pathTimer);
        Debug.Log("speed: " + speed);
    }

    private void ReachTarget()
    {
        haveTargetLength = false;
        targetLength = 0;

        if (reachTargetEvent != null)
        {
            reachTargetEvent();
        }
    }

    /// <summary>
    /// Backward travel means either INVERTED or, on an open path, a distance past length, which
    /// getPosition maps to the return leg.
    /// </summary>
    public bool isReversed()
    {
        if (currentMovementDirection.Equals(MovementDirection.INVERTED))
        {
            return true;
        }

        float currentTimer = (pathTimer - startTime) * speed;
        return currentTimer >= length;
	}

	public Vector2 getPosition(float t)
	{
		// Keeps t within one loop or one out-and-back cycle: an open path of length 100 turns t
		// 250 into 50.
		t=Mathf.Repeat(t,length*(loop? 1 : 2));

		if(t >= length && loop == true)
		{
			startTime = pathTimer;
			t = 0;
		}
		if(t >= length * 2)
		{
			startTime = pathTimer;
			t = 0;
		}
		
		if(t<length) 
		{
			Segment s=getSegment(t);
			Vector2 pos= s.a+(s.b-s.a)*(t-s.startLength)/(s.endLength-s.startLength);

			return pos;
		}
		
		t=length*2-t;
		Segment s1=getSegment(t);
		Vector2 pos1= s1.a+(s1.b-s1.a)*(t-s1.startLength)/(s1.endLength-s1.startLength);
		
		return pos1;
	}

	/// <summary>
	/// Finds the segment with startLength &lt;= l &lt; endLength and records its index in
	/// currentSegmentIndex, which distanceToEndOfSegment relies on. If none matches, it returns a
	/// zeroed Segment.
	/// </summary>
	public Segment getSegment(float l) 
	{
		int counter = 0;
		foreach(Segment s in segments) 
		{
			if(s.startLength<=l && s.endLength>l)
            {
                currentSegmentIndex = counter;
				return s;
			}
			counter++;
		}
		
        return new Segment();
	}

    /// <summary>
    /// t is a distance into segment i, measured from a going forward and from b otherwise. It is
    /// clamped to the segment, so an oversized t gives the segment's end in that direction.
    /// </summary>
    public Vector2 getPositionOnSegment(float t, int i, bool goingForward = true)
    {
        Segment s = segments[i];
        float length = s.endLength - s.startLength;

        if (!goingForward)
            t = length - t;

        if (t > length)
            t = length;

        if (t < 0)
            t = 0;

        Vector2 pos = s.a + (s.b - s.a) * t / (s.endLength - s.startLength);

        return pos;
    }

    public float getSegmentLength(int i)
    {
        Segment s = segments[i];
        return (s.endLength - s.startLength);
    }

    public bool isPositionOnSegmentFinished(float t, int i, bool goingForward = true)
    {
        Segment s = segments[i];
        float length = s.endLength - s.startLength;

        if (goingForward)
            return t >= length;
        else
            return (length - t <= 0);
    }

    public int getNumberOfSegments()
    {
        return segments.Count;
    }

    /// <summary>
    /// Indices past the end wrap on a loop or mirror on an open path: with 5 segments, index 6
    /// becomes 3. Negative indices wrap on a loop, so -1 becomes 4. They become 0 on an open path
    /// or while INVERTED.
    /// </summary>
    public Vector2 getNormalizedDirectionOfSegment(int i, bool forward)
    {
        if (i >= segments.Count)
        {
            if (loop)
            {
                i %= segments.Count;
            }
            else
            {
                i = 2 * segments.Count - i - 1;
            }
        }
        if (i < 0)
        {
            if (loop)
            {
                i = (i % segments.Count + segments.Count) % segments.Count;
            }
            else
            {
                i = 0;
            }

            if (currentMovementDirection.Equals(MovementDirection.INVERTED))
            {
                i = 0;
            }
        }

        Vector2 dir = segments[i].b - segments[i].a;
        return forward ? dir.normalized : -dir.normalized;
    }

    public bool isLooped()
    {
        return loop;
    }

	public bool isSegmentHorizontal(int i)
	{
        Vector3 dir = getNormalizedDirectionOfSegment(i, !isReversed());
        // A dot product above 0.95 with a unit axis puts the direction within about 18 degrees of
        // it.
        if (Vector3.Dot(dir, new Vector3(1, 0f)) > 0.95f)
            return true;
        if (Vector3.Dot(dir, new Vector3(-1, 0f)) > 0.95f)
            return true;

        return false;
	}

	public bool isSegmentVertical(int i)
	{
		Vector3 dir = getNormalizedDirectionOfSegment(i, !isReversed());
		if (Vector3.Dot(dir, new Vector3(0, 1)) > 0.95f)
			return true;
		if (Vector3.Dot(dir, new Vector3(0, -1)) > 0.95f)
			return true;
		
		return false;
	}

    public bool isSegmentLeftToRight(int i)
    {
        Vector3 dir = getNormalizedDirectionOfSegment(i, !isReversed());
        if (Vector3.Dot(dir, new Vector3(1, 0)) > 0.95f)
            return true;
        return false;
    }

    public bool isSegmentUpToDown(int i)
    {
        Vector3 dir = getNormalizedDirectionOfSegment(i, !isReversed());
        // Only a direction toward negative y counts.
        if (Vector3.Dot(dir, new Vector3(0, -1)) > 0.95f)
            return true;
        return false;
    }

	public float distanceToEndOfSegment(int i)
	{
		// getPosition runs first because it updates currentSegmentIndex, which selects the segment
		// measured. The oversized distance clamps to that segment's end in the travel direction.
		Vector2 pos1 = getPosition();
        Vector2 pos2 = getPositionOnSegment(100000, currentSegmentIndex, !isReversed());
		float distance = (pos2 - pos1).magnitude;

		return distance;
	}

	public struct Segment
	{
		public Vector2 a,b;
		public float startLength;
		public float endLength;
	}

    public List<Vector2> getPointList()
    {
        return points;
    }
}
