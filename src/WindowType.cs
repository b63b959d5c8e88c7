/// <summary>
/// Lists the three window display modes: maximized, windowed and full screen.
/// </summary>
public enum WindowType
{
    Maximized, Windowed, FullScreen
}
