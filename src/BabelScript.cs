/*
 * Rotates the whole level around the player, driven by keyboard axes and mouse drags. It also runs
 * a rewind on death, an eased tween back to the home angle after a fall, and a black-screen
 * transition between levels. Update turns input and the player's PlayerAnimator state into
 * rotationVelocity, which FixedUpdate clamps, applies and damps. While victoryAnimating holds,
 * UpdateVictoryAnimation takes over, driving a progress value up to 1. Levels are children of
 * levelsFolder named by their number and are switched by activation. Start sets progress just
 * below zero, so startingLevel loads through that same transition.
 */
using UnityEngine;
using System.Collections.Generic;

public class BabelScript : MonoBehaviour {

	/// <summary>
	/// Set in Awake; the static IsPlayerEnabled reads the player through it.
	/// </summary>
	private static BabelScript babelInstance;

	private GameObject player;
	private List<GameObject> blocks;

	private const int htilesize = 16;
	private const int wtilesize = 8;

	public int startingLevel;
	
	/// <summary>
	/// World rotation and player position as of the end of the last Update, restored by the death
	/// branch to undo the frame that killed the player.
	/// </summary>
	private Quaternion previousRotation = Quaternion.identity;
	private Vector3 previousPlayerPosition = Vector3.zero;
	private Vector3 lastMouse;
	private Vector3 lastMouseRMB;

	/// <summary>
	/// Set on the first frame of a death or fall and cleared only by the alive branch, so the death
	/// handling runs once per death; it also keeps FixedUpdate turning, with
	/// rotationDampingAfterDeath, even below the minimum speed.
	/// </summary>
	private bool deadFlip = false;

	/// <summary>
	/// Half-second window after a death; deathRepetitions returns to 0 only once the player has
	/// stayed alive that long, so quick repeated deaths bounce back more weakly.
	/// </summary>
	private float diedInTheLastSecond;
	private int deathRepetitions;

	private float resetProgress;
	private float resetSpeed;
	private Quaternion resetStartingQuaternion;

	private Quaternion homeRot;
	private Vector3 playerHomePos;
	private Vector3 camHomePos;
	private float camHomeSize;
	private int currentLevel;

	private Vector3 camPositionGame = new Vector3(0, 0, -250);
	private Vector3 camPositionBlackScreen = new Vector3(10000, 0, -250);

	public float yawPerSecond = 15;
	public float pitchPerSecond = 15;
	public float rollPerSecond = 15;
	public float yawPerMousePixel = 0.3f;
	public float pitchPerMousePixel = -0.3f;
	public float rollPerMouseDegree = 0.3f;
	/// <summary>
	/// Degrees per 1/60 s about x, y and z; FixedUpdate scales by rotationVelocityMultiplierFPS and
	/// fixedDeltaTime, so a value of 1 turns 1.2 degrees over a 0.02 s step.
	/// </summary>
	private Vector3 rotationVelocity;
	private float rotationVelocityMultiplierFPS = 60;
	public float rotationMaximum = 15;
	public float rotationDamping = 0.01f;
	public float rotationDampingAfterDeath = 0.01f;
	public float rotationVelocityMinimum = 0.05f;

	private bool victoryAnimating = false;
	private float victoryAnimationProgress;
	public float victoryAnimationSpeed = 1;

	public static bool IsPlayerEnabled() {
		return babelInstance.player.GetComponent<PlayerAnimator>().enabled;
	}

	private Quaternion lastClick = Quaternion.identity;

	/// <summary>
	/// If no child carries the next number, the current level is reactivated and currentLevel
	/// stays, so the last level repeats.
	/// </summary>
	private void NextLevel() {
		UnloadLevel(currentLevel);
		if (LoadLevel(currentLevel + 1)) {
			print(currentLevel + 1);
			print("successfully loaded!");
			currentLevel++;
		} else {
			print("failed to load.");
			LoadLevel(currentLevel);
		}
	}

