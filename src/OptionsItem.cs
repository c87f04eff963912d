/*
 * Component exposing an options entry's sliced background sprite.
 */
using UnityEngine;

public class OptionsItem : MonoBehaviour
{
	public tk2dSlicedSprite	SpriteBackground;
}
