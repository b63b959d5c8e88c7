/*
 * Drives the player on top of CleanMover. It reads HQ controls and forwards them as mover input,
 * chooses idle, walk, jump and death sprites, and plays jump, footstep and landing sounds. Falling
 * faster than maxFallSpeed sets fallingTooFast and flips the graphic upside down, and reaching the
 * floor in that state kills the player. FixedUpdate pushes the player out of solid overlaps or
 * kills them, kills them on KillBlock, and claims victory on a collectable Star. While dead,
 * Update shakes and then hides the graphic and zooms the main camera twice. Unless the death came
 * from falling, it revives the player once their box is clear of solid and kill blocks.
 */
using UnityEngine;

public class PlayerAnimator : MonoBehaviour {
	
	private CleanMover cleanmover;
	private GameObject graphic;
	private GameObject[] graphicsForScreenwrap;
	private SpriteRenderer spriter;
	public Sprite[] sprites;

	public float maxFallSpeed = 8.0f;
	
	/// <summary>
	/// lastVelocityY spots the start of a jump, and rememberFalling holds the most negative
	/// vertical velocity since the last landing.
	/// </summary>
	private float lastVelocityY, rememberFalling;

	/// <summary>
	/// Indices into sprites, stepped through by the fractional frame position anim.
	/// </summary>
	public int[] walkanim = new int[] { 1, 2, 3, 4 };
	private float anim, animspeed;
	/// <summary>
	/// Counted down once per FixedUpdate, and while it is positive, jump presses are ignored.
	/// </summary>
	private int jumpLockFrames;

	/// <summary>
	/// Counted down only by living Update frames, and each such frame shows sprite 4 instead of the
	/// normal choice.
	/// </summary>
	private int mustDrawSkullFrames;
	
	private bool dead;
	/// <summary>
	/// Seconds spent dead while dead. While alive it also acts as a fall timer, rising during a
	/// too-fast fall and decaying at half speed otherwise.
	/// </summary>
	private float deadFor;
	/// <summary>
	/// Number of camera zooms done for the current death, from 0 to 2.
	/// </summary>
	private int lastDeadZoom;
	private bool fallingTooFast;

	/// <summary>
	/// Set when the player could not be pushed out of a solid, which skips the shaking phase.
	/// </summary>
	private bool instaSkull;

	public bool winner;

	/// <summary>
	/// Also cancels any jump already sent to the mover.
	/// </summary>
	public void LockJump(int frames) {
		this.jumpLockFrames = frames;
		cleanmover.SendInputJump(false);
	}

	public bool IsDead() {
		return this.dead;
	}

	/// <summary>
	/// True only once a too-fast fall has reached the floor.
	/// </summary>
	public bool FellTooFast() {
		return this.fallingTooFast && this.cleanmover.GetFloor();
	}
	public bool IsFallingTooFast() {
		return this.fallingTooFast;
	}

	public float HasBeenDeadFor() {
		return this.deadFor;
	}
	
	/// <summary>
	/// Killing reverses the velocity at half size and disables the mover. Reviving zeroes the
	/// velocity, clears the fall flag, drops the player onto the ground, fades the ambience back in
	/// and locks jumping for 2 fixed frames. In both cases the remembered fall is forgotten, so no
	/// landing sound plays.
	/// </summary>
	public void SetDead(bool dead) {

		this.rememberFalling = 0.0f;

		if (dead) {
			cleanmover.SetVelocityX(cleanmover.GetVelocityX() * -0.5f);
			cleanmover.SetVelocityY(cleanmover.GetVelocityY() * -0.5f);
			this.dead = true;
			this.mustDrawSkullFrames = UnityEngine.Random.Range(2, 3);
			this.spriter.sprite = this.sprites[4];
			cleanmover.enabled = false;
		}
		else {
			cleanmover.SetVelocityX(0.0f);
			cleanmover.SetVelocityY(0.0f);
			this.fallingTooFast = false;
			if (this.dead) {
				this.spriter.sprite = this.sprites[0];
			}
			this.dead = false;
			// Lowers the player one unit at a time, at most 16 units, stopping as soon as ground
			// lies within 1 unit below.
			for (int frames = 0; frames < 16; ++frames) {
				if (cleanmover.TestCollisionDown(1.0f)) {
					break;
				}
				this.transform.position -= Vector3.up;
			}
			MotherOfSounds.SoundmakerFadeInAll("ambience");
			cleanmover.enabled = true;
			this.deadFor = 0;
			this.lastDeadZoom = 0;
			// Setting anim just below walkanim.Length makes the first walking step wrap to index
			// 0, which counts as a frame change.
			this.anim = this.walkanim.Length - 0.1f;
			LockJump(2);
			instaSkull = false;
		}
		// The graphic is upside down exactly while fallingTooFast is set, so a fall death keeps it
		// flipped.
		this.graphic.transform.localScale = new Vector3(this.graphic.transform.localScale.x, this.fallingTooFast ? -1 : 1, 1);
	}
	
