/// <summary>
/// Two orientation values: Portrait and Landscape.
/// </summary>
public enum Orientation
{
    Portrait,
    Landscape
}
