/// <summary>
/// Three aspect-ratio values: 3:2, 16:9 and 16:10.
/// </summary>
public enum AspectRatio
{
    Aspect3by2,
    Aspect16by9,
    Aspect16by10
}
