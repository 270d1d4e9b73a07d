 /// <summary>
 /// Holds a changeable grid position as a row and a column; the parameterless constructor leaves
 /// both at zero.
 /// </summary>
 public class FacilityLocation 
 {
     public FacilityLocation()
     {

     }

     public FacilityLocation(int rows, int columns)
     {
         Rows = rows;
         Columns = columns;
     }

     public int Rows { get; set; }
     public int Columns { get; set; }

     public void SetLocation(int rows, int columns)
     {
         Rows = rows;
         Columns = columns;
     }

     public override string ToString()
     {
         // Row 3, column 4 prints as "3 - 4".
         return Rows + " - " + Columns;
     }
 }
