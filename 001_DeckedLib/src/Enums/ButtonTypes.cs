/*
 * Whether a button shows text or an image.
 */
namespace Decked.Lib.Enums
{
    public enum ButtonTypes
    {
        Text,
        Image
    }
}
