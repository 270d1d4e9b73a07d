/*
 * Assembles one hard-coded enemy town per call. GetOneEnemy fills a new CS_Town with town-level
 * values and thirteen facilities, each given a grid row and column, a template id and an Id, and
 * then returns it. Resources are attached as ResourceInformation entries on individual facilities
 * rather than on the town. The class keeps no fields, so nothing carries over between calls.
 */
using UnityEngine;

/// <summary>
/// Builds a fixed enemy town in code so a battle can run without server data.
/// </summary>
public class Pve
{


    /// <summary>
    /// Each call allocates a fresh town and fresh facility objects, so a caller may change the
    /// result without affecting later calls.
    /// </summary>
    public CS_Town GetOneEnemy()
    {
        // Facilities and each Resources list are appended to without being created here, so this
        // code relies on the constructors providing them.
        CS_Town enemyTown                                       = new CS_Town();
        //town
        enemyTown.CastleLevel                                   = 2;
        // Town-level values only; stock lives in per-facility Resources lists below.
        enemyTown.CrystalNumber                                 = 454000;
        enemyTown.NickName                                      = "Hero Sam";
        // Experience and Level are set independently of each other; nothing here derives one from
        // the other.
        enemyTown.Experience                                    = 50;
        enemyTown.Level                                         = 3;

        //city hall
        CS_Town.FacilityInformation cityHall                    = new CS_Town.FacilityInformation();
        // Positions are grid cells given as row then column. No two of the thirteen facilities
        // share a pair; for example the city hall is at (4,1) and the first gold bag at (0,0).
        // Rows used run from 0 to 4 and columns from 0 to 5.
        cityHall.RowPosition                                    = 4;
        cityHall.ColumnPosition                                 = 1;
        cityHall.TemplateId                                     = 512;
        cityHall.Id                                             = 1;
        // State is set only on the city hall; every other facility keeps the default of
        // FacilityInformation.
        cityHall.State                                          = (int)EFacilityState.Free;

        // Each ResourceInformation is its own object attached to exactly one facility; none is
        // shared between facilities.
        CS_Town.ResourceInformation cityGold                    = new CS_Town.ResourceInformation();
        // Resource type 3 is gold and 4 is meat, the same codes the main menu uses for
        // CurrencyType.
        cityGold.ResourceType                                   = (int)EResourceType.Gold_Coin;
        // Both stocks are set to 999999999, which still fits in a 32-bit int.
        cityGold.Number                                         = 999999999;
        CS_Town.ResourceInformation cityMeat                    = new CS_Town.ResourceInformation();
        cityMeat.ResourceType                                   = (int)EResourceType.Meat;
        cityMeat.Number                                         = 999999999;

        // The hall's Resources list holds two entries, gold first and meat second.
        cityHall.Resources.Add(cityGold);
        cityHall.Resources.Add(cityMeat);

        //resourcebag
        CS_Town.FacilityInformation goldBag                     = new CS_Town.FacilityInformation();
        // The resource bags get no Resources entries and no State, only position, template and Id.
        goldBag.RowPosition                                     = 0;
        goldBag.ColumnPosition                                  = 0;
        // Four gold bags share template 466 and two meat bags share 517; each facility still has
        // its own Id.
        goldBag.TemplateId                                      = 466;
        goldBag.Id                                              = 2;
        CS_Town.FacilityInformation goldBag1                    = new CS_Town.FacilityInformation();
        goldBag1.RowPosition                                    = 1;
        goldBag1.ColumnPosition                                 = 5;
        goldBag1.TemplateId                                     = 466;
        goldBag1.Id                                             = 4;
        CS_Town.FacilityInformation goldBag2                    = new CS_Town.FacilityInformation();
        goldBag2.RowPosition                                    = 2;
        goldBag2.ColumnPosition                                 = 0;
        goldBag2.TemplateId                                     = 466;
        goldBag2.Id                                             = 5;
        CS_Town.FacilityInformation goldBag3                    = new CS_Town.FacilityInformation();
        goldBag3.RowPosition                                    = 3;
        goldBag3.ColumnPosition                                 = 5;
        goldBag3.TemplateId                                     = 466;
        goldBag3.Id                                             = 6;
        CS_Town.FacilityInformation meatBag                     = new CS_Town.FacilityInformation();
        meatBag.RowPosition                                     = 1;
        meatBag.ColumnPosition                                  = 2;
        meatBag.TemplateId                                      = 517;
        meatBag.Id                                              = 7;
        CS_Town.FacilityInformation meatBag1                    = new CS_Town.FacilityInformation();
        meatBag1.RowPosition                                    = 3;
        meatBag1.ColumnPosition                                 = 2;
        meatBag1.TemplateId                                     = 517;
        // Ids are not contiguous: 3 and 14 to 16 are unused, so nothing may assume Id equals list
        // index.
        meatBag1.Id                                             = 17;

        //aotu defence
        CS_Town.FacilityInformation archerTowel                 = new CS_Town.FacilityInformation();
        // All four archer towers share template 516 and hold gold, while both cannons share
        // template 515 and hold meat instead.
        archerTowel.RowPosition                                 = 0;
        archerTowel.ColumnPosition                              = 1;
        archerTowel.TemplateId                                  = 516;
        archerTowel.Id                                          = 8;

        // Each tower and cannon carries a small stock, 200 each except 600 on archerTowel2.
        CS_Town.ResourceInformation archerTowelGold             = new CS_Town.ResourceInformation();
        archerTowelGold.ResourceType                            = (int)EResourceType.Gold_Coin;
        archerTowelGold.Number                                  = 200;
        archerTowel.Resources.Add(archerTowelGold);

        CS_Town.FacilityInformation archerTowel1                = new CS_Town.FacilityInformation();
        archerTowel1.RowPosition                                = 3;
        archerTowel1.ColumnPosition                             = 3;
        archerTowel1.TemplateId                                 = 516;
        archerTowel1.Id                                         = 9;

        CS_Town.ResourceInformation archerTowel1Gold            = new CS_Town.ResourceInformation();
        archerTowel1Gold.ResourceType                           = (int)EResourceType.Gold_Coin;
        archerTowel1Gold.Number                                 = 200;
        archerTowel1.Resources.Add(archerTowel1Gold);

        CS_Town.FacilityInformation archerTowel2                = new CS_Town.FacilityInformation();
        archerTowel2.RowPosition                                = 0;
        archerTowel2.ColumnPosition                             = 4;
        archerTowel2.TemplateId                                 = 516;
        archerTowel2.Id                                         = 10;

        CS_Town.ResourceInformation archerTowel2Gold            = new CS_Town.ResourceInformation();
        archerTowel2Gold.ResourceType                           = (int)EResourceType.Gold_Coin;
        archerTowel2Gold.Number                                 = 600;
        archerTowel2.Resources.Add(archerTowel2Gold);

        CS_Town.FacilityInformation archerTowel3                = new CS_Town.FacilityInformation();
        archerTowel3.RowPosition                                = 3;
        archerTowel3.ColumnPosition                             = 0;
        archerTowel3.TemplateId                                 = 516;
        archerTowel3.Id                                         = 11;

        CS_Town.ResourceInformation archerTowel3Gold            = new CS_Town.ResourceInformation();
        archerTowel3Gold.ResourceType                           = (int)EResourceType.Gold_Coin;
        archerTowel3Gold.Number                                 = 200;
        archerTowel3.Resources.Add(archerTowel3Gold);

        //cannon
        CS_Town.FacilityInformation cannon                      = new CS_Town.FacilityInformation();
        // The cannons are the only facilities besides the city hall that carry meat.
        cannon.RowPosition                                      = 1;
        cannon.ColumnPosition                                   = 0;
        cannon.TemplateId                                       = 515;
        cannon.Id                                               = 12;

        CS_Town.ResourceInformation cannonMeat                  = new CS_Town.ResourceInformation();
        cannonMeat.ResourceType                                 = (int)EResourceType.Meat;
        cannonMeat.Number                                       = 200;
        cannon.Resources.Add(cannonMeat);

        CS_Town.FacilityInformation cannon1                     = new CS_Town.FacilityInformation();
        cannon1.RowPosition                                     = 1;
        cannon1.ColumnPosition                                  = 3;
        cannon1.TemplateId                                      = 515;
        cannon1.Id                                              = 13;

        CS_Town.ResourceInformation cannon1Meat                 = new CS_Town.ResourceInformation();
        cannon1Meat.ResourceType                                = (int)EResourceType.Meat;
        cannon1Meat.Number                                      = 200;
        cannon1.Resources.Add(cannon1Meat);

        //Facilities
        enemyTown.Facilities.Add(cityHall);
        enemyTown.Facilities.Add(goldBag);
        enemyTown.Facilities.Add(goldBag1);
        enemyTown.Facilities.Add(goldBag2);
        enemyTown.Facilities.Add(goldBag3);
        enemyTown.Facilities.Add(meatBag);
        enemyTown.Facilities.Add(meatBag1);
        enemyTown.Facilities.Add(archerTowel);
        enemyTown.Facilities.Add(archerTowel2);
        enemyTown.Facilities.Add(archerTowel3);
        enemyTown.Facilities.Add(archerTowel1);
        enemyTown.Facilities.Add(cannon);
        enemyTown.Facilities.Add(cannon1);

       
        
        // Summed over all facilities, gold comes to 999999999 + 200 + 200 + 600 + 200 = 1000001199
        // and meat to 999999999 + 200 + 200 = 1000000399. Both are below the 32-bit int limit of
        // 2147483647.
        return enemyTown;
    }

}
