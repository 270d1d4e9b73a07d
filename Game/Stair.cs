/*
 * Stair facility that can rebuild its scene object: it destroys any current object, then recreates
 * and repositions it through CreateGameObject.
 */
using UnityEngine;

/// <summary>
/// 楼梯
/// </summary>
public class Stair : Facility
{
    public Stair()
    {
    }

    public void SetGameobjectNormal()
    {
        if (GameObject != null)
        {
            GameObject.Destroy(GameObject);
        }

        CreateGameObject();
    }
    
}
