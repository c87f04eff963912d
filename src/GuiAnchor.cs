using UnityEngine;

/// <summary>
/// Keeps its object at a point of the screen (a corner, an edge's middle or the center) plus an
/// offset. SceneMain sets every anchor up once the camera's extents are known.
/// </summary>
public class GuiAnchor : MonoBehaviour
{
	public enum ANCHOR_POINT
	{
		TOP_LEFT, TOP, TOP_RIGHT,
		LEFT, CENTER, RIGHT,
		BOTTOM_LEFT, BOTTOM, BOTTOM_RIGHT
	}

	public ANCHOR_POINT AnchorPoint = ANCHOR_POINT.CENTER;
	public Vector2 Offset;

	void Awake()
	{
		Globals.ListGuiAnchor.Add(this);
	}

	public void Setup()
	{
		Rect extents = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
		int column = (int)AnchorPoint % 3;
		int row = (int)AnchorPoint / 3;
		float x = extents.x + extents.width * column / 2f;
		float y = extents.y + extents.height * (2 - row) / 2f;
		transform.SetWithCurrentZ(new Vector3(x + Offset.x, y + Offset.y, 0f));
	}
}
