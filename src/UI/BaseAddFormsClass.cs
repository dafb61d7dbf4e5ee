namespace Constructor.UI
{
    /// <summary>
    /// Block counts chosen in CreateConfig and AddBlocks, read by UIHelpers.AddBlocksToTree.
    /// Created from the dialogs' XAML resources.
    /// </summary>
    public class BaseAddFormsClass
    {
        public int бш { get; set; }
        public int бк { get; set; }
        public int бу { get; set; }
        public int бр { get; set; }
        public int бду { get; set; }
        public int бпт { get; set; }
        public int бал { get; set; }
        public int рип { get; set; }
    }
}
