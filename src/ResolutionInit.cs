/*
 * Applies the startup window mode and resolution once per session. The first instance to reach
 * Start sets HQ.resolutionSet, reads options from a "StartupOptions" object or adds a default
 * ResolutionOptions, and applies them. Later instances remove their own component. The maximized
 * mode uses Windows user32 calls on the foreground window, so it only works in a Windows player.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class ResolutionInit : MonoBehaviour
{
	const uint SWP_SHOWWINDOW = 0x40;

	const int GWL_STYLE = (-16);
	const int WS_BORDER = 1;

	public ResolutionOptions options;
	GameObject startupOptions;

	[DllImport("user32.dll")]
	static extern System.IntPtr SetWindowLong(System.IntPtr hwnd, int _nIndex, int dwNewLong);

	[DllImport("user32.dll")]
	static extern bool SetWindowPos(System.IntPtr hWnd, int hWndInsertAfter,
		int X, int Y, int cx, int cy, uint uFlags);

	[DllImport("user32.dll")]
	static extern System.IntPtr GetForegroundWindow();

	void Awake()
	{
		startupOptions = GameObject.Find("StartupOptions");
	}

	void Start ()
    {
        if (!HQ.resolutionSet)
		{
			HQ.resolutionSet = true;
	        if (startupOptions != null)
			{
				options = startupOptions.GetComponent<ResolutionOptions>();
			}
	        else
	        {
		        options = gameObject.AddComponent<ResolutionOptions>();
	        }

			ResolutionSetup();
        }
		else
		{
			// Destroy(this) removes only this component, not the GameObject.
			Destroy(this);
		}
    }

	public void ResolutionSetup()
	{
		// Window types other than these three leave the resolution unchanged.
		if (options.windowType == WindowType.Windowed)
		{
			Screen.SetResolution((int)options.resolution.width, (int)options.resolution.height, false);
		}
		else if (options.windowType == WindowType.FullScreen)
		{
			Screen.SetResolution((int)options.resolution.width, (int)options.resolution.height, true);
		}
		else if (options.windowType == WindowType.Maximized)
		{
			StartCoroutine(WindowsMaximized());
		}
	}

	public IEnumerator WindowsMaximized()
	{
		// The window calls run two frames later and act on whichever window is in the foreground
		// at that moment.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		Rect screenPosition = new Rect (0, 0, 0, 0);
		// Screen.currentResolution reports the monitor's current mode, so the window is sized to
		// the whole display from the top-left corner at 0,0.
		screenPosition.width = Screen.currentResolution.width;
		screenPosition.height = Screen.currentResolution.height;

		// The style change and positioning are each applied twice in a row.
		SetWindowLong(GetForegroundWindow(), GWL_STYLE, WS_BORDER);
		SetWindowPos(GetForegroundWindow(), 0,
			(int)screenPosition.x, (int)screenPosition.y, (int)(screenPosition.width), (int)(screenPosition.height), SWP_SHOWWINDOW);

		SetWindowLong(GetForegroundWindow(), GWL_STYLE, WS_BORDER);
		SetWindowPos(GetForegroundWindow(), 0,
			(int)screenPosition.x, (int)screenPosition.y, (int)(screenPosition.width), (int)(screenPosition.height), SWP_SHOWWINDOW);

        yield return null;
	}
}
