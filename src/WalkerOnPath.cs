/*
 * Moves an enemy along a path supplied by an OnPath component and turns it to stand on the nearest
 * surface. Each physics step, FixedUpdate places the enemy at the path position, relative to its
 * parent chunk. It picks a target rotation from the current segment's direction, raycasts for
 * floor, ceiling or walls, and looks ahead to the next segment. The rotation then eases toward
 * that target. A stopPath flag, set by the kill and stop overrides, halts this movement while the
 * base update keeps running.
 */
using UnityEngine;

/// <summary>
/// Moves the enemies along a path and orientates them by the path's segments
/// </summary>
public class WalkerOnPath : EnemyBase
{
	public bool log = false;

	public enum LAST_ORIENTATION
	{
		TILE_DOWN,
		TILE_UP,
		TILE_LEFT,
		TILE_RIGHT,
	};

	/// <summary>
	/// Records which surface the enemy last stood on, so the corner logic near a segment end knows
	/// which way to rotate.
	/// </summary>
	protected LAST_ORIENTATION lastOrientation = LAST_ORIENTATION.TILE_DOWN;

	[Header("Walker OnPath")]
	public Vector2 offset = Vector2.zero;
	public bool shouldRotate = true;
	protected float rotationSpeed = 5.0f;
	/// <summary>
	/// Distance from a segment's end, in world units, within which the corner rotation toward the
	/// next segment begins.
	/// </summary>
	protected float ROTATION_DIST = 6.0f;
	private bool stopPath;

	protected override void Start()
	{
		base.Start();
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		// Returns after base.FixedUpdate, so base behaviour continues while path movement and
		// rotation freeze.
		if( IsPathStopped() )
		{
			return;
		}

		OnPath processingPath = this.GetComponent<OnPath>();

		// A missing OnPath component or path counts as reached, so nothing moves or rotates.
		bool reachedTarget = processingPath != null && processingPath.path != null ? processingPath.path.CheckReachTarget() : true;

		if (reachedTarget)
			return;

		// A path with zero speed skips positioning but still rotates toward the current target.
		if( processingPath != null && processingPath.path != null && processingPath.path.speed != 0f )
		{
			PathOrientation();
		}
		else if( processingPath.path == null )
		{
			Debug.Log( "NO PATH!" );
		}


		if (ShouldRotate())
		{
			newUpdateRotation();
		}
	}

	/// <summary>
	/// Wraps the public flag so subclasses of this file's logic have a single check point.
	/// </summary>
	private bool ShouldRotate()
	{
		return shouldRotate;
	}

