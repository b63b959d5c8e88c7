/*
 * Keeps a static list of camera nodes for edit mode; once play starts, Start empties the list and
 * destroys this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[ExecuteInEditMode]
public class CameraNodeDisplayer : MonoBehaviour
{
	public static List<CameraNode> editorCameraNodes = new List<CameraNode>();
	private bool searchedForNodes;
	private void Start()
	{
		if (Application.isPlaying)
		{
			CameraNodeDisplayer.editorCameraNodes.Clear();
			UnityEngine.Object.Destroy(this);
		}
	}
}
