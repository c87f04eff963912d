/*
 * A MonoBehaviour with no members; it adds no behaviour.
 */
using UnityEngine;

public class PopupProgressBehaviour : MonoBehaviour
{
}
