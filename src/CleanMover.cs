/*
 * Moves a box-shaped body on a grid of pixelSize units, one physics step at a time. FixedUpdate
 * clears the pusher mark, probes for floor, updates the jump and coyote counters and steers
 * horizontal velocity toward input. FixedHandleMotion then applies gravity, adds velocity to
 * subpixel remainders and moves the transform one unit at a time, probing with TestCollision
 * before each unit. TestCollision casts a row of rays just outside one face of the collider, can
 * record what it hits, and passes velocity to pushable movers. The SendInput methods only store
 * values for the next FixedUpdate, and Start must run first to cache the collider.
 */
using System;
using System.Collections.Generic;
 
using UnityEngine;
 
public class CleanMover : MonoBehaviour
{
	//override to disregard masks
	public virtual bool TestCollisionRight(float distance, LayerMask? lm = null)
	{
		// Direction codes are 0 right, 1 up, 2 left, 3 down, each probed with three rays; a null
		// mask falls back to the Solid layer.
		return TestCollision(0, distance, 3, lm != null ? (int)lm : (int)solidMask);
	}
	public virtual bool TestCollisionUp(float distance, LayerMask? lm = null)
	{
		return TestCollision(1, distance, 3, lm != null ? (int)lm : (int)solidMask);
	}
	public virtual bool TestCollisionLeft(float distance, LayerMask? lm = null)
	{
		return TestCollision(2, distance, 3, lm != null ? (int)lm : (int)solidMask);
	}
	public virtual bool TestCollisionDown(float distance, LayerMask? lm = null)
	{
		return TestCollision(3, distance, 3, lm != null ? (int)lm : (int)solidMask);
	}
 

	//cache handy values
	GameObject graphic;
	/// <summary>
	/// When true, FixedUpdate offsets the graphic child by the subpixel remainder, so it is drawn
	/// between grid steps.
	/// </summary>
	public bool smoothPixels = false;
	BoxCollider2D bodyBox;
 
	//I/O
 	bool floor = false;
 	/// <summary>
 	/// Steps that a jump press stays pending: SendInputJump sets it to 6, and FixedUpdate counts it
 	/// down while no jump is allowed.
 	/// </summary>
 	int jumpKeyBuffered = 0;
 	/// <summary>
 	/// Set to 6 on every step with floor and counted down after leaving it, so a jump still counts
 	/// as a ground jump for 6 steps after walking off an edge.
 	/// </summary>
 	int floorBuffered = 0;
	public int airJumps = 0;
	int airJumpsUsed = 0;
	public bool airJumpsAreRelative = false;
 	public bool canBounceOnGround = false;
	public bool canBounceInAir = false;
 	public float bounceX = 0;
 	public float bounceY = 0;
	CleanMover lastPushedBy = null;
	public bool autoFlipGraphic = false;
	/// <summary>
	/// Velocity is added here each step, and whole pixelSize units are taken out as movement,
	/// leaving a remainder of about half a unit either way.
	/// </summary>
	float subpixelX = 0;
	float subpixelY = 0;
	/// <summary>
	/// Units per fixed step, not per second, because they are added straight to the subpixel
	/// values.
	/// </summary>
	float velocityX = 0;
	float velocityY = 0;
	bool holdJump;
	float inputH;
	float inputV;
	public bool debuglines = false;
 
	//available to tweak
	public float pixelSize = 1;
	public float topMoveSpeed = 2;
	/// <summary>
	/// Rates per second, scaled by fixedDeltaTime in VelocityXApproach: with 8 and a 0.02 step,
	/// speed rises 0.16 per step and reaches 2 in 13 steps.
	/// </summary>
	public float accelZeroToMax = 8;
	public float accelMaxToZero = 10;
	public float accelMaxToZeroPassive = 2;
	public float accelAirMultiplier = 0.5f;
	public float accelAirMultiplierPassive = 0.5f;
	public float jumpSpeed = 4f;
	public bool maintainJumpSpeed = true;
	public float airJumpSpeed = 2f;
	public float gravity = 0.1f;
	/// <summary>
	/// Used instead of gravity while rising with jump not held, which cuts the jump short.
	/// </summary>
	public float quickGravity = 0.2f;
 	/// <summary>
 	/// A pushed mover gains the pusher's velocity times pusherMass / ownMass, so speed 2 at mass 1
 	/// adds 1 to a body of mass 2.
 	/// </summary>
 	public float pushMass = 1f;
	public bool canPush = true;
	public bool canBePushed = true;
	/// <summary>
	/// Units the body may climb per horizontal pass while on floor; 0 also enables the squish
	/// checks after the vertical moves.
	/// </summary>
	public int stepUpPixels = 1;
	// distance from walls at which we deem a raycast to be colliding
	private float collisiondistbuffer = 0.02f;
	// distance vertically from top/bottom and horizontally from left/right within while rays are cast
	private float collisionedgebuffer = 0.5f;
 
