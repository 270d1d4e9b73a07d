/*
 * Runs the scene change behind a curtain. BeforeShow reads the integer "BattleType" attribute,
 * queues the "Close" animation and starts one of the named coroutines below. Each coroutine
 * switches panels and prepares a battle, a replay, a visit or the player's home town. It then
 * polls in 0.1 s steps until the target town or replay has finished building, plays "Open", waits
 * for it to finish and closes the Curtain panel. Several coroutines receive their opponent or host
 * town through the shared GameWorld.mEnemyTown field, which they poll until it is no longer null.
 * The search paths also end when a PanelMsg containing "SearchRes" arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CurtainController : GuiController
{
    public CurtainController():base()
    {
    }

    void Start()
    {
    }
    public override void BeforeShow()
    {
        // Registers this object with GameGui as an open UI. BeforeHidden undoes this with
        // ClosedUI.
        GameApp.GameGui.OpenedUI(gameObject);
        GameApp.StopMusic();
        // BattleType holds a NextScene value, and each branch starts one coroutine by name. If no
        // branch matches, only the Close animation plays and nothing here ever closes the curtain.
        int type = Attribute.Int("BattleType");
        // CompleteOthers makes Close start only after any animation already playing on this object
        // has finished.
        animation.PlayQueued("Close", QueueMode.CompleteOthers);
        if (type == (int)NextScene.BattleMatch)
        {
            StartCoroutine("LoadBattleOnline");
        }
        else if (type == (int)NextScene.BattleNpc)
        {
            StartCoroutine("LoadBattleNpc");
        }
        else if (type == (int)NextScene.CombatToMain)
        {
            StartCoroutine("LoadCombatGoHome");
        }
        else if (type == (int)NextScene.CombatEndToMain)
        {
            StartCoroutine("LoadCombatEndGoHome");
        }
        else if (type == (int)NextScene.BattleReplay)
        {
            StartCoroutine("LoadReplay");
        }
        else if (type == (int)NextScene.Main)
        {
            // NextScene.Main leads to LoadReplayEndNow, which ends a replay without confirming a
            // result and returns to the main menu.
            StartCoroutine("LoadReplayEndNow");
        }
        else if (type == (int)NextScene.ReplayEndToMain)
        {
            StartCoroutine("LoadReplayEnd");
        }
        else if (type == (int)NextScene.BattleReplayNow)
        {
            StartCoroutine("LoadReplayNow");
        }
        else if (type == (int)NextScene.BattleNGDefense)
        {
            StartCoroutine("LoadBattleNGDefense");
        }
        else if (type == (int)NextScene.BattleNGAttack)
        {
            StartCoroutine("LoadBattleNGAttack");
        }
        else if (type == (int)NextScene.Visit)
        {
            StartCoroutine("LoadVisit");
        }
        else if (type == (int)NextScene.VisitToMain)
        {
            StartCoroutine("LoadVisitGoHome");
        }
        else if (type == (int)NextScene.Revenge)
        {
            StartCoroutine("LoadRevenge");
        }
        else if (type == (int)NextScene.CastleIntrude)
        {
            StartCoroutine("LoadCastleIntrude");
        }

    }

    /// <summary>
    /// No per-frame work is needed here, because all progress is driven by the coroutines.
    /// </summary>
    public override void PresentData(float elapsed)
    {

    }
    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        // Hiding also asks GameGui to close the Curtain panel, besides unregistering the object.
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
    }


    /// <summary>
    /// Online match. It asks the world to search for an opponent and then either enters a battle
    /// against the town found or falls back to the player's own town.
    /// </summary>
    IEnumerator LoadBattleOnline()
    {
        // The BoxCollider panel stays open for the whole load. It is closed at the end on both the
        // success and the failure path.
        GameApp.GameGui.OpenUI(EUiPanel.BoxCollider);
        yield return new WaitForSeconds(0.5f);

        Debug.Log("LoadBattleOnline");

        // Cleared before the search starts, so a town left over from an earlier search is not
        // taken as this search's result.
        GameApp.GameWorld.mEnemyTown = null;
        GameApp.GameWorld.SearchEnemy();

        Town town = null;
        bool searchSuccess = false;
        // The loop exits in one of two ways. Either the search fills mEnemyTown (success), or a
        // PanelMsg containing "SearchRes" arrives (failure). The town is checked first, so if both
        // appear in the same tick it counts as a success.
        while (true)
        {
            if (GameApp.GameWorld.mEnemyTown != null)
            {
                town = GameApp.GameWorld.mEnemyTown;
                searchSuccess = true;
                break;
            }
            if (PanelMsg != null && PanelMsg.Contains("SearchRes"))
            {
                // The message is consumed here, so a later search does not end early on the same
                // "SearchRes".
                PanelMsg = null;
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        if (searchSuccess)
        {
            // The settlement comes from the player's town and is handed to EnterBattle, with the
            // player's town attacking the town that was found.
            BattleSettlement settlement = GameApp.GameWorld.PlayerTown.StartForBattle(EBattleType.Online);
            GameApp.BattleSystem.EnterBattle(GameApp.GameWorld.PlayerTown, town, settlement);
            GameApp.GameGui.CloseUI(EUiPanel.Mail);
            GameApp.GameGui.OpenUI(EUiPanel.Combat);
            GameApp.GameGui.CloseUI(EUiPanel.MainMenu);
            GameApp.GameGui.CloseUI(EUiPanel.PveMenu);
            PveLevelManager.Instances.HidePveLevel();
            // Panels are switched before this wait. The curtain opens only once the enemy town
            // reports mIsInitOver.
            yield return new WaitForSeconds(0.2f);
            while (!town.mIsInitOver)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            // Failed search. The player's home town becomes current again; once it is built, its
            // monsters are reset and the home music restarts.
            GameApp.GameWorld.SetCurrentTown(GameApp.GameWorld.PlayerTown);
            yield return new WaitForSeconds(0.2f);
            while (!GameApp.GameWorld.CurrentTown.mIsInitOver)
            {
                yield return new WaitForSeconds(0.1f);
            }
            GameApp.GameWorld.PlayerTown.ResetMonstersObject();
            GameApp.PlayMusic("Music_Home", true);
        }




        // Open is queued, and the loop polls until it has finished, so the curtain panels close
        // only after the curtain is fully open.
        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        GameApp.GameGui.CloseUI(EUiPanel.BoxCollider);
    }
    /// <summary>
    /// Revenge battle. Unlike LoadBattleOnline, it neither clears mEnemyTown nor starts a search,
    /// and it has no failure exit. It waits until mEnemyTown has been set and then attacks that
    /// town.
    /// </summary>
    IEnumerator LoadRevenge()
    {
        yield return new WaitForSeconds(0.5f);

        Town town = null;
        while (true)
        {
            if (GameApp.GameWorld.mEnemyTown != null)
            {
                town = GameApp.GameWorld.mEnemyTown;
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        BattleSettlement settlement = GameApp.GameWorld.PlayerTown.StartForBattle(EBattleType.Online);
        GameApp.BattleSystem.EnterBattle(GameApp.GameWorld.PlayerTown, town, settlement);
        GameApp.GameGui.CloseUI(EUiPanel.Mail);
        GameApp.GameGui.CloseUI(EUiPanel.Attack);
        GameApp.GameGui.CloseUI(EUiPanel.MainMenu);

        XTable msg = new XTable();
        // Only this path opens the Combat panel with an argument table, passing Type = 1.
        msg["Type"] = 1;
        GameApp.GameGui.OpenUI(EUiPanel.Combat, msg);
        yield return new WaitForSeconds(0.2f);
        while (!town.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }
        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
    }
    /// <summary>
    /// NPC or PvE battle. TemplateId selects the level. PlayerAttack levels wait for the enemy
    /// town that NpcManager.InitPlayerAttack builds, while defense levels fight inside the player's
    /// own town.
    /// </summary>
    IEnumerator LoadBattleNpc()
    {
        yield return new WaitForSeconds(0.5f);

        Town town = GameApp.GameWorld.PlayerTown;
        LevelTemplate levelTemplate = LevelTemplate.GetTemplate(Attribute.Int("TemplateId"));
        // Only LevelType.PlayerAttack becomes NpcAttack. Every other level type is treated as
        // NpcDefense.
        EBattleType battleType = levelTemplate.LevelType == LevelType.PlayerAttack ? EBattleType.NpcAttack : EBattleType.NpcDefense;

        // One heart is deducted before the settlement is created, on both the attack and the
        // defense path.
        town.ReductHeart(1);
        BattleSettlement settlement = town.StartForBattle(battleType);
        yield return new WaitForSeconds(0.2f);

        if (battleType == EBattleType.NpcAttack)
        {
            // The local town is replaced by the enemy town, so the later mIsInitOver wait targets
            // the town being attacked. mEnemyTown is not cleared first, so any non-null value is
            // accepted.
            town = null;
            while (true)
            {
                if (GameApp.GameWorld.mEnemyTown != null)
                {
                    town = GameApp.GameWorld.mEnemyTown;
                    // Only the attack path passes the level template to EnterBattle.
                    GameApp.BattleSystem.EnterBattle(GameApp.GameWorld.PlayerTown, town, settlement, levelTemplate);
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            // In a defense level the player's town is both attacker and defender.
            GameApp.BattleSystem.EnterBattle(town, town, settlement);
        }
        while (!town.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Here the panels change only after the town is ready, whereas LoadBattleOnline changes
        // them before waiting.
        GameApp.GameGui.CloseUI(EUiPanel.PveMenu);
        GameApp.GameGui.CloseUI(EUiPanel.MainMenu);
        PveLevelManager.Instances.HidePveLevel();
        GameApp.GameGui.OpenUI(EUiPanel.Combat);



        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
    }
    /// <summary>
    /// Leaves a battle through ExitBattle, without the ConfirmBattleResult step that
    /// LoadCombatEndGoHome uses. BackType then decides where the player lands.
    /// </summary>
    IEnumerator LoadCombatGoHome()
    {
        yield return new WaitForSeconds(0.5f);

        GameApp.BattleSystem.ExitBattle();
        int BackType = Attribute.Int("BackType");
        // A BackType equal to EUiPanel.CastleInfoPanel returns to the main menu and later reopens
        // the dynamic panel. Any other value returns to the PvE menu and shows the PvE level map.
        if (BackType == (int)EUiPanel.CastleInfoPanel)
        {
            GameApp.GameGui.OpenUI(EUiPanel.MainMenu);
        }
        else
        {
            GameApp.GameGui.OpenUI(EUiPanel.PveMenu);
            PveLevelManager.Instances.ShowPveLevel();
        }
        GameApp.GameWorld.SetCurrentTown(GameApp.GameWorld.PlayerTown);
        yield return new WaitForSeconds(0.2f);
        while (!GameApp.GameWorld.CurrentTown.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.PlayMusic("Music_Home", true);


        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        if (BackType == (int)EUiPanel.CastleInfoPanel)
        {
            // The dynamic panel is opened only after the curtain has closed.
            GameApp.GameGui.OpenDynamicPanel();
        }

        // On this path the monsters are reset after the curtain opens, while the other home paths
        // reset them before it opens.
        GameApp.GameWorld.PlayerTown.ResetMonstersObject();

    }
    /// <summary>
    /// Return after a finished battle. It confirms the result, closes CombatEnd and routes by
    /// BackType as LoadCombatGoHome does.
    /// </summary>
    IEnumerator LoadCombatEndGoHome()
    {
        yield return new WaitForSeconds(0.5f);

        GameApp.PlayMusic("Music_Home", true);

        GameApp.BattleSystem.ConfirmBattleResult();
        GameApp.GameGui.CloseUI(EUiPanel.CombatEnd);

        int BackType = Attribute.Int("BackType");
        if (BackType == (int)EUiPanel.CastleInfoPanel)
        {
            GameApp.GameGui.OpenUI(EUiPanel.MainMenu);
        }
        else
        {
            GameApp.GameGui.OpenUI(EUiPanel.PveMenu);
            PveLevelManager.Instances.ShowPveLevel();
        }

        // The player town's settlement is cleared before switching back to it.
        GameApp.GameWorld.PlayerTown.BattleSettlement = null;


        GameApp.GameWorld.SetCurrentTown(GameApp.GameWorld.PlayerTown);
        yield return new WaitForSeconds(0.2f);
        while (!GameApp.GameWorld.CurrentTown.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.GameWorld.PlayerTown.ResetMonstersObject();

        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        if (BackType == (int)EUiPanel.CastleInfoPanel)
        {
            GameApp.GameGui.OpenDynamicPanel();
        }

       

    }
    /// <summary>
    /// Starts playback of GameApp.ReplaySystem.mCurrentReplay. Readiness is judged by the replay
    /// player's IsFinishBuildTown rather than by a town's mIsInitOver.
    /// </summary>
    IEnumerator LoadReplay()
    {
        yield return new WaitForSeconds(0.5f);

        GameApp.GameGui.CloseUI(EUiPanel.Mail);
        GameApp.GameGui.CloseUI(EUiPanel.MainMenu);
        yield return new WaitForSeconds(0.2f);
        GameApp.BattleSystem.Player.Begin(GameApp.ReplaySystem.mCurrentReplay.ReplayInfo);
        while (!GameApp.BattleSystem.Player.IsFinishBuildTown)
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.OpenUI(EUiPanel.Replay);


        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        // The dynamic panel is hidden during replays. The replay exit paths reopen it with
        // OpenDynamicPanel.
        GameApp.GameGui.CloseDynamicPanel();

    }

    /// <summary>
    /// Abandons a running replay. It clears CurrentStage before stopping the player and closes both
    /// replay panels. Unlike LoadReplayEnd, it does not call ConfirmBattleResult.
    /// </summary>
    IEnumerator LoadReplayEndNow()
    {
        yield return new WaitForSeconds(0.5f);

        GameApp.PlayMusic("Music_Home", true);

        GameApp.BattleSystem.CurrentStage = null;
        GameApp.BattleSystem.Player.End();
        GameApp.GameGui.CloseUI(EUiPanel.Replay);
        GameApp.GameGui.CloseUI(EUiPanel.ReplayEnd);
        GameApp.GameGui.OpenUI(EUiPanel.MainMenu);

        GameApp.GameWorld.SetCurrentTown(GameApp.GameWorld.PlayerTown);
        yield return new WaitForSeconds(0.2f);
        while (!GameApp.GameWorld.CurrentTown.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.GameWorld.PlayerTown.ResetMonstersObject();

        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        // The settlement is cleared only after the curtain has fully opened.
        GameApp.GameWorld.PlayerTown.BattleSettlement = null;
        GameApp.GameGui.OpenDynamicPanel();

    }
    /// <summary>
    /// Ends a replay from its end screen. ConfirmBattleResult runs after the player's town has been
    /// made current.
    /// </summary>
    IEnumerator LoadReplayEnd()
    {
        yield return new WaitForSeconds(0.5f);
        GameApp.BattleSystem.Player.End();
        GameApp.GameGui.CloseUI(EUiPanel.ReplayEnd);
        GameApp.GameGui.OpenUI(EUiPanel.MainMenu);

        GameApp.GameWorld.SetCurrentTown(GameApp.GameWorld.PlayerTown);
        GameApp.BattleSystem.ConfirmBattleResult();
        yield return new WaitForSeconds(0.2f);
        while (!GameApp.GameWorld.CurrentTown.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.GameWorld.PlayerTown.ResetMonstersObject();
        GameApp.PlayMusic("Music_Home", true);

        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        GameApp.GameWorld.PlayerTown.BattleSettlement = null;
        GameApp.GameGui.OpenDynamicPanel();
    }
    /// <summary>
    /// Replays straight from the combat-end screen. All monsters are destroyed, and the existing
    /// battle context's settlement is relabelled as a Replay before playback starts.
    /// BattleSystem.Context.Settlement must therefore already exist.
    /// </summary>
    IEnumerator LoadReplayNow()
    {
        yield return new WaitForSeconds(0.5f);
        Monster.DestroyAll();
        GameApp.GameGui.CloseUI(EUiPanel.CombatEnd);



        Replay replay = GameApp.ReplaySystem.mCurrentReplay;
        GameApp.BattleSystem.Context.Settlement.BattleType = EBattleType.Replay;
        GameApp.BattleSystem.Player.Begin(replay.ReplayInfo);
        yield return new WaitForSeconds(0.2f);
        while (!GameApp.BattleSystem.Player.IsFinishBuildTown)
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.OpenUI(EUiPanel.Replay);



        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        GameApp.GameGui.CloseDynamicPanel();

    }

    /// <summary>
    /// Defense in the player's own town, which acts as both sides. This path waits on
    /// GameWorld.CurrentTown rather than on the local town.
    /// </summary>
    IEnumerator LoadBattleNGDefense()
    {
        yield return new WaitForSeconds(0.5f);

        Town town = GameApp.GameWorld.PlayerTown;
        BattleSettlement settlement = town.StartForBattle(EBattleType.NGDefense);
        GameApp.BattleSystem.EnterBattle(town, town, settlement);
        GameApp.GameGui.CloseUI(EUiPanel.MainMenu);
        GameApp.GameGui.OpenUI(EUiPanel.Combat);
        yield return new WaitForSeconds(0.2f);
        while (!GameApp.GameWorld.CurrentTown.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }

        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
    }
    IEnumerator LoadBattleNGAttack()
    {
        yield return new WaitForSeconds(0.5f);

        // Pve.GetOneEnemy supplies the opponent's town data. This attack does not wait on
        // mEnemyTown.
        Pve pve = new Pve();
        CS_Town pve_town = pve.GetOneEnemy();

        EBattleType type = EBattleType.NGAttack;

        // Any "Test" attribute, whatever its value, swaps the enemy for the player's own town
        // converted by TransFormTown(true) and sets the type to Test. GetOneEnemy has still been
        // called before this check.
        if (Attribute.Contains("Test"))
        {
            pve_town = GameApp.GameWorld.PlayerTown.TransFormTown(true);
            type = EBattleType.Test;
        }

		// A fresh Town is built from the CS_Town data. It is this object whose mIsInitOver is
		// awaited below.
		Town town = new Town();
		town.LoadTownInfo(pve_town);

		BattleSettlement settlement = GameApp.GameWorld.PlayerTown.StartForBattle(type);
		GameApp.BattleSystem.EnterBattle(GameApp.GameWorld.PlayerTown, town, settlement);
        GameApp.GameGui.CloseUI(EUiPanel.PveMenu);
        GameApp.GameGui.OpenUI(EUiPanel.Combat);
        PveLevelManager.Instances.HidePveLevel();
        yield return new WaitForSeconds(0.2f);
        while (!town.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }


        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
    }
    IEnumerator LoadVisit()
    {
        yield return new WaitForSeconds(0.5f);

        // VisitType 1 sends a friend visit request and EVisitType.Personal sends a stranger visit
        // request, both using the PlayerId and RegionName attributes. Any other value sends no
        // request, yet the loop below still waits for mEnemyTown.
        int visitType = Attribute.Int("VisitType");

        if (visitType == 1)
        {
            GameApp.GameWorld.RequestVisitFriend(Attribute.Int("PlayerId"),Attribute.String("RegionName"));
        }
        else if(visitType == (int)EVisitType.Personal)
        {
            GameApp.GameWorld.RequestVisitStranger(Attribute.Int("PlayerId"), Attribute.String("RegionName"));
        }



        GameApp.GameGui.CloseUI(EUiPanel.MainMenu);
        GameApp.GameGui.CloseUI(EUiPanel.Mail);
        GameApp.GameGui.CloseUI(EUiPanel.Rank);
        GameApp.GameGui.CloseUI(EUiPanel.PveMenu);
        PveLevelManager.Instances.HidePveLevel();
        Town town = null;
        while (true)
        {
            if (GameApp.GameWorld.mEnemyTown != null)
            {
                town = GameApp.GameWorld.mEnemyTown;
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.PlayMusic("Music_Home", true);

        // The visited town becomes the current town, and the later init wait checks CurrentTown.
        GameApp.GameWorld.SetCurrentTown(town, true);

        XTable att = new XTable();
        att["VisitType"] = visitType;
        // The visit type is passed on to the Visit panel in an argument table.
        GameApp.GameGui.OpenUI(EUiPanel.Visit, att);
        yield return new WaitForSeconds(0.2f);
        while (!GameApp.GameWorld.CurrentTown.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.GameWorld.CurrentTown.ResetMonstersObject();


        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        // Cleared after the visit is shown, so later coroutines that poll mEnemyTown do not pick
        // up the visited town.
        GameApp.GameWorld.mEnemyTown = null;
    }
    /// <summary>
    /// Leaves a visit. It closes the Visit panel, makes the player's town current, opens the main
    /// menu and, once the curtain is open, reopens the dynamic panel.
    /// </summary>
    IEnumerator LoadVisitGoHome()
    {
        yield return new WaitForSeconds(0.5f);

        GameApp.GameGui.CloseUI(EUiPanel.Visit);
        GameApp.GameWorld.SetCurrentTown(GameApp.GameWorld.PlayerTown);
        GameApp.GameGui.OpenUI(EUiPanel.MainMenu);
        yield return new WaitForSeconds(0.2f);
        while (!GameApp.GameWorld.CurrentTown.mIsInitOver)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.GameWorld.PlayerTown.ResetMonstersObject();
        GameApp.PlayMusic("Music_Home", true);


        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        GameApp.GameGui.OpenDynamicPanel();
    }
    /// <summary>
    /// Castle-intrude challenge. It follows the same search-and-fallback pattern as
    /// LoadBattleOnline, but the search is triggered by CastleIntrude.Challenge().
    /// </summary>
    IEnumerator LoadCastleIntrude()
    {
        GameApp.GameGui.OpenUI(EUiPanel.BoxCollider);
        yield return new WaitForSeconds(0.5f);

        GameApp.GameWorld.mEnemyTown = null;
        GameApp.ActivitiesSystem.CastleIntrude.Challenge();
        Town town = null;
        bool searchSuccess = false;
        while (true)
        {
            if (GameApp.GameWorld.mEnemyTown != null)
            {
                town = GameApp.GameWorld.mEnemyTown;
                searchSuccess = true;
                break;
            }
            if (PanelMsg != null && PanelMsg.Contains("SearchRes"))
            {
                PanelMsg = null;
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        if (searchSuccess)
        {
            // A heart is deducted only when a town was found. A failed challenge costs nothing.
            GameApp.GameWorld.PlayerTown.ReductHeart(1);
            BattleSettlement settlement = GameApp.GameWorld.PlayerTown.StartForBattle(EBattleType.CastleIntrude);
            GameApp.BattleSystem.EnterBattle(GameApp.GameWorld.PlayerTown, town, settlement);
            GameApp.GameGui.CloseUI(EUiPanel.Mail);
            GameApp.GameGui.CloseUI(EUiPanel.ActivityCastleIntrude);
            GameApp.GameGui.CloseUI(EUiPanel.PveMenu);
            GameApp.GameGui.OpenUI(EUiPanel.Combat);
            PveLevelManager.Instances.HidePveLevel();
            yield return new WaitForSeconds(0.2f);
            while (!town.mIsInitOver)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            // Unlike LoadBattleOnline's failure path, this one does not reset the home town's
            // monsters.
            GameApp.GameWorld.SetCurrentTown(GameApp.GameWorld.PlayerTown);
            yield return new WaitForSeconds(0.2f);
            while (!GameApp.GameWorld.CurrentTown.mIsInitOver)
            {
                yield return new WaitForSeconds(0.1f);
            }
            GameApp.PlayMusic("Music_Home", true);
        }




        animation.PlayQueued("Open", QueueMode.CompleteOthers);
        while (animation.IsPlaying("Open"))
        {
            yield return new WaitForSeconds(0.1f);
        }

        GameApp.GameGui.CloseUI(EUiPanel.Curtain);
        GameApp.GameGui.CloseUI(EUiPanel.BoxCollider);
    }
}