	public void Enable() {
		base.enabled = true;
		cleanmover.enabled = true;
		this.spriter.sortingOrder = 10;
		this.graphic.transform.localPosition = Vector3.zero;
		this.spriter.sprite = this.sprites[0];
	}
	
	public void DisableDead() {
		base.enabled = false;
		cleanmover.enabled = false;
		this.spriter.sprite = this.sprites[0];
		cleanmover.SetFloor(true);
		this.spriter.sortingOrder = 0;
		this.graphic.transform.localScale = new Vector3(graphic.transform.localScale.x, 1, 1);
	}
	
	/// <summary>
	/// The standing sprite and the floor flag are set only when ground is within 1 unit below.
	/// </summary>
	public void Disable() {
		base.enabled = false;
		cleanmover.enabled = false;
		if (cleanmover.TestCollisionDown(1.0f)) {
			this.spriter.sprite = this.sprites[0];
			cleanmover.SetFloor(true);
		}
		this.spriter.sortingOrder = 0;
	}
	
	public void ClaimVictory() {
		winner = true;
		Disable();
	}
	
	void Awake() {
		this.cleanmover = GetComponent<CleanMover>();
		this.graphic = this.transform.Find("graphic").gameObject;
		this.spriter = this.graphic.GetComponent<SpriteRenderer>();
	}
	
	/// <summary>
	/// Three inactive copies of the graphic are made as children, each named with its index.
	/// </summary>
	void Start () {
		this.spriter.sprite = this.sprites[0];
		this.anim = 0;
		this.animspeed = 8.0f;
		if (this.graphic != null) {
			this.graphicsForScreenwrap = new GameObject[3];
			for (int screenwrapIndex = 0; screenwrapIndex < 3; ++screenwrapIndex) {
				this.graphicsForScreenwrap[screenwrapIndex] = Instantiate(this.graphic);
				this.graphicsForScreenwrap[screenwrapIndex].transform.parent = this.transform;
				this.graphicsForScreenwrap[screenwrapIndex].name = "graphic (wrap " + screenwrapIndex + ")";
				this.graphicsForScreenwrap[screenwrapIndex].SetActive(false);
			}
		}
		// Runs the full revive setup, so the player starts on the ground with no velocity.
		SetDead(false);
	}
	
	void Update() {

		if (IsDead()) {
			
			// For the first second of a death the graphic jitters by up to one unit in x and y and
			// shows sprite 3. After that, or at once with instaSkull, it shows the skull sprite 4.
			if (instaSkull || this.deadFor >= 1.0f) {
				if (this.deadFor >= 1.0f) {
					this.graphic.transform.position = this.transform.position + Vector3.forward * 200.0f;//setting player graphic outside camera-range after first death.
				}
				this.spriter.sprite = this.sprites[4];
			}
			else {
				this.graphic.transform.localPosition = new Vector3(Mathf.RoundToInt(Random.value * 2 - 1), Mathf.RoundToInt(Random.value * 2 - 1));
				this.spriter.sprite = this.sprites[3];
			}
			this.deadFor += Time.deltaTime;

			// Fires as deadFor passes 1 s and then 2 s. Each time it centres the camera on the
			// player, divides orthographicSize by 3 (9 times closer after both), plays "dead1" or
			// "dead2" and silences the ambience.
			if (this.lastDeadZoom < 2 && this.deadFor > this.lastDeadZoom + 1) {
				Camera.main.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, Camera.main.transform.position.z);
				Camera.main.orthographicSize = Camera.main.orthographicSize / 3.0f;
				++this.lastDeadZoom;
				MotherOfSounds.PlayAudioSource("dead" + this.lastDeadZoom);
				MotherOfSounds.SoundmakerSilenceAll("ambience");
			}
			// A fall death never revives here, because fallingTooFast stays set until
			// SetDead(false) runs.
			if (!fallingTooFast && !cleanmover.TestCollision(3, -4, 3, LayerMask.GetMask("KillBlock")) &&
			    !cleanmover.TestCollision(3, -4, 3, LayerMask.GetMask("Solid"))) {
				SetDead(false);
			}

			return;
		}

