using UnityEngine;

/// <summary>
/// What a popup button does: the method to send to a target, with its argument.
/// </summary>
public class ButtonAction
{
	public GameObject target;
	public string method;
	public object argument;

	public ButtonAction(GameObject target, string method, object argument)
	{
		this.target = target;
		this.method = method;
		this.argument = argument;
	}

	public void Execute()
	{
		target.SendMessage(method, argument, SendMessageOptions.RequireReceiver);
	}
}
