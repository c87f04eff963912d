// Stand-in for 2D Toolkit's tk2dCameraResolutionOverride (the real plug-in is not available here).
public class tk2dCameraResolutionOverride
{
    public enum AutoScaleMode { None, FitWidth, FitHeight }

    public AutoScaleMode autoScaleMode = AutoScaleMode.None;
}