		this.graphic.transform.localPosition = Vector3.zero;

		// Half a second of too-fast falling pushes deadFor to 0.99, so a death on landing passes
		// 1.0 within 0.01 s and skips straight to the skull.
		if (fallingTooFast) {
			deadFor += Time.deltaTime;
			if (deadFor >= 0.5f) {
				deadFor = 0.99f;
			}
		}
		else {
			deadFor -= Time.deltaTime / 2.0f;
			if (deadFor < 0.0f) {
				deadFor = 0.0f;
			}
		}



		// A landing during a too-fast fall kills the player. The player's z is then snapped to the
		// floor block below whose z is nearest their own.
		if (cleanmover.GetFloor()) {
			if (fallingTooFast) {
				cleanmover.SetVelocityX(0.0f);
				cleanmover.SetVelocityY(0.0f);
				SetDead(true);
			}

			cleanmover.StartCollectingCollisions();
			cleanmover.TestCollisionDown(1.0f);
			bool seenBlock = false;
			float closestZ = transform.position.z;
			foreach (GameObject floorBlock in cleanmover.StopCollectingCollisions()) {
				if (!seenBlock) {
					closestZ = floorBlock.transform.position.z;
					seenBlock = true;
				}
				else if (Mathf.Abs(floorBlock.transform.position.z - transform.position.z) < 
				         Mathf.Abs(closestZ - transform.position.z)) {
					closestZ = floorBlock.transform.position.z;
				}
			}
			if (seenBlock) {
				transform.position = new Vector3(transform.position.x, transform.position.y, closestZ);
			}
		} else {
			// A negative maxFallSpeed turns the too-fast check off.
			if (!fallingTooFast && maxFallSpeed >= 0.0f && cleanmover.GetVelocityY() < -maxFallSpeed) {
				fallingTooFast = true;
				graphic.transform.localScale = new Vector3(graphic.transform.localScale.x, -1, 1);
			}
		}
		
		
		float playerInputRightMinusLeft = Mathf.Clamp(HQ.controls.playerRight.GetAxis() - HQ.controls.playerLeft.GetAxis(), -1, 1);

		cleanmover.SendInputH(playerInputRightMinusLeft);
		
		if (playerInputRightMinusLeft != 0) {
			// Faces the graphic toward the input direction and keeps its vertical flip.
			graphic.transform.localScale = new Vector3(playerInputRightMinusLeft < 0 ? -1 : 1, graphic.transform.localScale.y, 1);
		}
		
		cleanmover.SendInputV(Mathf.Clamp(HQ.controls.playerRight.GetAxis() - HQ.controls.playerLeft.GetAxis(), -1, 1));
		cleanmover.SendInputHoldJump(HQ.controls.playerUp.IsHeld());
		// A jump is sent only on the press frame and only when no lock is active.
		if (HQ.controls.playerUp.IsDown() && jumpLockFrames <= 0) {
			cleanmover.SendInputJump(true);
		}


		float velocityY = cleanmover.GetVelocityY();
		// A jump is taken to start when vertical velocity rose this frame and is above half of
		// jumpSpeed, and the pitch is randomised between 1.75 and 2.0.
		if (velocityY > this.lastVelocityY && velocityY > cleanmover.jumpSpeed / 2) {
			AudioSource jumpingSound = MotherOfSounds.GetAudioSource("jumping");
			jumpingSound.pitch = UnityEngine.Random.value * 0.25f + 1.75f;
			jumpingSound.Play();
			MotherOfSounds.PlaySoundmaker("footstep");
		}
		this.lastVelocityY = velocityY;
		
		// On landing or moving upward after a fall, the landing volume is 1 - 1 / peak fall speed.
		// A peak of -4 gives a volume of 0.75.
		if (cleanmover.GetVelocityY() < this.rememberFalling) {
			this.rememberFalling = cleanmover.GetVelocityY();
		}
		else if (cleanmover.GetFloor() || cleanmover.GetVelocityY() > 0) {
			if (this.rememberFalling < 0) {
				AudioSource landingSound = MotherOfSounds.GetAudioSource("landing");
				float volumeDrop = 1.0f / (-this.rememberFalling);
				landingSound.volume = 1f - volumeDrop;
				landingSound.Play();
				this.rememberFalling = 0;
			}
		}
		
