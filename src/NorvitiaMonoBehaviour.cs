using UnityEngine;

/// <summary>
/// A MonoBehaviour with its transform cached in trans.
/// </summary>
public class NorvitiaMonoBehaviour : MonoBehaviour
{
	Transform cachedTransform;

	public Transform trans
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}
}
