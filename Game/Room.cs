/*
 * Models one grid cell of a town, placed by its Rows and Columns. CreateGameObject derives
 * Position from them and registers a collider object with the current town. The point properties
 * give the cell's inset corners and two side anchors, so Rows and Columns must be set before any
 * of these are used.
 */
using UnityEngine;

public class Room
{
    private Vector3 mPosition;

    public int Rows { set; get; }
    public int Columns { set; get; }

    /// <summary>
    /// 天花板
    /// </summary>
    public int Ceiling { set; get; }

    /// <summary>
    /// 墙
    /// </summary>
    public int Wall { set; get; }

    /// <summary>
    /// 地板
    /// </summary>
    public int Floor { set; get; }


    public GameObject GameObjectCollider { set; get; }

    /// <summary>
    /// Reads Position, so the value depends on CreateGameObject having run. The right point is the
    /// same height, 10 further along x.
    /// </summary>
    public UnityEngine.Vector3 RoomLeftWorldPoint
    {
        get
        {
            float x = Position.x;
            float y = Position.y + 3.8f;
            float z = Position.z;
            return new Vector3(x, y, z);
        }
    }

    public UnityEngine.Vector3 RoomRightWorldPoint
    {
        get
        {
            float x = Position.x + 10;
            float y = Position.y + 3.8f;
            float z = Position.z;
            return new Vector3(x, y, z);
        }
    }




 

    /// <summary>
    /// Corners come from the grid indices rather than Position, inset 0.5 from the cell edges. Rows
    /// 2 and Columns 3 give LT (30.5, 41.5) and RB (39.5, 28.5); only z is taken from Position.
    /// </summary>
    public UnityEngine.Vector3 PointLT { get 
    {
        float x = Columns * 10 + 0.5f; 
        float y = (Rows + 1) * 14 - 0.5f; 
        float z = Position.z;
        return new Vector3(x, y, z); 
    } }
    public UnityEngine.Vector3 PointRT { get
    {
        float x = (Columns + 1) * 10 - 0.5f;
        float y = (Rows + 1) * 14 - 0.5f;
        float z = Position.z;
        return new Vector3(x, y, z);
    } }
    public UnityEngine.Vector3 PointLB { get
    {
        float x = Columns * 10 + 0.5f;
        float y = Rows * 14 + 0.5f;
        float z = Position.z;
        return new Vector3(x, y, z);
    } }
    public UnityEngine.Vector3 PointRB { get
    {
        float x = (Columns + 1) * 10 - 0.5f;
        float y = Rows * 14 + 0.5f;
        float z = Position.z;
        return new Vector3(x, y, z);
    } }






    public Vector3 Position { get { return mPosition; } set { mPosition = value; } }


    public void CreateGameObject()
    {

        // Cell origin: Columns times 10 and Rows times 14, so row 2, column 3 sits at (30, 28, 0).
        Position = new Vector3(Columns * 10, Rows * 14,0);

        GameObjectCollider = new GameObject("RoomCollider" + Rows + "-" + Columns);
        GameObjectCollider.layer = (int)ELayer.RoomCollider;
        GameApp.GameWorld.SetNode(GameObjectCollider, EGameWorldNode.Town);
        // The town maps the collider back to this room, and each call adds a new collider object.
        GameApp.GameWorld.CurrentTown.RoomGameObjects.Add(GameObjectCollider, this);

        GameObjectCollider.transform.localScale = new Vector3(10,10,10);
        GameObjectCollider.transform.position = Position;
    }
}
