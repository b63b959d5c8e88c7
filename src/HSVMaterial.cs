/// <summary>
/// A hue, saturation and value shift for a material; (0, 0, 0) leaves the colours unchanged.
/// </summary>
[System.Serializable]
public class HSVMaterial
{
	public float h;
	public float s;
	public float v;

	public HSVMaterial(float h, float s, float v)
	{
		this.h = h;
		this.s = s;
		this.v = v;
	}
}
