/*
 * Yarn dialogue commands that hide or change NPCs, either the current talker or an object found by
 * name.
 */
using UnityEngine;
using Yarn.Unity;

public class NpcCommands : MonoBehaviour
{
    /// <summary>
    /// Despite the command name, the talker is only deactivated, not destroyed.
    /// </summary>
    [YarnCommand("DESTROY")]
    public void DestroyNpc()
    {
        GameObject talkerObject = DialogueUI.ins.talkerObject;
        if (talkerObject != null)
        {
            Debug.Log("Destroying " + talkerObject + ".");
            talkerObject.SetActive(false);
            return;
        }
        Debug.Log("There's no NPC talker object to destroy...");
    }

    [YarnCommand("DESTROYOTHER")]
    public void DestroyNpc(string npcName)
    {
        // GameObject.Find returns only active objects, so an NPC that is already hidden is
        // reported as missing.
        GameObject npc = GameObject.Find(npcName);
        if (npc != null)
        {
            Debug.Log("Destroying " + npc + ".");
            npc.SetActive(false);
            return;
        }
        Debug.Log("There's no GameObject named '" + npcName + "' to destroy...");
    }

    [YarnCommand("CHANGE")]
    public void ChangeNpc()
    {
        GameObject talkerObject = DialogueUI.ins.talkerObject;
        if (talkerObject != null)
        {
            this.ChangeNpc(talkerObject);
            return;
        }
        Debug.Log("There's no NPC talker object to change...");
    }

    [YarnCommand("CHANGEOTHER")]
    public void ChangeNpc(string npcName)
    {
        GameObject npc = GameObject.Find(npcName);
        if (npc != null)
        {
            this.ChangeNpc(npc);
            return;
        }
        Debug.Log("There's no GameObject named '" + npcName + "' to change...");
    }

    private void ChangeNpc(GameObject npc)
    {
        if (npc != null)
        {
            // Inactive children are skipped. An exact type check leaves out NpcGlowChanger
            // components, so only plain changers, or other subclasses, are applied.
            NpcChanger[] npcChangers = npc.GetComponentsInChildren<NpcChanger>();
            int i = 0;
            while (i < npcChangers.Length)
            {
                if (npcChangers[i].GetType() != typeof(NpcGlowChanger))
                {
                    npcChangers[i].Change();
                }
                i++;
            }
        }
    }
}
