namespace Constructor.UIForms
{
    /// <summary>
    /// Deep state of a block that the tree relations backup does not cover; the block-delete
    /// workflow restores it on undo after the tree relations are back.
    /// </summary>
    public interface IDeepBlockSnapshot
    {
        void Restore();
    }
}
