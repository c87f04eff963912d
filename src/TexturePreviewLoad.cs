/*
 * Plain holder of one pack data reference.
 */
using UnityEngine;

public class TexturePreviewLoad
{
	public	PackDataBase	packDataBase;
}
