namespace ClearTerminal
{
  /// <summary>
  /// Class to keep track of selected lines in the terminal display
  /// </summary>
  public class SelectionInfo
  {
    /// <summary>
    /// Rows are physical line indexes, not screen rows; the start column is inclusive while the end
    /// column is exclusive.
    /// </summary>
    public int startRow;
    public int startCol;
    public int endRow;
    public int endCol;

    public enum LineSelectedStatus
    {
      None,
      PartialStart,
      PartialEnd,
      PartialBoth,
      Full,
    }


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="sRow">Starting row of selection, inclusive (_physical_ (zero-based), not logical row (and "row" means line, not screen row))</param>
    /// <param name="sCol">Starting col, inclusive (zero-based), if 0, row is included in select, otherwise not</param>
    /// <param name="eRow">Ending row, inclusive (_physical_ (zero-based), not logical row (and "row" means line, not screen row))</param>
    /// <param name="eCol">Ending col, not inclusive (zero-based), if 0, row is not include in select, otherwise is included</param>
    public SelectionInfo(int sRow, int sCol, int eRow, int eCol)
    {
      startRow = sRow;
      startCol = sCol;
      endRow = eRow;
      // For example, (2, 0, 4, 0) covers all of rows 2 and 3 and none of row 4, because an end
      // column of zero leaves that row out.
      endCol = eCol;
    }

  }
}
