/*
 * Holds the featured area's item parent and its scrollable area.
 */
using UnityEngine;

public class PackFeatured : NorvitiaMonoBehaviour
{
	public	Transform			TransformItems;

	public	tk2dUIScrollableArea	ScrollableArea;
}
