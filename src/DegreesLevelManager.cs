/*
 * Keeps a ring of level scenes mounted on a rotating world, spawning copies of the two levels
 * facing the camera and destroying the rest as the world turns. Each child of this object is a
 * template, hidden in Awake and tagged with its index; a level's face is its index modulo 4, and
 * its copy is turned a quarter turn per face to sit on that side of the world. Update reads the
 * world rotation each frame, steps levelIndex forward or back by one, and swaps copies in or out,
 * running enter and spawn hooks and regathering renderers when anything changed. A checkpoint
 * stores a level index, world rotation and player position, which jumping or rotating back
 * restores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
public class DegreesLevelManager : MonoBehaviour {

	public static DegreesLevelManager ins;

	public DegreesWorldRotator world;
	public SortingManager sorter;

	/// <summary>
	/// levels holds the hidden templates; activeLevels holds the spawned copy at the same index, or
	/// null when that level is not in the world.
	/// </summary>
	Transform[] levels;
	Transform[] activeLevels;
	/// <summary>
	/// Added to each template so GetTimeContext can tell which level an object inside a copy
	/// belongs to; copies carry it because Instantiate clones components.
	/// </summary>
	private class LevelTracker : MonoBehaviour {
		public int levelIndex;
	}

	/// <summary>
	/// Index of the left one of the two levels in view; it may run past the template count and is
	/// wrapped back by turns of 4 where it is used.
	/// </summary>
	public int levelIndex = 1;

	private int checkpoint_levelIndex = 0;
	private Quaternion checkpoint_worldRotation = new Quaternion();
	private Vector3 checkpoint_localPosition = new Vector3();
	
	void Awake () {
		ins = this;
		int childCount = transform.childCount;
		levels = new Transform[childCount];
		activeLevels = new Transform[childCount];
		for (int i = 0; i < childCount; i++) {
			levels[i] = transform.GetChild(i);
			GameObject lvl = levels[i].gameObject;
			lvl.SetActive(false);
			lvl.AddComponent<LevelTracker>().levelIndex = i;
			activeLevels[i] = null;
		}

		//put here to ensure setup runs before anything tries to change npcs
		NpcChanger.Setup();
	}
	
	public int GetTimeContext(GameObject obj) {
		// Searches the object and its parents, so anything inside a spawned level resolves to that
		// level's index; -1 means it is not inside one.
		LevelTracker lt = obj.GetComponentInParent<LevelTracker>();
		if (lt != null) {
			return lt.levelIndex;
		}
		return -1;
	}
	
	/// <summary>
	/// Example: li 6 gives 6 % 4 = 2, so -180 degrees; every fourth level shares a face.
	/// </summary>
	private float LevelIndexToEulerY(int li) {
		return ((li % 4) * -90);
	}

	public void Start () {
		Debug.Log("Start");
		// Turns the world opposite to the level's local rotation so the starting level faces
		// straight ahead.
		world.transform.rotation = Quaternion.Euler(0,-LevelIndexToEulerY(levelIndex),0);
		SetCheckpoint(world.player.transform.localPosition);
		SetLevelIndex(levelIndex);
		// Only the starting level is spawned here, with its enter hooks run; Update spawns its
		// neighbour once that face turns out.
		LevelOn(levelIndex, true);
	}

	public void SetCheckpoint(Vector3 checkpointPosition) {
		checkpoint_levelIndex = levelIndex;
		checkpoint_worldRotation = world.transform.rotation;
		checkpoint_localPosition = checkpointPosition;
	}
	
	public int GetCheckpoint() {
		return checkpoint_levelIndex;
	}

	// set the correct checkpoint depending on which lab you're in
	public void SetCheckpointCurrentLab() {
		int checkpointToChange = -1;
		// Maps the current pair to the lab on face 0: from face 1 it is one back, from face 3 one
		// ahead. Example: levelIndex 3 gives 4.
		switch (levelIndex % 4) {
		case 0:// the lab
			checkpointToChange = levelIndex;
			break;
		case 1: // the hall
			checkpointToChange = levelIndex-1;
			break;
		case 2: // the other lab
			Debug.LogError("SetCheckpointCurrentLab() called at an improper time (not aligned with any lab). Checkpoint not set.");
			return;
		case 3:	//the other hall
			checkpointToChange = levelIndex+1;
			break;
		}
		// Shifts by whole turns of 4, keeping the face, so the index lands at 4 or above and below
		// the template count; with 8 templates, 0 becomes 4.
		while (checkpointToChange < 4) {
			checkpointToChange += 4;
		}
		while (checkpointToChange >= levels.Length) {
			checkpointToChange -= 4;
		}
		// The checkpoint only moves if that lab is spawned and its terrain exists and is not dead.
		if (checkpointToChange >= 0) {
			if (activeLevels[checkpointToChange] != null) {
				MalleableTerrain mt = activeLevels[checkpointToChange].GetComponentInChildren<MalleableTerrain>();
				if (mt == null) {
					return;
				}
				if (mt.deadWorld == true) {
					return;
				}

				checkpoint_levelIndex = checkpointToChange;
			}
		}
	}
	
	/// <summary>
	/// Brings the stored checkpoint into the same range SetCheckpointCurrentLab uses, keeping its
	/// face.
	/// </summary>
	void FixCheckpoint() {
		while (checkpoint_levelIndex < 4) {
			checkpoint_levelIndex += 4;
		}
		while (checkpoint_levelIndex >= levels.Length) {
			checkpoint_levelIndex -= 4;
		}
	}

	public void JumpToCheckpoint() {
		FixCheckpoint();

		// Runs before the index changes so the right copies are destroyed; with levelIndex still
		// old, levelIndex+1 counts as ahead and its NPC changes are undone.
		LevelOff(levelIndex);
		LevelOff(levelIndex+1);
		SetLevelIndex(checkpoint_levelIndex);
		// The checkpoint pair is spawned without enter hooks.
		LevelOn(levelIndex, false);
		LevelOn(levelIndex+1, false);

		world.transform.rotation = checkpoint_worldRotation;

		world.player.Revive(checkpoint_localPosition);

		sorter.GatherSrends();
	}

	public void RotateToCheckpoint() {
		FixCheckpoint();
		StartCoroutine(RotateToCheckpoint_IEnum());
	}

	/// <summary>
	/// Unlike JumpToCheckpoint, the current levels stay and the world animates back over 1.5;
	/// Update swaps levels as faces turn, and the player is revived only after the rotation ends.
	/// </summary>
	IEnumerator RotateToCheckpoint_IEnum() {
		MultiClipPlayer.ins.PlayPitched(world.player.reviveAudioClip, 1f, 1f);
		yield return StartCoroutine(world.RotateToCoroutine(checkpoint_worldRotation, true, 1.5f));
		world.player.Revive(checkpoint_localPosition);
	}
	
	/// <summary>
	/// Positive when the checkpoint is ahead of the current level.
	/// </summary>
	public int GetScenesForwardToCheckpoint() {
		return checkpoint_levelIndex - levelIndex;
	}
	
	bool LevelOn(int li, bool enteringFromTheLeft = false) {
		// Indices past the end wrap back by turns of 4; negative indices are not wrapped and spawn
		// nothing.
		while (li >= levels.Length) {
			li -= 4;
		}
		if (li >= 0 && li < levels.Length) {
			// Returns false when already spawned, so the repeated calls from Update each frame do
			// nothing.
			if (activeLevels[li] == null) {
				activeLevels[li] = Instantiate(levels[li].gameObject).transform;
				activeLevels[li].SetParent(world.transform,false);
				activeLevels[li].gameObject.SetActive(true);
				activeLevels[li].localRotation = Quaternion.Euler(0,LevelIndexToEulerY(li),0);
				if (enteringFromTheLeft) {
					// The Transform argument converts to true, so inactive children are included.
					DegreesOnEnter[] ooes = activeLevels[li].gameObject.GetComponentsInChildren<DegreesOnEnter>(activeLevels[li]);
					for (int i = 0, n = ooes.Length; i < n; i++) {
						ooes[i].OnEnter(li);
					}
				}

				DegreesOnSpawn[] oss = activeLevels[li].gameObject.GetComponentsInChildren<DegreesOnSpawn>(activeLevels[li]);
				for (int i = 0, n = oss.Length; i < n; i++) {
					oss[i].OnSpawn();
				}

				StartCoroutine(DeadWorldCheck(li));
				return true;
			}
		}
		return false;
	}

	IEnumerator DeadWorldCheck(int li) {
		// one frame delay to let yarn spinner process the elements in the scene and instantiate any needed extra objects
		yield return null;

		// If the copy was destroyed during the frame wait, the array stays empty and no flags
		// change.
		IsDeadWorld[] isDeadWorld = new IsDeadWorld[0];
		if (activeLevels[li]!=null) {
			isDeadWorld = activeLevels[li].gameObject.transform.GetComponentsInChildren<IsDeadWorld>();
		}

		if (isDeadWorld.Length == 0 && activeLevels[li]!=null) {
			Debug.LogError("No IsDeadWorlds found in level @" + activeLevels[li].gameObject.name + "@");
		}

		// Alive markers before the first dead one clear their world's flag; the first dead one
		// sets its flag and ends the loop.
		for (int i = 0; i < isDeadWorld.Length; i++) {
			if (isDeadWorld[i].isAlive == false) {
				if (isDeadWorld[i].world == IsDeadWorld.Worlds.Lab) {
					BackgroundPattern.ins.labIsDead = true;
				} else if (isDeadWorld[i].world == IsDeadWorld.Worlds.Water) {
					BackgroundPattern.ins.waterIsDead = true;
				} else if (isDeadWorld[i].world == IsDeadWorld.Worlds.Garden) {
					BackgroundPattern.ins.gardenIsDead = true;
				} else if (isDeadWorld[i].world == IsDeadWorld.Worlds.Indoor) {
					BackgroundPattern.ins.indoorIsDead = true;
				}
				break; // dead worlds aren't mixed, no need to keep checking if we find a dead one
			} else {
				if (isDeadWorld[i].world == IsDeadWorld.Worlds.Lab) {
					BackgroundPattern.ins.labIsDead = false;
				} else if (isDeadWorld[i].world == IsDeadWorld.Worlds.Water) {
					BackgroundPattern.ins.waterIsDead = false;
				} else if (isDeadWorld[i].world == IsDeadWorld.Worlds.Garden) {
					BackgroundPattern.ins.gardenIsDead = false;
				} else if (isDeadWorld[i].world == IsDeadWorld.Worlds.Indoor) {
					BackgroundPattern.ins.indoorIsDead = false;
				}
			}
		}
	}
	
	bool LevelOff(int li) {
		while (li >= levels.Length) {
			li -= 4;
		}
		if (li >= 0 && li < levels.Length) {
			if (activeLevels[li] != null) {
				// Only levels ahead of the current one undo their NPC changes, inactive ones
				// included.
				if (li > levelIndex) {
					NpcChanger[] npcChangers = activeLevels[li].GetComponentsInChildren<NpcChanger>(true);
					for (int i = 0; i < npcChangers.Length; i++) {
						Debug.Log("Unchanging " + npcChangers[i]);
						npcChangers[i].UnChange();
					}
				}
				
				Destroy(activeLevels[li].gameObject);
				activeLevels[li] = null;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Z of each face's forward direction after the world rotation; faces 0 to 3 are filled each
	/// Update and read through GetWorldZ.
	/// </summary>
	float[] world_zs = new float[6];

	public float GetWorldZ(int windex) {
		return world_zs[windex];
	}

	void Update() {
		int worldrel = 0;

		Quaternion rot = world.transform.rotation;
		// Level k is turned -90k degrees, so forward, left, back and right are the facing
		// directions of faces 0 to 3.
		world_zs[0] = (rot * Vector3.forward).z;
		world_zs[1] = (rot * Vector3.left).z;
		world_zs[2] = (rot * Vector3.back).z;
		world_zs[3] = (rot * Vector3.right).z;
		bool[] worldIsOut = new bool[4];
		for (int i = 0; i < 4; i++) {
			// The small margin keeps a face turned edge-on from counting as out.
			worldIsOut[i] = world_zs[i] > .01f;
		}
		
		// worldrel becomes the face that is out while the face before it is not, the leftmost
		// visible one. Example: faces 0 and 1 out, 3 not, gives 0.
		if (worldIsOut[0] && !worldIsOut[3]) worldrel = 0;
		if (worldIsOut[1] && !worldIsOut[0]) worldrel = 1;
		if (worldIsOut[2] && !worldIsOut[1]) worldrel = 2;
		if (worldIsOut[3] && !worldIsOut[2]) worldrel = 3;

		// Face 0 points nearly straight ahead, so the lab there may become the checkpoint.
		if (world_zs[0] > .85f) {
			SetCheckpointCurrentLab();
		}
		
		// Offset of the visible face from the current face. Example: levelIndex 5 is face 1;
		// worldrel 2 gives 1 and a step forward, worldrel 0 gives 3 and a step back.
		int newLevelIndex = HQ.Mod(worldrel - HQ.Mod(levelIndex,4),4);
		
		int levelIndexShift = 0;
		// An offset of 2 also steps forward by one, so a two-face jump is caught up over two
		// frames.
		switch (newLevelIndex) {
		case 1:
		case 2:	levelIndexShift = 1;
			break;
		case 3: levelIndexShift = -1;
			break;
		}
		
		if (levelIndexShift != 0) {
			SetLevelIndex(levelIndex + levelIndexShift);
		}
		
		bool changeFlag = false;
		
		// After a step, the levels two ahead and one behind are out of view and are destroyed.
		if (levelIndexShift > 0) {
			changeFlag = changeFlag | LevelOff(levelIndex+2);
			changeFlag = changeFlag | LevelOff(levelIndex-1);
		} else if (levelIndexShift < 0) {
			changeFlag = changeFlag | LevelOff(levelIndex+2);
			changeFlag = changeFlag | LevelOff(levelIndex-1);
		}
		
		// The current level and the next are spawned if their face is out and removed otherwise;
		// only the next one runs enter hooks.
		for (int i = 0; i < 2; i++) {
			int mod = HQ.Mod(levelIndex+i,4);
			if (worldIsOut[mod]) {
				changeFlag = changeFlag | LevelOn(levelIndex+i, (i > 0));
			} else {
				changeFlag = changeFlag | LevelOff(levelIndex+i);
			}
		}
		
		// Renderers are regathered only when a copy was spawned or destroyed.
		if (changeFlag) {
			sorter.GatherSrends();
		}
	}

	void SetLevelIndex(int newLevelIndex) {
		levelIndex = newLevelIndex;
		// Only the upper end is limited, to four past the template count, keeping the face; the
		// result is shared with the variable bank and dialog runner.
		while (levelIndex >= levels.Length + 4) {
			levelIndex -= 4;
		}
		DegreesVarBank.ins.SetLevelIndex(levelIndex);
		DegreesDialogManager.ins.dialogRunner.SetLevelIndex(levelIndex);
	}
}