	private void UnloadAllLevels() {
		foreach (Transform child in transform.Find("levelsFolder")) {
			child.gameObject.SetActive(false);
		}
	}

	private void UnloadLevel(int level) {
		Transform child = transform.Find("levelsFolder").Find(level.ToString());
		if (child != null) {
			child.gameObject.SetActive(false);
			player.SetActive(false);
		}
	}

	/// <summary>
	/// Returns false when no child has that name. Otherwise it places the ambience speaker 200
	/// units behind the itemstar's facing, or turns the speaker off when there is no itemstar. It
	/// takes the home pose from the hidden playerstart marker, or falls back to (0, 12, 0) with no
	/// rotation.
	/// </summary>
	private bool LoadLevel(int level) {
		Transform child = transform.Find("levelsFolder").Find(level.ToString());
		if (child == null) {
			return false;
		} else {
			Transform itemstar = child.Find("itemstar");
			AudioSource background = MotherOfSounds.SoundmakerGetAudioSource("ambience", "layerspeaker#7");
			if (itemstar == null) {
				background.enabled = false;
			} else {
				background.enabled = true;
				background.transform.position = itemstar.forward * -200;
			}
			child.gameObject.SetActive(true);

			Transform playerstart = child.Find("playerstart");
			if (playerstart != null) {
				playerstart.gameObject.SetActive(false);
				playerHomePos = playerstart.transform.localPosition;
				homeRot = playerstart.transform.localRotation;
			} else {
				playerHomePos = new Vector3(0, 12, 0);
				homeRot = Quaternion.identity;
			}

			return true;
		}
	}

	/// <summary>
	/// Setting lastClick keeps the next Update from treating the jump to homeRot as a turn worth a
	/// tick. Resetting both mouse positions keeps a held drag from adding a stale delta.
	/// </summary>
	public void ResetPlayer() {
		PlayerAnimator pa = player.GetComponent<PlayerAnimator>();
		transform.rotation = lastClick = homeRot;
		pa.transform.localPosition = playerHomePos;
		player.transform.localPosition = playerHomePos;
		pa.Enable();
		pa.SetDead(false);
		pa.winner = false;
		player.SetActive(true);
		Debug.Log(playerHomePos);
		lastMouse = lastMouseRMB = Input.mousePosition;
		MotherOfSounds.SoundmakerFadeInAll("ambience");
	}

	void Awake () {
		babelInstance = this;
		player = transform.Find("player").gameObject;
		playerHomePos = player.transform.localPosition;
		blocks = new List<GameObject>();
		blocks.Add(transform.Find("bloc").gameObject);
		camHomePos = Camera.main.transform.position;
		camHomeSize = Camera.main.orthographicSize;
	}
	
	void Start () {
		blocks[0].SetActive(false);
		UnloadAllLevels();

		// One below, because the transition goes through NextLevel, which loads currentLevel + 1.
		currentLevel = startingLevel - 1;

		victoryAnimating = true;
		// Just under zero, so the spin and black-screen steps are skipped and the level loads as
		// soon as progress reaches 0.
		victoryAnimationProgress = -0.01f;

		MotherOfSounds.SoundmakerSilenceAll("ambience");
		MotherOfSounds.SoundmakerPlayAll("ambience");

		Camera.main.transform.position = camPositionBlackScreen;
	}