	/// <summary>
	/// Sets targetRotation, localScale and lastOrientation from the current segment, then moves the
	/// enemy to the path point. A left-to-right floor gives rotation 0 and scale (1, 1, 1);
	/// right-to-left mirrors this with scale x -1. Near a segment end it looks at the neighbouring
	/// segment in travel direction, the previous one when reversed, and pre-rotates by 90 degrees
	/// for an outer or inner corner.
	/// </summary>
	protected void PathOrientation()
	{
		OnPath processingPath = this.GetComponent<OnPath>();

		Vector3 targetPosition = new Vector3( processingPath.path.getPosition().x + offset.x, processingPath.path.getPosition().y + offset.y, 0.0f );

		// x != x is true only for NaN, so an undefined path position falls back to x -1000, y 0.
		if (targetPosition.x != targetPosition.x) {
			targetPosition.x = -1000;
		}

		if (targetPosition.y != targetPosition.y) {
			targetPosition.y = 0;
		}

		if( log )
			Debug.Log( "dist:" + processingPath.path.distanceToEndOfSegment(processingPath.path.currentSegmentIndex) );

		// Computed before the index check below, so it is requested even for an index past the
		// last segment.
		float dist = processingPath.path.distanceToEndOfSegment(processingPath.path.currentSegmentIndex);

		// Past the last segment nothing is rotated or moved this step.
		if (processingPath.path.currentSegmentIndex > processingPath.path.segments.Count-1) {
			return;
        }
            

		if( mudDebug )
			Debug.Log( "op.path.currentSegmentIndex: " + processingPath.path.currentSegmentIndex );

		if( processingPath.path.isSegmentHorizontal( processingPath.path.currentSegmentIndex ) )
		{
			if( processingPath.path.isSegmentLeftToRight( processingPath.path.currentSegmentIndex ) )
			{
				if( dist < ROTATION_DIST )
				{
					if( log )
						Debug.Log( "CLOSE TO END" );

					// When the next segment is also horizontal, no pre-rotation is needed.
					if( processingPath.path.isSegmentHorizontal( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
					{
					}
					else if( lastOrientation == LAST_ORIENTATION.TILE_UP )
					{
						if( processingPath.path.isSegmentUpToDown( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
						{

						}
						else
						{
							targetRotation = -90;
						}
					}
					else if( lastOrientation == LAST_ORIENTATION.TILE_DOWN )
					{
						if( processingPath.path.isSegmentUpToDown( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
						{
							targetRotation = -90;
						}
						else
						{

						}
					}
				}
				else
				{
					// Away from corners the orientation comes from raycasts: ground below means
					// standing upright, ground above means hanging from a ceiling at 180 with the
					// scale mirrored to keep the facing.
					if( isTileDown() )
					{
						targetRotation = 0;

						transform.localScale = new Vector3( 1, 1, 1 );

						lastOrientation = LAST_ORIENTATION.TILE_DOWN;
					}
					else if( isTileUp() )
					{
						targetRotation = 180;

						transform.localScale = new Vector3( -1, 1, 1 );

						lastOrientation = LAST_ORIENTATION.TILE_UP;
					}
					else
					{

					}
				}
			}
			else
			{
				// Right-to-left travel mirrors the branch above: corner rotations are +90 instead
				// of -90 and the scale signs swap.
				if( dist < ROTATION_DIST )
				{
					if( log )
						Debug.Log( "CLOSE TO END" );

					if( processingPath.path.isSegmentHorizontal( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
					{
					}
					else if( lastOrientation == LAST_ORIENTATION.TILE_UP )
					{
						if( processingPath.path.isSegmentUpToDown( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
						{

						}
						else
						{
							targetRotation = 90;
						}
					}
					else if( lastOrientation == LAST_ORIENTATION.TILE_DOWN )
					{
						if( processingPath.path.isSegmentUpToDown( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
						{
							targetRotation = 90;
						}
						else
						{

						}
					}
				}
				else
				{
					if( isTileDown() )
					{
						targetRotation = 0;

						transform.localScale = new Vector3( -1, 1, 1 );

						lastOrientation = LAST_ORIENTATION.TILE_DOWN;
					}
					else if( isTileUp() )
					{
						targetRotation = 180;

						transform.localScale = new Vector3( 1, 1, 1 );

						lastOrientation = LAST_ORIENTATION.TILE_UP;
					}
					else
					{

					}
				}
			}
		}
		else if( processingPath.path.isSegmentUpToDown( processingPath.path.currentSegmentIndex ) )
		{
			if( dist < ROTATION_DIST )
			{
				if( log )
					Debug.Log( "CLOSE TO END" );

				if( processingPath.path.isSegmentVertical( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
				{
				}
				else if( lastOrientation == LAST_ORIENTATION.TILE_LEFT )
				{
					if( processingPath.path.isSegmentLeftToRight( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
					{

					}
					else
					{
						targetRotation = 180;
					}
				}
				else if( lastOrientation == LAST_ORIENTATION.TILE_RIGHT )
				{
					if( processingPath.path.isSegmentLeftToRight( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
					{
						targetRotation = 180;
					}
					else
					{

					}
				}
			}
			else
			{
				if( isTileLeft() )
				{
					targetRotation = -90;

					transform.localScale = new Vector3( 1, 1, 1 );

					lastOrientation = LAST_ORIENTATION.TILE_LEFT;
				}
				else if( isTileRight() )
				{
					targetRotation = 90;

					transform.localScale = new Vector3( -1, 1, 1 );

					lastOrientation = LAST_ORIENTATION.TILE_RIGHT;
				}
				else
				{

				}
			}
		}
		else
		{
			if( dist < ROTATION_DIST )
			{
				if( log )
					Debug.Log( "CLOSE TO END" );

				if( processingPath.path.isSegmentVertical( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
				{
				}
				else if( lastOrientation == LAST_ORIENTATION.TILE_LEFT )
				{
					if( processingPath.path.isSegmentLeftToRight( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
					{

					}
					else
					{
						targetRotation = 0;
					}
				}
				else if( lastOrientation == LAST_ORIENTATION.TILE_RIGHT )
				{
					if( processingPath.path.isSegmentLeftToRight( processingPath.path.currentSegmentIndex + ( processingPath.path.isReversed() ? -1 : 1 ) ) )
					{
						targetRotation = 0;
					}
					else
					{

					}
				}
			}
			else
			{
				if( isTileRight() )
				{
					targetRotation = 90;

					transform.localScale = new Vector3( 1, 1, 1 );

					lastOrientation = LAST_ORIENTATION.TILE_RIGHT;
				}
				else if( isTileLeft() )
				{
					targetRotation = -90;

					transform.localScale = new Vector3( -1, 1, 1 );

					lastOrientation = LAST_ORIENTATION.TILE_LEFT;
				}
				else
				{

				}
			}
		}


		// Without a parent chunk the position is not updated, though the rotation target still is.
		if (parentChunkObject)
		{
			transform.position = parentChunkObject.transform.position + targetPosition;
		}
    }

	/// <summary>
	/// Casts from the object's own world position, as TransformPoint of the zero offset, up to 16
	/// units straight down. Only the "scenery" and "CloudPlatform" layers count.
	/// </summary>
	protected bool isTileDown()
	{
		int layermask = LayerMask.GetMask( new string[] { "scenery", "CloudPlatform" } );

		Vector2 offset = new Vector2( 0.0f, 0.0f );

		RaycastHit2D hit = Physics2D.Raycast( transform.TransformPoint( offset ), new Vector3( 0, -8, 0 ), 16.0f, layermask );

		return hit.collider != null;
	}

	/// <summary>
	/// Same cast as isTileDown but pointing up, used to detect a ceiling.
	/// </summary>
	protected bool isTileUp()
	{
		int layermask = LayerMask.GetMask( new string[] { "scenery", "CloudPlatform" } );

		Vector2 offset = new Vector2( 0.0f, 0.0f );

		RaycastHit2D hit = Physics2D.Raycast( transform.TransformPoint( offset ), new Vector3( 0, 8, 0 ), 16.0f, layermask );

		return hit.collider != null;
	}

	/// <summary>
	/// Same cast pointing left, used to detect a wall on that side.
	/// </summary>
	protected bool isTileLeft()
	{
		int layermask = LayerMask.GetMask( new string[] { "scenery", "CloudPlatform" } );

		Vector2 offset = new Vector2( 0.0f, 0.0f );

		RaycastHit2D hit = Physics2D.Raycast( transform.TransformPoint( offset ), new Vector3( -8, 0, 0 ), 16.0f, layermask );

		return hit.collider != null;
	}

	/// <summary>
	/// Same cast pointing right.
	/// </summary>
	protected bool isTileRight()
	{
		int layermask = LayerMask.GetMask( new string[] { "scenery", "CloudPlatform" } );

		Vector2 offset = new Vector2( 0.0f, 0.0f );

		RaycastHit2D hit = Physics2D.Raycast( transform.TransformPoint( offset ), new Vector3( 8, 0, 0 ), 16.0f, layermask );

		return hit.collider != null;
	}


	private void processPath ()
	{
		OnPath processingPath = this.GetComponent<OnPath>();
        
		if( processingPath != null && processingPath.path != null && processingPath.path.speed != 0f )
		{
		}
    }
     
    /// <summary>
    /// Eases the z angle toward targetRotation using rotationSpeed as the step, so orientation
    /// changes spread over several physics steps.
    /// </summary>
    protected void newUpdateRotation()
	{
		float cur_rotation = transform.rotation.eulerAngles.z;

		// Slide the current angle toward the target angle
		cur_rotation = RalnozoUtils.slideAngleDegrees( cur_rotation, targetRotation, rotationSpeed );

		transform.eulerAngles = new Vector3( 0f, 0f, cur_rotation );
	}

	/// <summary>
	/// Snaps the rotation at once with no easing. The four checks run in turn and each hit
	/// overwrites the last, so priority is right, left, down, up. For example, floor plus a right
	/// wall gives 90.
	/// </summary>
	protected override void orientate()
	{
		if( isTileUp() )
		{
			targetRotation = 180;

			transform.eulerAngles = new Vector3( 0, 0, 180 );

			lastOrientation = LAST_ORIENTATION.TILE_UP;
		}
		if( isTileDown() )
		{
			targetRotation = 0;

			transform.eulerAngles = new Vector3( 0, 0, 0 );

			lastOrientation = LAST_ORIENTATION.TILE_DOWN;
		}
		if( isTileLeft() )
		{
			targetRotation = -90;

			transform.eulerAngles = new Vector3( 0, 0, -90 );

			lastOrientation = LAST_ORIENTATION.TILE_LEFT;
		}
		if( isTileRight() )
		{
			targetRotation = 90;

			transform.eulerAngles = new Vector3( 0, 0, 90 );

			lastOrientation = LAST_ORIENTATION.TILE_RIGHT;
		}
	}

	/// <summary>
	/// Re-orientates after the base reset so the enemy starts flush with whatever surface is next
	/// to it.
	/// </summary>
	public override void reset ()
	{
		base.reset ();
		orientate ();
	}

	/// <summary>
	/// Besides preparing a stopped Rigidbody2D, it halts path movement before the base kill runs,
	/// so FixedUpdate no longer repositions the body.
	/// </summary>
	protected override void KillByInvincibility()
	{
		if( !rb )
		{
			gameObject.AddComponent<Rigidbody2D>();
                
			rb = GetComponent<Rigidbody2D>();
		}

		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		rb.mass = 1;
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0;

		StopPath();
            
		base.KillByInvincibility();
	}

	/// <summary>
	/// Stops the path after the base kill so the enemy no longer follows it.
	/// </summary>
	protected override void KillByRobotFruit()
	{
		base.KillByRobotFruit();

		StopPath();
	}

	/// <summary>
	/// Path movement stays stopped until ResumePath is called.
	/// </summary>
	public override void MuscleYolkStop()
	{
		base.MuscleYolkStop();

		StopPath();
	}

	private bool IsPathStopped()
	{
		return stopPath;
	}

	public void StopPath()
	{
		stopPath = true;
	}

	/// <summary>
	/// Clears the flag; the next FixedUpdate resumes from wherever the OnPath component now
	/// reports.
	/// </summary>
	public void ResumePath()
	{
		stopPath = false;
	}
}
