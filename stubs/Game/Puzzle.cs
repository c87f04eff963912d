// Stand-in for the game's jigsaw play (Puzzle; its pieces, board and preview are not here): logs what it is
// asked and keeps its state.
using UnityEngine;

public class Puzzle : MonoBehaviour
{
    public enum PUZZLE_STATE { NONE, PLAYING }

    public PUZZLE_STATE PuzzleState = PUZZLE_STATE.NONE;
    public bool createdShadow;
    public Transform TransformSmallPreview;
    public GuiAnchor AnchorSmallPreview;
    public PackDataItem CurrentItem;
    // The last tap, pinch or drag that reached the puzzle.
    public object LastGesture;

    public void StartPuzzle(PackDataItem item, bool resume)
    {
        CurrentItem = item;
        PuzzleState = PUZZLE_STATE.PLAYING;
        Debug.Log("Puzzle: " + (resume ? "resume " : "start ") + item.ID);
    }

    // A tap answers the tutorial's touch message: the message hides and the keys open the puzzle menu again.
    public void OnTap(TapGesture gesture)
    {
        LastGesture = gesture;
        Debug.Log("Puzzle: tap");
        Tutorial tutorial = SceneMain.Instance.TheTutorial;
        if (tutorial.TutorialTouchMessage)
        {
            tutorial.TutorialTouchMessage = false;
            SceneMain.Instance.TheStartupBehaviour.LabelTutorial.gameObject.SetActive(false);
        }
    }

    public void OnPinch(PinchGesture gesture) { LastGesture = gesture; Debug.Log("Puzzle: pinch"); }
    public void OnDrag(DragGesture gesture) { LastGesture = gesture; Debug.Log("Puzzle: drag"); }

    public void StopTweenPuzzleMenuButton() { Debug.Log("Puzzle: menu button tween stopped"); }
    public void ActivatePreviewWindow() { Debug.Log("Puzzle: preview window"); }
    public void SetPieceShadowState(bool setState) { Debug.Log("Puzzle: piece shadow " + setState); }
    public void SetPuzzlePreviewState(bool setState) { Debug.Log("Puzzle: preview " + setState); }

    public void CreatePieceShadow()
    {
        createdShadow = true;
        Debug.Log("Puzzle: piece shadow created");
    }
}
