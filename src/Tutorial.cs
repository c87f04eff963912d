using UnityEngine;

/// <summary>
/// State of the first-launch tutorial: while either is set, keys don't open the puzzle menu.
/// </summary>
public class Tutorial : MonoBehaviour
{
	// The startup panel shows the tutorial's touch message.
	public bool TutorialTouchMessage;
	// The tutorial puzzle is being played.
	public bool IsActive;
}
