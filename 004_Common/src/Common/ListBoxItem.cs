namespace Common
{
    /// <summary>
    /// One row of ListBoxExx: the number drawn on the left and the title that can be renamed.
    /// </summary>
    public class ListBoxItem
    {
        public int Num { get; set; }
        public string Title { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
