/*
 * Shows a tile marker over the selected facility while the arrows panel is open. The marker prefab
 * is created on the first show and then reused, with one child picked by the facility's tile
 * value. PresentData keeps it on the facility's position, and BeforeHidden hides it.
 */
using UnityEngine;

public class ArrowsController : GuiController
{
    private GameObject Tile;

	// Use this for initialization
	public void Start () 
    {
	
	}

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        if (Tile == null)
        {
            Tile = GameApp.InstantiatePrefab( "Effect/Prefabs/Tile" );
        }
        Tile.SetActive(true);

        Facility facility = GameApp.GameGui.ChoisedFacility;
        if ( facility != null && facility.FacilityTemplate != null )
        {
            // Stairs always use child Tile0; other facilities use their template's tile value.
            if ( facility.FacilityTemplate.FacilityCase == EFacilityCase.Stair )
            {
                SetDirection( 0 );
            }
            else
            {
                SetDirection( facility.FacilityTemplate.Tile );
            }
        }

   


    }

    public override void PresentData(float elapsed)
    {
        Facility facility = GameApp.GameGui.ChoisedFacility;
        if (Tile != null && facility != null)
        {
            Tile.transform.position = facility.Position.position;
        }

       
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        if (Tile != null)
        {
            Tile.SetActive(false);
        }
    }

    /// <summary>
    /// Shows only the child named Tile plus the number (2 shows Tile2); if no child matches, all
    /// are hidden.
    /// </summary>
    private void SetDirection( int tile)
    {
        for ( int i = 0 ; i < Tile.transform.childCount; i++ )
        {
            Transform child = Tile.transform.GetChild( i );
            if ( child.name.Equals( "Tile" + tile ) )
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
    }
}