	public CleanMover()
	{
	}
 

	private CleanMover GetLastPushedBy()
	{
		return lastPushedBy;
	}
	private void SetLastPushedBy(CleanMover pusher)
	{
		lastPushedBy = pusher;
	}
 
	void Start()
	{
		// The buffers are given in pixel units and scaled once here; changing pixelSize later does
		// not rescale them.
		collisiondistbuffer *= pixelSize;
		collisionedgebuffer *= pixelSize;
		// Requires a child named "graphic"; Find returns null otherwise and reading gameObject
		// throws.
		graphic = transform.Find("graphic").gameObject;
		bodyBox = (BoxCollider2D)GetComponent<Collider2D>();
	}

	//accessors

	public bool GetFloor()
	{
		return floor;
	}
	public void SetFloor(System.Boolean b)
	{
		floor = b;
	}
	public float GetVelocityX()
	{
		return velocityX;
	}
	public float GetVelocityY()
	{
		return velocityY;
	}
	public void SetVelocityX(float v)
	{
		velocityX = v;
	}
	public void SetVelocityY(float v)
	{
		velocityY = v;
	}

	List<GameObject> collectedCollisions;
	/// <summary>
	/// Between this call and StopCollectingCollisions, every ray hit adds its object, once per ray,
	/// so duplicates are expected.
	/// </summary>
	public void StartCollectingCollisions()
	{
		collectedCollisions = new List<GameObject>();
	}
	public GameObject[] StopCollectingCollisions()
	{
		// Stopping without a start gives an empty array; stopping always ends collection.
		if (collectedCollisions == null)
		{
			return new GameObject[]{};
		}
		var v = collectedCollisions.ToArray();
		collectedCollisions = null;
		return v;
	}
 
