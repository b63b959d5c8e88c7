/*
 * Editor helper: ticking goForIt in edit mode assigns one character to every listed DialogVisuals.
 * It then clears the flag and the list, so each tick runs once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MagicDialogVisualsSetter : MonoBehaviour
{
    public bool goForIt;
    public SpeechCharacters character;
    public DialogVisuals[] dialogVisualsObjects;

    private void Update()
    {
        if (this.goForIt)
        {
            for (int i = 0; i < this.dialogVisualsObjects.Length; i++)
            {
                this.dialogVisualsObjects[i].character = this.character;
            }
            this.goForIt = false;
            this.dialogVisualsObjects = new DialogVisuals[0];
        }
    }
}
