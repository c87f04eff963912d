/*
 * Holds references to a pack header's title and progress labels.
 */
using UnityEngine;

public class PackHeader : NorvitiaMonoBehaviour
{
	public	tk2dTextMesh		LabelHeader;
	public	tk2dTextMesh		LabelProgress;
}
