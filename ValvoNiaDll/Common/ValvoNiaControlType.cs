namespace ValvoNia.Common
{
    /// <summary>
    /// The tool a keyword can be moved to. No member is zero: tools that set no type keep zero.
    /// </summary>
    public enum ValvoNiaControlType
    {
        BacklinkAnalyzer = 1,
        ProLevel = 2,
        // The backlink analyzer is the only backlink tool.
        BacklinkChecker = BacklinkAnalyzer
    }

    public delegate void MoveKeywordEventHandler(ValvoNiaControlType type, string keyword);
}
