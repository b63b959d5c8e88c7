/*
 * Records in a static array, one slot per changer, whether that changer's swap has been applied.
 * Awake and Start reapply the swap from that record, so objects that awake later show earlier
 * changes. Change swaps a sprite and toggles two objects, and UnChange undoes both.
 */
using System;
using UnityEngine;

public class NpcChanger : MonoBehaviour
{
    public static bool[] changedTracker = new bool[0];
    public int changeIndex;
    [Header("Sprite Change")]
    public SpriteRenderer targetRenderer;
    public Sprite newSprite;
    private Sprite oldSprite;
    [Header("Game Object Change")]
    public GameObject disableThisObject;
    public GameObject enableThisObject;

    public static void Setup()
    {
        // Includes inactive children. Every changer under the level manager takes its position as
        // its index, and the new array clears all earlier records.
        NpcChanger[] npcChangers = DegreesLevelManager.ins.transform.GetComponentsInChildren<NpcChanger>(true);
        NpcChanger.changedTracker = new bool[npcChangers.Length];
        for (int i = 0; i < npcChangers.Length; i++)
        {
            npcChangers[i].changeIndex = i;
        }
    }

    private void Awake()
    {
        // Guarded so changers awakened before Setup do nothing. Start has no such guard and needs
        // Setup to have sized the array past changeIndex.
        if (NpcChanger.changedTracker != null && NpcChanger.changedTracker.Length > 0 && NpcChanger.changedTracker[this.changeIndex])
        {
            this.Change();
        }
    }

    private void Start()
    {
        if (NpcChanger.changedTracker[this.changeIndex])
        {
            this.Change();
        }
    }

    public virtual void Change()
    {
        NpcChanger.changedTracker[this.changeIndex] = true;
        if (this.targetRenderer != null)
        {
            // The sprite shown before the change is kept for UnChange.
            this.oldSprite = this.targetRenderer.sprite;
            this.targetRenderer.sprite = this.newSprite;
        }
        if (this.disableThisObject != null)
        {
            this.disableThisObject.SetActive(false);
        }
        if (this.enableThisObject != null)
        {
            this.enableThisObject.SetActive(true);
        }
    }

    public virtual void UnChange()
    {
        NpcChanger.changedTracker[this.changeIndex] = false;
        if (this.targetRenderer != null)
        {
            this.targetRenderer.sprite = this.oldSprite;
        }
        if (this.disableThisObject != null)
        {
            this.disableThisObject.SetActive(true);
        }
        if (this.enableThisObject != null)
        {
            this.enableThisObject.SetActive(false);
        }
    }
}
