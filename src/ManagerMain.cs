using UnityEngine;

/// <summary>
/// Only registers itself as HQ.main.
/// </summary>
public class ManagerMain : MonoBehaviour
{
	void Awake ()
	{
		HQ.main = this;
	}
	
	void Start ()
	{
    }

    void OnLevelWasLoaded()
    {

    }
	
	// Update is called once per frame
	void Update ()
	{
    }
}
