/// <summary>
/// A cell of the castle grid: Row is the floor and Column the room on that floor. X and Y read the
/// same cell as plane coordinates, X along the floor (the column) and Y up the castle (the row).
/// </summary>
public struct VectorInt2
{
    public int Row;
    public int Column;

    public VectorInt2(int row, int column)
    {
        Row = row;
        Column = column;
    }

    public int X
    {
        get { return Column; }
    }

    public int Y
    {
        get { return Row; }
    }
}