	RaycastHit2D collisionHit;
	/// <summary>
	/// Rays start collisiondistbuffer outside the face and are spread along it, inset
	/// collisionedgebuffer at each end. A face 2 long with a 0.5 inset and 3 rays gives a spacing
	/// of 0.5, so rays sit at -0.5, 0 and 0.5 from the centre.
	/// </summary>
	public bool TestCollision(int dir, float distance, int rays, int layerMask)
	{
		if (bodyBox == null)
		{
			return false;
		}
 		// Three or more rays keeps rays - 1 above zero in the spacing division.
 		if (rays < 3)
		{
			rays = 3;
		}
 		Vector2 raycastCoordinates;
 		Vector2 raycastOffsetPerRay;
 		Vector2 raycastDirection;
		switch (dir)
		{
			case 0:// right
				raycastCoordinates = (Vector2)transform.position + (bodyBox.offset + new Vector2(bodyBox.size.x / 2 + collisiondistbuffer, -bodyBox.size.y / 2 + collisionedgebuffer));
				raycastOffsetPerRay = new Vector2(0, (bodyBox.size.y - collisionedgebuffer * 2) / (rays - 1));
				raycastDirection = new Vector2(1, 0);
				break;
			case 1:// up
				raycastCoordinates = (Vector2)transform.position + (bodyBox.offset + new Vector2(-bodyBox.size.x / 2 + collisionedgebuffer, bodyBox.size.y / 2 + collisiondistbuffer));
				raycastOffsetPerRay = new Vector2((bodyBox.size.x - collisionedgebuffer * 2) / (rays - 1), 0);
				raycastDirection = new Vector2(0, 1);
				break;
			case 2:// left
				raycastCoordinates = (Vector2)transform.position + (bodyBox.offset + new Vector2(-bodyBox.size.x / 2 - collisiondistbuffer, -bodyBox.size.y / 2 + collisionedgebuffer));
				raycastOffsetPerRay = new Vector2(0, (bodyBox.size.y - collisionedgebuffer * 2) / (rays - 1));
				raycastDirection = new Vector2(-1, 0);
				break;
			case 3://down
			default:
				raycastCoordinates = transform.position;
				raycastCoordinates += bodyBox.offset + new Vector2(-bodyBox.size.x / 2 + collisionedgebuffer, -bodyBox.size.y / 2 - collisiondistbuffer);
				raycastOffsetPerRay = new Vector2((bodyBox.size.x - collisionedgebuffer * 2) / (rays - 1), 0);
				raycastDirection = new Vector2(0, -1);
				break;
		}

		// A negative distance casts the opposite way, from an origin moved 2 * collisionedgebuffer
		// in that new direction.
		if (distance < 0)
		{
			raycastDirection = -raycastDirection;
			distance = -distance;
			raycastCoordinates += raycastDirection * collisionedgebuffer * 2;
		}

		bool didCollide = false;
		for (int i = rays; i > 0; i--)
		{
			// With pixelSize 1 the origin is 0.02 outside and the ray is 0.96 long, so it reaches
			// 0.98 beyond the face.
			collisionHit = Physics2D.Raycast(raycastCoordinates, raycastDirection, distance - collisiondistbuffer * 2, layerMask);
			if (collisionHit.collider != null)
			{
				if (collectedCollisions != null)
				{
					collectedCollisions.Add(collisionHit.collider.gameObject);
				}

				// The loop keeps going after a hit so that every ray still collects and pushes.
				didCollide = true;

				//pushing?
				if (canPush)
				{
					CleanMover colliderActor = collisionHit.collider.GetComponent<CleanMover>();
					// A mover passes velocity on once per step: the pushed mover's last pusher
					// becomes this one until its FixedUpdate resets that field to null.
					if (colliderActor != null && colliderActor.canBePushed && colliderActor.GetLastPushedBy() != this)
					{
						// Velocity is passed only along the probed axis, and only when this mover
						// is heading toward the hit.
						if ((dir == 0 && velocityX > 0) || (dir == 2 && velocityX < 0))
						{
							colliderActor.SetVelocityX(colliderActor.GetVelocityX() + velocityX * pushMass / colliderActor.pushMass);
						}
						else if ((dir == 1 && velocityY > 0) || (dir == 3 && velocityY < 0))
						{
							colliderActor.SetVelocityY(colliderActor.GetVelocityY() + velocityY * pushMass / colliderActor.pushMass);
						}

						colliderActor.SetLastPushedBy(this);
					}
				}
			}

			if (debuglines)
			{
				// Draws a ray one unit long, not the cast length, lasting pixelSize seconds.
				Debug.DrawRay(new Vector3(raycastCoordinates.x, raycastCoordinates.y, -1), raycastDirection, Color.green, pixelSize);
			}

			raycastCoordinates += raycastOffsetPerRay;
		}
 		return didCollide;
	}
 
	LayerMask solidMask
	{
		get
		{
			// The layer lookup runs on first use and is cached afterwards.
			if (!solidMaskSet)
			{
				solidMaskVar = LayerMask.GetMask("Solid");
				solidMaskSet = true;
			}
			return solidMaskVar;
		}
	}
	bool solidMaskSet = false;
	LayerMask solidMaskVar;

	public int GetFloorBuffer()
	{
		return floorBuffered;
	}
 
	/// <summary>
	/// Runs only when not rising. In the air with no coyote steps left it uses an air jump: with
	/// jumpSpeed 4 and airJumpSpeed 2, relative gives 6 and absolute gives 2. Clearing both buffers
	/// stops the same press or edge from firing again.
	/// </summary>
	public void Jump()
	{
		if (velocityY <= 0)
		{
			velocityY = jumpSpeed;
			if (!floor && floorBuffered <= 0)
			{
				airJumpsUsed ++;
				if (airJumpsAreRelative)
				{
					velocityY += airJumpSpeed;
				}
				else
				{
					velocityY = airJumpSpeed;
				}
			}
			floor = false;
			jumpKeyBuffered = 0;
			floorBuffered = 0;
		}
	}

