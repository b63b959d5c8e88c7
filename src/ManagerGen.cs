/*
 * General-purpose spawner registered as HQ.gen. It clones named templates from the PreCreType
 * groups beneath HQ.loading.preloadsObject. It also clones UI elements into a parent while keeping
 * the original's local scale and rotation. Lookup works like ManagerEffects: a group by GameObject
 * name, then a template by name, with any miss logged and returned as null.
 */
using UnityEngine;

public class ManagerGen : MonoBehaviour
{
	PreCreType[] preCreTypes;

	void Awake ()
	{
		HQ.gen = this;

		preCreTypes = HQ.loading.preloadsObject.GetComponentsInChildren<PreCreType>();
	}
	
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public GameObject GenPreCre(string preCreTypeName, string preCreName, Vector3 position, Transform parent)
	{
        return GenPreCre(preCreTypeName, preCreName, position, parent, false);
	}

    public GameObject GenPreCre(string preCreTypeName, string preCreName, Vector3 position, Transform parent, bool removeCloneFromName)
    {
        GameObject preCre = GetPreCreatedObject(GetPreCreTypeOf(preCreTypeName), preCreName);

        GameObject clone = (GameObject)Instantiate(preCre, position, preCre.transform.rotation);
        clone.SetActive(true);
        clone.transform.parent = parent;

        // Instantiate gives clones a "(Clone)" suffix; this flag restores the template's plain
        // name.
        if (removeCloneFromName) { clone.name = preCreName; }

        return clone;
    }


    public GameObject GenUI(GameObject original, Vector2 anchoredPos, Transform parent)
    {
        return GenUI(original, anchoredPos, parent, false);
    }

    public GameObject GenUI(GameObject original, Vector2 anchoredPos, Transform parent, bool removeCloneFromName)
    {
        GameObject newUI = (GameObject)Instantiate(original, original.transform.position, original.transform.rotation);

        newUI.SetActive(true);
        // SetParent keeps the world pose, so local scale and rotation are then reset to the
        // original's, undoing any change from the new parent's transform.
        newUI.transform.SetParent(parent);
        newUI.transform.localScale = original.transform.localScale;
        newUI.transform.localRotation = original.transform.localRotation;

        // The cast yields null for a plain Transform, so original must be a UI object with a
        // RectTransform.
        RectTransform rectT = newUI.transform as RectTransform;

        // Position is set last, in the parent's anchor space, replacing the copied world position.
        rectT.anchoredPosition = anchoredPos;

        if (removeCloneFromName) { newUI.name = original.name; }

        return newUI;
    }
	
	GameObject GetPreCreatedObject(PreCreType preCreType, string preCreName)
	{
		for (int i = 0; i < preCreType.preCres.Length; i++)
		{
			if (preCreType.preCres[i].name == preCreName) 
			{
				return preCreType.preCres[i];
			}
		}
		
		Debug.LogError("No " + preCreType.typeName + " found called " + preCreName);
		
		return null;
	}
	
	PreCreType GetPreCreTypeOf(string typeName)
	{
		for (int i = 0; i < preCreTypes.Length; i++)
		{
			// Matching uses the component's GameObject name; typeName only feeds the error text.
			if (preCreTypes[i].name == typeName)
			{
				return preCreTypes[i];
			}
		}
		
		Debug.LogError("No PreCreType found called " + typeName);
		
		return null;
	}
}
