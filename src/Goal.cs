/*
 * A MonoBehaviour with no members; attached, it adds no behaviour.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
}