	public void SendInputH(float input)
	{
		inputH = input;
	}
	public void SendInputV(float input)
	{
		inputV = input;
	}
	public void SendInputHoldJump(bool input)
	{
		holdJump = input;
	}
	public void SendInputJump(bool input)
	{
		if (input)
		{
			jumpKeyBuffered = 6;
		}
		else
		{
			jumpKeyBuffered = 0;
		}
	}
	
	public bool IsJumpHeld()
	{
		return holdJump;
	}

	void Update()
	{
	}

	/// <summary>
	/// Steps toward goal by speed * fixedDeltaTime, and the clamp stops it from overshooting.
	/// </summary>
	void VelocityXApproach(float goal, float speed)
	{
		if (velocityX != goal)
		{
			if (velocityX < goal)
			{
				velocityX = Mathf.Clamp(velocityX + speed * Time.fixedDeltaTime, velocityX, goal);
			}
			else
			{
				velocityX = Mathf.Clamp(velocityX - speed * Time.fixedDeltaTime, goal, velocityX);
			}
		}
	}
 	void FixedUpdate()
	{
		//managing these bits
		lastPushedBy = null;

		//test floor
		floor = TestCollisionDown(pixelSize) && velocityY <= 0;
		
		// Floor counts only when not moving up, so the step after a jump does not treat the ground
		// as landed.
		if (floor)
		{
			floorBuffered = 6;
			airJumpsUsed = 0;
		}
		else if (floorBuffered > 0)
		{
			floorBuffered --;
		}

		if (jumpKeyBuffered > 0)
		{
			// A pending press fires on floor, during coyote steps, or with air jumps left;
			// otherwise it decays and expires after 6 steps.
			if (floor || floorBuffered > 0 || airJumps > airJumpsUsed)
			{
				Jump();
			}
			else
			{
				jumpKeyBuffered --;
			}	
		}

		if (inputH != 0)
		{
			float side = inputH < 0 ? -1 : 1;
			float accel;
			// From rest or in the same direction it accelerates; when reversing it blends the
			// rates: input 0.5 on ground gives 0.5*2 + 0.5*10 = 6.
			if (velocityX == 0 || (inputH < 0) == (velocityX < 0))
			{
				accel = Mathf.Abs(inputH) * accelZeroToMax * (floor ? 1 : accelAirMultiplier);
			}
			else
			{
				accel = (1 - Mathf.Abs(inputH)) * accelMaxToZeroPassive * (floor ? 1 : accelAirMultiplierPassive) + (Mathf.Abs(inputH)) * accelMaxToZero * (floor ? 1 : accelAirMultiplier);
			}

			if (autoFlipGraphic)
			{
				graphic.transform.localScale = new Vector3(side, graphic.transform.localScale.y, graphic.transform.localScale.z);
			}

			VelocityXApproach(side * topMoveSpeed, accel);
		}
		else
		{
			// With no input, speed decays toward zero at the passive rate.
			VelocityXApproach(0, accelMaxToZeroPassive * (floor ? 1 : accelAirMultiplierPassive));
		}

		FixedHandleMotion();
 
		if (smoothPixels)
		{
			graphic.transform.localPosition = new Vector2(subpixelX, subpixelY);
		}
	}

