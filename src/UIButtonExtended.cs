/// <summary>
/// A button that also tells whether it is held down: NGUI sends OnPress(true) on press and
/// OnPress(false) on release.
/// </summary>
public class UIButtonExtended : UIButton
{
	public bool isClicked;

	void OnPress(bool isPressed)
	{
		isClicked = isPressed;
	}
}
