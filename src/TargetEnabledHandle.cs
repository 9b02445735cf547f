/// <summary>
/// Two ways to handle a target: disable it or destroy it.
/// </summary>
public enum TargetEnabledHandle
{
    Disable,
    Destroy
}