	void FixedHandleMotion()
	{
		// Below 0.01 the whole motion pass is skipped, gravity included.
		if (pixelSize < 0.01f)
		{
			return;
		}
 
		//gravity
		velocityY -= (velocityY > 0 && !IsJumpHeld() ? quickGravity : gravity);

		//add velocity to subpixel
		subpixelX += velocityX;
		subpixelY += velocityY;
 
		// Velocities before moving, compared later to detect a stop for bouncing.
		float vx = velocityX;
		float vy = velocityY;
		int step;

		//move in subpixel increments and revert if collision found
		step = floor ? stepUpPixels : 0;
		// Each pass moves one unit or meets a wall. On floor with steps left and nothing overhead,
		// it rises one unit and retries, so a ledge one unit high is climbed. Otherwise zeroing
		// the remainder ends the loop.
		while (subpixelX > pixelSize / 2)
		{
			if (TestCollisionRight(pixelSize))
			{
				if (step > 0)
				{
					if (!TestCollisionUp(1))
					{
						// Rises a full world unit, whatever pixelSize is.
						transform.position += Vector3.up;
						step --;
						continue;
					}
				}

				subpixelX = 0;
				velocityX = 0;
			}
			else
			{
				subpixelX -= pixelSize;
				transform.position += pixelSize * Vector3.right;
			}
		}
		// After moving sideways, height gained from steps is kept if ground is right below. If
		// not, the body drops a unit at a time until it lands or the steps run out, so it stays on
		// slopes going down.
		if (floor && stepUpPixels > 0)
		{
			while (step < stepUpPixels && !TestCollisionDown(1f))
			{
				transform.position -= Vector3.up;
				step ++;
			}
		}


		// The climb allowance is reset, so left motion gets its own steps.
		step = floor ? stepUpPixels : 0;
		while (subpixelX < -pixelSize / 2)
		{
			if (TestCollisionLeft(pixelSize))
			{
				if (step > 0)
				{
					if (!TestCollisionUp(1))
					{
						transform.position += Vector3.up;
						step --;
						continue;
					}
				}

				subpixelX = 0;
				velocityX = 0;
			}
			else
			{
				subpixelX += pixelSize;
				transform.position += pixelSize * Vector3.left;
			}
		}
		if (floor && stepUpPixels > 0)
		{
			while (step < stepUpPixels && !TestCollisionDown(1f))
			{
				transform.position -= Vector3.up;
				step ++;
			}
		}

 		// Stays 0, so blocked remainders and velocities reset to exactly zero.
 		float ySubMargin = 0;
		// At a ceiling the remainder is dropped, and velocity is kept if maintainJumpSpeed so that
		// gravity has to use it up.
		while (subpixelY > pixelSize / 2)
		{
			if (TestCollisionUp(pixelSize))
			{
				subpixelY = 0 - ySubMargin;
				if (!maintainJumpSpeed)
				{
					velocityY = 0 - ySubMargin;
				}
			}
			else
			{
				subpixelY -= pixelSize;
				transform.position += pixelSize * Vector3.up;
			}
		}
		while (subpixelY < -pixelSize / 2)
		{
			if (TestCollisionDown(pixelSize))
			{
				subpixelY = 0 - ySubMargin;
				velocityY = 0 - ySubMargin;
			}
			else
			{
				subpixelY += pixelSize;
				transform.position += pixelSize * Vector3.down;
			}
		}
 
 		//begin squish fix
		if (stepUpPixels == 0 && velocityX != 0)
		{
			// After vertical moves, a wall now beside the body on the side of a leftover remainder
			// stops horizontal motion.
			if (velocityX < 0 && subpixelX < 0)
			{
				if (TestCollisionLeft(pixelSize))
				{
					subpixelX = 0;
					velocityX = 0;
				}
			}
			if (velocityX > 0 && subpixelX > 0)
			{
				if (TestCollisionRight(pixelSize))
				{
					subpixelX = 0;
					velocityX = 0;
				}
			}
		}

		//check force floor on top of passive body
		if (velocityY != 0)
		{
			if (velocityY < 0)
			{
				// A surface within half a unit stops a leftover remainder that is too small to
				// trigger the per-unit loops above.
				if (subpixelY < 0)
				{
					if (TestCollisionDown(pixelSize / 2))
					{
						subpixelY = 0;
						velocityY = 0;
					}
				}
			}
			if (velocityY > 0)
			{
				if (subpixelY > 0)
				{
					if (TestCollisionUp(pixelSize / 2))
					{
						subpixelY = 0;
						if (!maintainJumpSpeed)
						{
							velocityY = 0;
						}
					}
				}
			}
		}
		//end squish fix

		//bouncing
		//other bounciness done in other script
		if ((floor && canBounceOnGround) || (!floor && canBounceInAir))
		{
			//bounce clean
			if (velocityX != vx)
			{
				// A changed velocity means something stopped it, so the pre-move value is
				// reflected: vx 3 with bounceX 0.5 becomes -1.5.
				if (bounceX > 0)
				{
					velocityX = vx * -bounceX;
				}
			}
			if (velocityY != vy)
			{
				if (bounceY > 0)
				{
					velocityY = vy * -bounceY;
				}
			}
		}
		
		//fall out of map
		if (transform.position.y < -1000)
		{
			// A body below y -1000 is deactivated, which stops its FixedUpdate.
			gameObject.SetActive(false);
		}
		//end safety
	}
}