		if (this.mustDrawSkullFrames > 0) {
			this.spriter.sprite = this.sprites[4];
			--this.mustDrawSkullFrames;
		} else {
			// In the air while rising, or once the floor buffer has run out, the jump sprite shows
			// and anim resets to 1.
			if (!cleanmover.GetFloor() && (cleanmover.GetVelocityY() > 0 || cleanmover.GetFloorBuffer() <= 0)) {
				this.anim = 1;
				this.spriter.sprite = this.sprites[3];
			}
			
			if (cleanmover.GetFloor()) {
				if (cleanmover.GetVelocityX() != 0 || Mathf.Clamp(HQ.controls.playerRight.GetAxis() - HQ.controls.playerLeft.GetAxis(), -1, 1) != 0) {
					int previousAnim = Mathf.FloorToInt(this.anim); //contrived but might be useful for frame specific animations.
					// At animspeed 8 with 4 walk frames, anim advances 8 frames per second and
					// loops every 0.5 s.
					this.anim = (this.anim + Time.deltaTime * this.animspeed) % this.walkanim.Length;
					int flooredAnim = Mathf.FloorToInt(this.anim);
					this.spriter.sprite = this.sprites[this.walkanim[flooredAnim]];
					// A footstep plays when the walk cycle enters a frame that uses sprite 0.
					if (flooredAnim != previousAnim && this.walkanim[flooredAnim] == 0) {
						MotherOfSounds.PlaySoundmaker("footstep");
					}
				} else {
					this.spriter.sprite = this.sprites[0];
				}
			}
		}
	}

	void FixedUpdate() {

		// Jump lock counts fixed steps rather than rendered frames.
		if (this.jumpLockFrames > 0) {
			--this.jumpLockFrames;
		}
		
		if (this.fallingTooFast) {
			return;
		}

		// The box test at (3, -4, 3) finds any overlap with the listed layer, and the objects hit
		// are gathered for the Star check.
		this.cleanmover.StartCollectingCollisions();
		if (this.cleanmover.TestCollision(3, -4, 3, LayerMask.GetMask("Solid"))) {
			// Each side in turn tries the smallest shift that clears it. Upward tries up to
			// stepUpPixels units, and left, right and down try up to 3 units each.
			if (cleanmover.TestCollisionUp(-4)) {
				for (int incrimentingY = 1; incrimentingY <= cleanmover.stepUpPixels; ++incrimentingY) {
					if (!cleanmover.TestCollisionUp(-4 + incrimentingY)) {
						transform.position += Vector3.up * incrimentingY;
						break;
					}
				}
			}
			if (cleanmover.TestCollisionLeft(-5)) {
				for (int incrimentingX = 1; incrimentingX <= 3; ++incrimentingX) {
					if (!cleanmover.TestCollisionLeft((-4) + incrimentingX)) {
						transform.position -= Vector3.right * incrimentingX;
						break;
					}
				}
			}
			if (cleanmover.TestCollisionRight(-5)) {
				for (int incrimentingX = 1; incrimentingX <= 3; ++incrimentingX) {
					if (!cleanmover.TestCollisionRight((-4) + incrimentingX)) {
						transform.position += Vector3.right * incrimentingX;
						break;
					}
				}
			}
			if (cleanmover.TestCollisionDown(-4)) {
				for (int incrimentingY = 1; incrimentingY <= 3; ++incrimentingY) {
					if (!cleanmover.TestCollisionDown(-4 + incrimentingY)) {
						transform.position -= Vector3.up * incrimentingY;
						break;
					}
				}
			}
			// If the player still overlaps after every shift, they die at once with the skull.
			if (this.cleanmover.TestCollision(3, -4, 3, LayerMask.GetMask("Solid"))) {
				this.SetDead(true);
				this.instaSkull = true;
			}
		}
		else if (this.cleanmover.TestCollision(3, -4, 3, LayerMask.GetMask("KillBlock"))) {

			this.SetDead(true);
		} else if (!fallingTooFast && this.cleanmover.TestCollision(3, -4, 3, LayerMask.GetMask("Star"))) {
			// Victory needs a touched Star whose StarScript reports it collectable, so every
			// object on the Star layer must carry that component.
			foreach(GameObject item in this.cleanmover.StopCollectingCollisions()) {
				if (item.GetComponent<StarScript>().GetCanCollect()) {
					ClaimVictory();
					break;
				}
			}
		}
		// Ends the collection started above on every branch.
		this.cleanmover.StopCollectingCollisions();
	}
}
