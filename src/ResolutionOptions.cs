using UnityEngine;

/// <summary>
/// The startup window mode and size that ResolutionInit applies; read from the "StartupOptions"
/// object, or added with these defaults when there is none.
/// </summary>
public class ResolutionOptions : MonoBehaviour
{
	public WindowType windowType = WindowType.Maximized;
	/// Used by the Windowed and FullScreen modes only.
	public Resolution resolution;
}
