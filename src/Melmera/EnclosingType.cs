/*
 * Enclosing-character styles, or None; SceneLoader passes Brackets when building log prefixes.
 */
namespace Melmera
{
    public enum EnclosingType
    {
        None,
        Brackets,
        Parentheses,
        Braces,
        AngleBrackets
    }
}
