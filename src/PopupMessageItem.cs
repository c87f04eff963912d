/// <summary>
/// Plain data for one popup message: the text, an icon name and whether it rotates, whether to wait
/// for the next message, a goal and a display time.
/// </summary>
public class PopupMessageItem
{
	public	string	Message;
	public	string	Icon;
	public	bool	RotateIcon;
	public	bool	WaitUntilNextMessage;
	public	Goal	TheGoal;
	public	float	TimeShow;

	public	PopupMessageItem(string theMessage, string theIcon, bool theRotateIcon, bool theWaitUntilNextMessage, Goal theGoal, float theTimeShow)
	{
		Message = theMessage;
		Icon = theIcon;
		RotateIcon = theRotateIcon;
		WaitUntilNextMessage = theWaitUntilNextMessage;
		TheGoal = theGoal;
		TimeShow = theTimeShow;
	}
}
