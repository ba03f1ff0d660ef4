// Stand-in for MonoGame.Extended (MonoGame.Extended.BitmapFonts): written from Decked's calls only; see README.md.
namespace MonoGame.Extended.BitmapFonts
{
    /// <summary>Decked names this type (TextBlock.Font) but never creates one.</summary>
    public class BitmapFont
    {
    }
}
