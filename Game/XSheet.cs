using System.Collections.Generic;

/// <summary>
/// A datasheet (*Template.dat): the first line names the columns and is skipped, then one row per
/// line with its cells separated by TAB. Blank lines are skipped and '\r' is ignored. Each
/// template's LoadDataSheet reads the cells by column position.
/// </summary>
public class XSheet
{
    public List<XSheetRow> Rows = new List<XSheetRow>();

    public static XSheet ParseString(string text)
    {
        XSheet sheet = new XSheet();
        string[] lines = text.Replace("\r", string.Empty).Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length > 0)
            {
                sheet.Rows.Add(new XSheetRow(lines[i].Split('\t')));
            }
        }
        return sheet;
    }
}

/// <summary>
/// One datasheet line; a cell past the end of the line reads as an empty string.
/// </summary>
public class XSheetRow
{
    private string[] mCells;

    public XSheetRow(string[] cells)
    {
        mCells = cells;
    }

    public string this[int column]
    {
        get { return column < mCells.Length ? mCells[column] : string.Empty; }
    }
}