	/// <summary>
	/// Leaving a level runs progress from -1.5 to 0, and entering runs it from 0 to 1. From -1.5 to
	/// -1 the spin fades in (factor 0 at -1.5, 0.5 at -1.25), then stays full until -0.5. At -0.5
	/// the camera jumps to the black position, at 0 the next level loads, at 0.5 the camera
	/// returns, and at 1 control is handed back.
	/// </summary>
	private void UpdateVictoryAnimation() {
		MotherOfSounds.SoundmakerSilenceAll("ambience");

		PlayerAnimator pa = player.GetComponent<PlayerAnimator>();
		
		if (pa.enabled) {
			pa.Disable();
		}
		if (victoryAnimationProgress < 0) { // transitioning away
			bool justTurnedBlack = victoryAnimationProgress < -0.5f;
			victoryAnimationProgress += victoryAnimationSpeed * Time.deltaTime;
			if (justTurnedBlack) {
				float factor = victoryAnimationProgress > -1 ? 1 : Mathf.InverseLerp(-1.5f, -1, victoryAnimationProgress);
                transform.rotation = 
                    Quaternion.AngleAxis(rotationVelocity.x * factor * rotationVelocityMultiplierFPS * Time.deltaTime, Vector3.up)
                     * Quaternion.AngleAxis(rotationVelocity.y * factor * rotationVelocityMultiplierFPS * Time.deltaTime, Vector3.right)
                     * Quaternion.AngleAxis(rotationVelocity.z * factor * rotationVelocityMultiplierFPS * Time.deltaTime, Vector3.forward)
                     * transform.rotation;
				// Fires once, on the frame progress crosses -0.5, because justTurnedBlack was read
				// before the increment.
				if (victoryAnimationProgress >= -0.5f) { // just turned black
					Camera.main.transform.position = camPositionBlackScreen;
					MotherOfSounds.PlayAudioSource("click2");
					MotherOfSounds.SoundmakerSilenceAll("ambience");
				}
			}
			if (victoryAnimationProgress >= 0) {
				NextLevel();
				ResetPlayer();
				player.transform.localPosition = playerHomePos;
				player.transform.localRotation = homeRot;
				// ResetPlayer re-enabled the player, so it is disabled again until progress
				// reaches 1.
				pa.Disable();
			}
		} else { // transitioning backinto a level
			bool justTurnedWhite = victoryAnimationProgress < 0.5f;
			victoryAnimationProgress += victoryAnimationSpeed * Time.deltaTime;
			if (justTurnedWhite && victoryAnimationProgress >= 0.5f) { // just turned white
				Camera.main.transform.position = camPositionGame;
				MotherOfSounds.PlayAudioSource("click1");
			}
			if (victoryAnimationProgress >= 1) {
				ResetPlayer();
				victoryAnimating = false;
			}
		}
	}

