// Stand-in for the tk2d progress bar add-on: a sprite filled from the left to `progress`. Its mesh
// is a placeholder quad as wide as the filled part (one unit times scale when full), rebuilt on
// every change, so code that reads the fill edge from the vertices finds it.
using UnityEngine;

public class tk2dProgressBar : tk2dSprite
{
	[SerializeField] float value;

	/// <summary>Returns what was last set; the drawn fill is clamped to 0..1.</summary>
	public float progress
	{
		get { return value; }
		set { this.value = value; ForceBuild(); }
	}

	public void ForceBuild()
	{
		float w = Mathf.Clamp01(value) * scale.x, h = scale.y;
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.vertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(w, 0, 0), new Vector3(0, h, 0), new Vector3(w, h, 0) };
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		mesh.RecalculateBounds();
	}
}
