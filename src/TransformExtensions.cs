using UnityEngine;

public static class TransformExtensions
{
	/// <summary>
	/// Moves the transform to the position but keeps its current z (its draw depth).
	/// </summary>
	public static void SetWithCurrentZ(this Transform transform, Vector3 position)
	{
		transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
	}
}