	void Update() {
		PlayerAnimator pa = player.GetComponent<PlayerAnimator>();

		if (pa.winner) {
			MotherOfSounds.PlayAudioSource("victory");
			pa.winner = false;
			victoryAnimating = true;
			victoryAnimationProgress = -1.5f;

			MotherOfSounds.SoundmakerFadeOutAll("ambience");

			// A random spin capped at length 2, which the leaving phase applies to tumble the
			// level away.
			rotationVelocity = Vector3.ClampMagnitude(new Vector3(Random.Range(-100, 100), Random.Range(-100, 100), Random.Range(-10, 10)), 2);
		}
	
		if (victoryAnimating) { // victory 
			victoryAnimating = true;
			UpdateVictoryAnimation();
			return;
		} else {
			player.transform.rotation = Quaternion.identity;

			// Taken when the player is disabled or has dropped more than 24 pixels below the
			// screen bottom. The first such frame disables the player, so later frames keep
			// landing here until the world is back at homeRot.
			if (!pa.enabled || Camera.main.WorldToScreenPoint(player.transform.position).y < -24) {
				Camera.main.transform.position = camPositionGame;
				Camera.main.orthographicSize = camHomeSize;

				float angle = Quaternion.Angle(transform.rotation, homeRot);
				if (pa.enabled) {
					deadFlip = true;
					if (angle >= 1) {
						resetProgress = 0;
						// The tween lasts angle / 40 seconds; for example 120 degrees takes 3 s.
						resetSpeed = 40 / angle;
						resetStartingQuaternion = transform.rotation;
					}
					MotherOfSounds.PlayAudioSource("fall2death");
					pa.DisableDead();
				}
				
				player.transform.localPosition = playerHomePos;
				player.transform.localRotation = homeRot;

				// Within a quarter degree the world snaps home and the player is revived.
				if (angle < 0.25f) {
					rotationVelocity = Vector3.zero;
					transform.rotation = homeRot;
					ResetPlayer();
					MotherOfSounds.PlayAudioSource("click3");
				} else {
					resetProgress += Time.deltaTime * resetSpeed;
					// Cosine eases from 1 to -1; raising to 0.9 keeps the sign and slightly
					// sharpens the ends, and (1 - eased) / 2 maps to a 0..1 lerp factor.
					float eased = Mathf.Cos(resetProgress * Mathf.PI);
					if (eased < 0) {
						eased = -Mathf.Pow(Mathf.Abs(eased), 0.9f);
					} else {
						eased = Mathf.Pow(eased, 0.9f);
					}
					transform.rotation = Quaternion.Lerp(resetStartingQuaternion, homeRot, (1 - eased) / 2);
				}
			} else if (pa.IsDead()) { // death
				// Runs once per death, bouncing the spin back reversed. For repetition n the
				// factor is -(2 - n * 0.25): the first death gives -1.75 and the fifth -0.75; six
				// or more give -0.5.
				if (!deadFlip) {
					deadFlip = true;
					diedInTheLastSecond = 0.5f;
					deathRepetitions++;
					transform.rotation = previousRotation;
					player.transform.position = previousPlayerPosition;
					if (deathRepetitions < 6) {
						rotationVelocity *= -(2 - deathRepetitions * 0.25f);	
					} else {
						rotationVelocity *= -0.5f;
					}
					if (pa.HasBeenDeadFor() < 0.5f) {
						MotherOfSounds.PlaySoundmaker("cant");
					}
				}
				// After 1 s dead the spin stops; after 2.1 s any key revives the player.
				if (pa.HasBeenDeadFor() >= 1) {
					rotationVelocity = Vector3.zero;
				}
				if (pa.HasBeenDeadFor() > 2.1f && Input.anyKeyDown) {
					ResetPlayer();
				}
			} else { // alive
				if (diedInTheLastSecond > 0) {
					diedInTheLastSecond -= Time.deltaTime;
				} else {
					deathRepetitions = 0;
				}
				if (Camera.main.transform.position != camHomePos) {
					if ((Camera.main.transform.position - camHomePos).sqrMagnitude < 0.1f) {
						Camera.main.transform.position = camHomePos;
					} else {
	                     // Frame-rate independent smoothing: about 0.1^(30*dt) of the gap is
	                     // left each frame.
	                     float gapLeft = Mathf.Pow(0.1f, 30 * Time.deltaTime);
	                     if (gapLeft < 1) {
	                             Camera.main.transform.position = Camera.main.transform.position * gapLeft + (1 - gapLeft) * camHomePos;
	                     }
	                 }
				}
				if (Camera.main.orthographicSize != camHomeSize) {
					if (Mathf.Abs(Camera.main.orthographicSize - camHomeSize) < 0.1f) {
						Camera.main.orthographicSize = camHomeSize;
					} else {
	                     // At 60 fps gapLeft is 0.1^0.5, about 0.32; at 30 fps it is 0.1. A zero
	                     // deltaTime gives 1, so the step is skipped.
	                     float gapLeft = Mathf.Pow(0.1f, 30 * Time.deltaTime);
	                     if (gapLeft < 1) {
	                             Camera.main.orthographicSize = Camera.main.orthographicSize * gapLeft + (1 - gapLeft) * camHomeSize;
	                     }
	                 }
				}
				deadFlip = false;
				rotationVelocity += Input.GetAxisRaw("Pitch Axis") * pitchPerSecond * Time.deltaTime * -Vector3.right;
				rotationVelocity += Input.GetAxisRaw("Yaw Axis") * yawPerSecond * Time.deltaTime * -Vector3.up;
				rotationVelocity += Input.GetAxisRaw("Roll Axis") * rollPerSecond * Time.deltaTime * (Vector3.forward	);
				// Left drag adds each frame's pixel delta, vertical to pitch and horizontal to
				// yaw; lastMouse is reset on press, so the first frame adds nothing.
				if (Input.GetMouseButton(0)) {
					if (Input.GetMouseButtonDown(0)) {
						lastMouse = Input.mousePosition;
					}
					Vector3 mouse = Input.mousePosition;
					rotationVelocity += new Vector3( pitchPerMousePixel * (mouse.y - lastMouse.y), yawPerMousePixel * (mouse.x - lastMouse.x));
					lastMouse = mouse;
				}
				// Right drag rolls by the unsigned angle swept around the screen centre, with the
				// sign taken from the z of the cross product of the old and new offsets.
				if (Input.GetMouseButton(1)) {
					if (Input.GetMouseButtonDown(1)) {
						lastMouseRMB = Input.mousePosition;
					}
					Vector3 mouse = Input.mousePosition;
					Vector3 center = new Vector3(Screen.width / 2, Screen.height / 2);
					Vector3 lastPoint = lastMouseRMB - center;
					Vector3 newPoint = mouse - center;
					bool ccw = Vector3.Cross(lastPoint, newPoint).z < 0;
					rotationVelocity += Vector3.forward * rollPerMouseDegree * Vector3.Angle(lastPoint, newPoint) * (ccw ? -1: 1);
					lastMouseRMB = mouse;
				}
			}
		}
		previousRotation = transform.rotation;
		previousPlayerPosition = player.transform.position;
		// Ticks every 8 degrees of world turn, pitched up with spin speed: a speed of 2 gives 0.32
		// + 0.4 = 0.72.
		if (Quaternion.Angle(transform.rotation, lastClick) > 8) {
			lastClick = transform.rotation;
			AudioSource a = MotherOfSounds.GetAudioSource("click3");
			a.pitch = 0.32f + rotationVelocity.magnitude / 5;
			a.Play();
		}
	}
	void FixedUpdate() {
		if (!victoryAnimating) {
			// The squared speed is compared directly, so the default 0.05 stops rotation below a
			// speed of about 0.22.
			if (rotationVelocity.sqrMagnitude >= rotationVelocityMinimum || deadFlip) {
				float xDist = Mathf.Abs(player.transform.position.x);
				float yDist = Mathf.Abs(player.transform.position.y);
				float zDist = Mathf.Abs(player.transform.position.z);
				// Each limit shrinks with the player's distance d from that axis: at 150 units it
				// is half of rotationMaximum (7.5 with the default 15). Since d * 150 / (150 + d)
				// stays below 150, the player's sweep speed never exceeds what 150 units at full
				// rate would give.
				float maxPitch = rotationMaximum * 150 / (150 + Mathf.Max(yDist, zDist));
				float maxYaw = rotationMaximum * 150 / (150 + Mathf.Max(xDist, zDist));
				float maxRoll = rotationMaximum * 150 / (150 + Mathf.Max(yDist, xDist));
				rotationVelocity = new Vector3(
					Mathf.Clamp(rotationVelocity.x, -maxPitch, maxPitch),
					Mathf.Clamp(rotationVelocity.y, -maxYaw, maxYaw),
					Mathf.Clamp(rotationVelocity.z, -maxRoll, maxRoll)
					);
				transform.rotation = 
					Quaternion.Euler(rotationVelocity * rotationVelocityMultiplierFPS * Time.fixedDeltaTime) * transform.rotation;
				if (deadFlip) {
					// Damping is per second, since the factor is raised to the step length: with
					// 0.01 the speed falls to 1% after one second whatever the fixed step.
					rotationVelocity *= Mathf.Pow(rotationDampingAfterDeath, Time.fixedDeltaTime);
				} else {
					rotationVelocity *= Mathf.Pow(rotationDamping, Time.fixedDeltaTime);
				}
			}
		}
	}
}
