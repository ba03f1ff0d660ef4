namespace Decked.Lib.GameObjects
{
    /// <summary>
    /// The credits text, loaded from the content "Credits"; MLEM formatting codes are allowed.
    /// </summary>
    public class Credits
    {
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
