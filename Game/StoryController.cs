/*
 * Plays scripted dialogue stories on three NPC talk panels, one step at a time. StartStory blocks
 * map ray hits, activates the panels, has OnStart build an ordered step list for the given story
 * id, and starts the Begin coroutine. Begin turns each step into a dictionary in the single
 * mMessage slot and then waits until that slot is empty again. Meanwhile Update calls
 * ExecuteAction every frame to carry out the pending step, which can take several frames for
 * clicks, animations and waits. FindObj resolves scene paths and caches the objects it finds, and
 * after the last step Update hides the panels and turns ray hits back on.
 */
using Story;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;




public class StoryController : MonoBehaviour 
{
    /// <summary>
    /// The step list for the current story. OnStart replaces it on each StartStory, and Begin reads
    /// node.mChilds.Count again on every pass of its loop, so it always walks whatever list this
    /// field holds at that moment.
    /// </summary>
    private Node node = null ;

    //新手引导
    public GameObject NPCTalk;

    /// <summary>
    /// Inspector reference to the second panel. StartStory activates it and ExecuteAction
    /// deactivates it when the story is over. The story steps do not use this field; they reach the
    /// panel by the scene path NPCtalk2 through FindObj.
    /// </summary>
    public GameObject NPCTalk2;

    /// <summary>
    /// Third panel, handled the same way as NPCTalk2. Steps address it by the path NPCtalk3.
    /// </summary>
    public GameObject NPCTalk3;

    /// <summary>
    /// Cache for FindObj, keyed by the exact path string a step passes, so NPCtalk3 and
    /// NPCtalk3/Black are separate entries. The cache lives as long as this component, so
    /// references found during one story are reused by the next.
    /// </summary>
    private Dictionary<string ,GameObject > mGameObjects = new Dictionary<string, GameObject>();


    /// <summary>
    /// The one step waiting for ExecuteAction, or null when none is pending. Its type entry picks
    /// the branch, and the other entries are boxed values that each branch casts back to the type
    /// its builder stored. Begin writes it only while it is null, and ExecuteAction sets it back to
    /// null when the step completes.
    /// </summary>
    private Dictionary<string ,object > mMessage = null;

    /// <summary>
    /// Progress of the current click step: 0 before the listener is attached, 1 while waiting for a
    /// tap, 2 after the tap. OnClick or the mClickGameObject check moves it from 1 to 2, and
    /// ExecuteAction puts it back to 0 as the step ends, so the next click step starts from 0.
    /// </summary>
    private  int mIsClick = 0;

    /// <summary>
    /// True from the frame a non-looping clip is started until the frame that sees it stopped. One
    /// flag serves all play steps, which works because Begin never has two steps pending at once.
    /// </summary>
    private bool mIsPlay = false;

    /// <summary>
    /// Set by Begin once every step has been handed over, and cleared by StartStory. While it is
    /// true and no step is pending, ExecuteAction hides the three panels and calls StartRayHit on
    /// every frame until the next StartStory.
    /// </summary>
    private bool mIsRunOver = false ;

    /// <summary>
    /// 是否NG过
    /// </summary>
    private static bool mIsNGing = false  ;

    /// <summary>
    /// 是否完成防守的战斗
    /// </summary>
    private bool mIsBattleDefenseEnd = false ;

    /// <summary>
    /// 是否完成进攻的战斗
    /// </summary>
    private bool mIsBattleAttackEnd = false ;

    //点击对象
    private GameObject mClickGameObject = null ;

    /// <summary>
    /// Build type stored by the openBuild step. It stays None until such a step runs.
    /// </summary>
    private BuildController.BuildType mBuildType = BuildController.BuildType.None;

    /// <summary>
    /// Flag consumed by the ChangeBornPosition wait step. The wait holds until the flag is true and
    /// then sets it back to false.
    /// </summary>
    private static bool mIsChangeBornPosition = false ;

    //是否是第一次发兵
    private static bool mIsSendHero = false ;

    /// <summary>
    /// 是否可点击
    /// </summary>
    private static bool mIsCanClick = true ;

    /// <summary>
    /// Seconds spent so far in the current looping play step, summed from Time.deltaTime. A value
    /// of 0 marks the first frame, which is the only frame that issues CrossFade. At a steady 60
    /// frames per second it reaches 0.5 after about 30 frames.
    /// </summary>
    private float mAnimationLoopTime = 0 ;

    /// <summary>
    /// This builds the ordered list of steps for one story. A typical dialogue line for one panel
    /// goes Show, Say a localization key, Play a face animation, Play the slide-in, wait for a
    /// Click on its Black overlay, Play the slide-out, then Hidden. Steps run strictly in the order
    /// they are added.
    /// </summary>
    private void OnStart(int storyId)
    {
        // A fresh Node is made on each call, so steps from an earlier story never carry over into
        // this one.
        node = new Node();

        // Logs every requested id, including ids that match no case below.
        Debug.Log("OnStart :" + storyId);

        // Cases 1 to 16 each describe one story. Every case opens by hiding all three panels, runs
        // speaking turns, and ends with the last speaker's panel hidden. The Say keys follow the
        // storyNNN pattern and climb through the cases, with some numbers skipped between stories.
        switch (storyId)
        {
            //镇长
            case 1:
                
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                // Say sets the localization key before NPCIn plays, so the text is already in
                // place when the panel slides in.
                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story001"));

                // The face clip plays on the panel's NpcFaceLift child before the slide-in. The
                // play step holds the sequence until the clip ends, or for 0.5 seconds if the clip
                // loops, so NPCIn starts only after that.
                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));

                // NPCIn plays on the panel root and blocks like any other play step, so the Click
                // below is not armed until the panel has finished sliding in.
                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                // The Click step waits on the panel's Black child. A tap ends the step through
                // OnClick, which needs a UIButton on Black; without one no listener is attached
                // and the step stays in its waiting state.
                node.Add(NodeChild.Click("NPCtalk3/Black"));

                // NPCOut also blocks until its clip ends, so the panel is hidden only after the
                // slide-out has been seen.
                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                // Once hidden, a panel can be shown again only through the reference FindObj
                // cached earlier, because GameObject.Find skips inactive objects. The opening
                // Hidden step of each story caches all three panels while StartStory has them
                // active.
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3"}));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Say completes in one frame: it looks up the label by its path and hands the key
                // to the label's UILocalize component.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story002"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand9"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        
                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk"}));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story003"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand4"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));
                
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story004"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand8"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
                // NPCTalkOut followed by NPCTalkIn keeps the same panel up while its line changes
                // between two clicks, instead of playing NPCOut, hiding it and showing it again.
                node.Add(NodeChild.Click("NPCtalk/Black"));
                
                // The next key is set only after NPCTalkOut has finished, because the play step
                // blocks until its clip ends.
                node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story005"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk"}));
                // Story 1 pairs five Say steps, story001 to story005, with five Click steps, so
                // the player taps five times before the step list runs out.
                break;
            //指挥官
            case 2:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2"}));

                // Story 2 opens on NPCtalk2 and passes turns among NPCtalk2, NPCtalk and NPCtalk3.
                // Each turn repeats the same Show, Say, face clip, NPCIn, Click, NPCOut and Hidden
                // pattern as story 1.
                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story007"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceLift", "Stand9"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2"}));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story008"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand8"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));
                
                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk"}));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story009"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceLift", "Stand3"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story010"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));
                
                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story011"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                // The NPCtalk3 turn holds two lines, story011 and story012, with the panel kept on
                // screen by NPCTalkOut and NPCTalkIn.
                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story012"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand5"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));
                // Six Say steps, story007 to story012, with six Click steps, so six taps finish
                // story 2.
                break;
            //铁匠
            case 3:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //铁匠出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 3 opens on NPCtalk with the Stand6 face clip. Each turn hides its panel
                // before the next panel is shown, so only one panel is active at a time.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story014"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand6"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story015"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story016"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand18"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));
                
                // The last turn keeps NPCtalk up for two lines, story016 and story017, with a face
                // change between them.
                node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
                
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story017"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));
                
                node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));


                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));
                // Four Say steps, story014 to story017, and four clicks.
                break;
            //沉思
            case 4:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 4 opens on NPCtalk and then alternates NPCtalk2 and NPCtalk3, one line per
                // turn.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story019"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand1"));
                // Each play step runs to its end before the next begins, so this NPCIn waits for
                // the face clip just above.
                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story020"));

                // In this story NPCtalk2 uses the NpcFaceRight child, not NpcFaceLift. Play only
                // finds whichever of the two children exists in the scene.
                node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand9"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story021"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand2"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));
                
                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));
                
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));
                
                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story022"));

                // The second NPCtalk2 turn again uses NpcFaceRight, matching the first turn on
                // that panel in this story.
                node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand3"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story023"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand5"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));
                
                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));
                // Five Say steps, story019 to story023, each closed by its own click.
                break;
            //镇长
            case 5:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 5 opens on NPCtalk with the Stand10 face clip.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story025"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand10"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
                
                node.Add(NodeChild.Click("NPCtalk/Black"));
               
                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
               
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story026"));

                // NPCtalk2 uses NpcFaceRight in this story as well.
                node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand8"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));
                
                node.Add(NodeChild.Click("NPCtalk2/Black"));
                
                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));
                
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2" }));
                
                 //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));
                
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story027"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand18"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));
                
                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story028"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand4"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story029"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
                
                node.Add(NodeChild.Click("NPCtalk/Black"));
                
                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));
                // Five turns of one line each: keys story025 to story029 and five clicks.
                break;
            //镇长赠送500金币
            case 6:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 6 opens on NPCtalk and then moves to NPCtalk3 for a two-line turn.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story030"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand6"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story031"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));
                
                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story032"));

                // Stand1 is played again for the second line. A non-looping clip is started again
                // through Play, while a looping one is crossfaded again once the loop timer is
                // back at 0.
                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));
                
                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));
                
                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story033"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story034"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceLift", "Stand2"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story035"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand5"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));
               
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));
                // Six Say steps, story030 to story035, and six clicks.
                break;
            //法师
            case 7:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //法师出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 7 has NPCtalk speak once and then gives NPCtalk3 four lines in a row.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story037"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand6"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story038"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                // NPCtalk3 stays up from story038 to story041. Each change of line is wrapped in
                // NPCTalkOut and NPCTalkIn, so three such pairs separate four lines.
                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story039"));
                //角色叹一口气
                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand2"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));
                
                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story040"));
                
                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand2"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story041"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand5"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCTalkIn"));
                
                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));
                // Five keys, story037 to story041, and five clicks.
                break;
            //指挥官来访问
            case 8:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //法师出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 8 alternates NPCtalk and NPCtalk3, one line per turn.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story043"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand3"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story044"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story045"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand6"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));
               
                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story046"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand2"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));
                //主角叹口气
                node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));
                // Four keys, story043 to story046, and four clicks.
                break;
            //指挥官来防守
            case 9:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 9 starts on NPCtalk and then gives NPCtalk2 a two-line turn, story049 and
                // story050.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story048"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story049"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceLift", "Stand8"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story050"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceLift", "Stand5"));
                
                node.Add(NodeChild.Play("NPCtalk2", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story051"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand5"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story052"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceLift", "Stand3"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2"}));
                // Five keys, story048 to story052, and five clicks.
                break;
            //指挥官来进攻
            case 10:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //法师出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 10 runs NPCtalk, then NPCtalk3, then a two-line turn on NPCtalk2 with
                // story056 and story057.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story054"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand4"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));


                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story055"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand5"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story056"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceLift", "Stand4"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));
                
                node.Add(NodeChild.Click("NPCtalk2/Black"));
                
                node.Add(NodeChild.Play("NPCtalk2", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story057"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceLift", "Stand3"));
                
                node.Add(NodeChild.Play("NPCtalk2", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2" }));
                // Four keys, story054 to story057, and four clicks.
                break;
            //指挥官来进攻
            case 11:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 11 alternates NPCtalk and NPCtalk3 over five single-line turns.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story058"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand1"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story059"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand3"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story060"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand6"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story061"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story062"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                // Five keys, story058 to story062, and five clicks.
                break;
            //镇长憧憬到先祖
            case 12:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 12 runs NPCtalk and NPCtalk3 once each, then ends with NPCtalk holding two
                // lines, story066 and story067.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story064"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story065"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand2"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story066"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand18"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
                
                node.Add(NodeChild.Click("NPCtalk/Black"));
                
                node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story067"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand2"));
                
                node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));
                // Four keys, story064 to story067, and four clicks.
                break;
            //先祖赠送50000金币
            case 13:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 13 alternates NPCtalk and NPCtalk3, one line per turn.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story069"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story070"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story071"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story072"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand5"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));
                
                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));
                // Four keys, story069 to story072, and four clicks.
                break;
            //铁匠没钱了，但是来访问
            case 14:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //铁匠出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                // Story 14 opens on NPCtalk3 and runs six single-line turns across all three
                // panels.
                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story074"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story075"));

                // NPCtalk2 uses NpcFaceRight for its one turn in this story.
                node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand9"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story076"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand6"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //铁匠出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story077"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand4"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story078"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand8"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //铁匠出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story079"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand5"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));
                // Six keys, story074 to story079, and six clicks.
                break;
            //镇长来挑逗
            case 15:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                // Story 15 is the longest here: ten keys, story080 to story089, and ten clicks.
                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story080"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand2"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //指挥过出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story081"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand3"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story082"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                // The NPCtalk turn from story082 to story085 chains three NPCTalkOut and NPCTalkIn
                // pairs, so four lines share one slide-in and one slide-out.
                node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story083"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));
                
                node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story084"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand18"));

                node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story085"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand9"));

                node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story086"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand3"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //主角出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story087"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand18"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story088"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story089"));
                
                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand5"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));
                // The closing NPCtalk3 turn ends the story with that panel hidden.
                break;
            //指挥官被囚
            case 16:
                //隐藏所有s
                node.Add(NodeChild.Hidden(new string[] { "NPCtalk", "NPCtalk2", "NPCtalk3" }));
                
                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                // Story 16 opens on NPCtalk2 with NpcFaceRight, the face child this story uses for
                // that panel in each of its turns.
                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story091"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand8"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2"}));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story092"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand8"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story093"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand8"));

                node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));

                //法师出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk3" }));

                node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "story094"));

                node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand4"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk3/Black"));

                node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk3" }));

                //指挥官出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk2" }));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story095"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk2/Black"));

                // NPCtalk2 keeps its panel up for story095 and story096.
                node.Add(NodeChild.Play("NPCtalk2", "NPCTalkOut"));

                node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "story096"));

                node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand9"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCTalkIn"));
                
                node.Add(NodeChild.Click("NPCtalk2/Black"));

                node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk2"}));

                //镇长出现
                node.Add(NodeChild.Show(new string[] { "NPCtalk" }));

                node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "story097"));

                node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));

                node.Add(NodeChild.Play("NPCtalk", "NPCIn"));

                node.Add(NodeChild.Click("NPCtalk/Black"));

                node.Add(NodeChild.Play("NPCtalk", "NPCOut"));

                node.Add(NodeChild.Hidden(new string[] { "NPCtalk" }));
                // Seven keys, story091 to story097, and seven clicks.
                break;
        }
    }


    /// <summary>
    /// This blocks map ray hits for the whole story, and Update turns them back on once mIsRunOver
    /// is set. The panels are activated before OnStart so that later FindObj calls can find their
    /// children.
    /// </summary>
    public void StartStory(int storyId)
    {
        // Cleared so that Update, which hides the panels while this flag is true, leaves them up
        // for this story.
        mIsRunOver = false ;

        // Ray hits stay blocked until ExecuteAction calls StartRayHit after the last step has
        // completed.
        PveLevelManager.Instances.CloseRayHit();

        NPCTalk.SetActive(true);
        NPCTalk2.SetActive(true);
        NPCTalk3.SetActive(true);

        // OnStart must fill node before Begin starts, because Begin reads node.mChilds right away.
        // An unknown storyId leaves node empty, so Begin ends at once and the story finishes with
        // nothing shown.
        OnStart(storyId);
        // Started by name through the string overload. A second StartStory while a story is
        // running starts another Begin beside the first.
        StartCoroutine("Begin");
    }

    /// <summary>
    /// Drives every step. Steps that span frames, such as clicks, play steps and waits, make
    /// progress only through this per-frame call.
    /// </summary>
    private void Update()
    {
        ExecuteAction();
    }

    /// <summary>
    /// Does one frame of work: it either advances the pending step or, when the story is over and
    /// nothing is pending, restores the scene.
    /// </summary>
    private void ExecuteAction()
    {
        // mMessage holds at most one pending step. Each case either returns early, keeping the
        // step pending for the next frame, or falls through to clear it at the bottom, which
        // releases Begin.
        if (mMessage != null)
        {
            // The type string chooses the branch. An unknown type falls to default and is cleared
            // at once, so it costs one frame.
            string type =(string)mMessage["type"];
            switch(type)
            {
                case "hidden":
                    // The cast matches the string array the Hidden builder stored under objs.
                    string[] hiddenObjs = (string[])mMessage["objs"];
                    for (int i = 0; i < hiddenObjs.Length; i ++)
                    {
                        // Empty names are skipped, and names that cannot be found are ignored, so
                        // Hidden and Show always finish in one frame.
                        if(hiddenObjs[i].Length > 0)
                        {
                            GameObject go = FindObj(hiddenObjs[i]);
                            // SetActive(false) on a panel also hides all of its children,
                            // including the label and face objects that later steps use.
                            if(go != null)
                            {
                                go.SetActive(false);
                            }
                        }
                    }
                    break;
                case "show":
                    // Mirrors the hidden branch with SetActive(true) and also finishes in the same
                    // frame.
                    string[] showObjs = (string[])mMessage["objs"];
                    for (int i = 0; i < showObjs.Length; i ++)
                    {
                        if(showObjs[i].Length > 0)
                        {
                            GameObject go = FindObj(showObjs[i]);
                            if(go != null)
                            {
                                // SetActive(true) makes the object visible only if its parents are
                                // active too; its own active flag is set either way.
                                go.SetActive(true);
                            }
                        }
                    }
                    break;
                case "click":
                    //判断脚本是否已经把监听加入对象
                    string clickObj = (string)mMessage["obj"];
                    // FindObj runs on every frame of the click step; after the first success it is
                    // a cache lookup.
                    GameObject _go = FindObj(clickObj);

                    // Click steps run over three frames in a small state machine: 0 attaches the
                    // listener, 1 waits for a tap, 2 resets to 0 and then lets the step finish.
                    // mMessage stays set until state 2, so Begin does not move on.
                    if(mIsClick == 0)
                    {
                        if(_go != null)
                        {
                            if(_go.GetComponent<UIButton>() != null)
                            {
                               // The listener is added every time a click step begins and is never
                               // removed, so a button reused by later click steps collects one
                               // more OnClick delegate each time.
                               _go.GetComponent<UIButton>().onClick.Add(new EventDelegate(this.OnClick));
                            }
                            // mIsClick only moves to 1 when the object exists. If the object is
                            // missing, the step retries FindObj on every frame and stays in state
                            // 0.
                            mIsClick = 1 ;
                        }
                        return ;
                    }
                    else if(mIsClick == 1)
                    {
                        // mClickGameObject is compared by reference. A match counts as a tap
                        // without going through OnClick.
                        if(mClickGameObject != null && mClickGameObject == _go)
                        {
                            // State 2 set here is seen on the next frame, which resets it and ends
                            // the step.
                            mIsClick = 2;
                        }

                        // ButtonFinishNow also counts as tapped once the town's MonsterPopula
                        // reaches 10. For example, with 9 monsters the step keeps waiting, and
                        // with 10 it moves to state 2 on this frame.
                        if(mIsClick == 1 && _go.name.Equals("ButtonFinishNow"))
                        {
                            // MonsterPopula is read from the current town on every waiting frame.
                            if(GameApp.GameWorld.CurrentTown.MonsterPopula < 10)
                            {
                                return ;
                            }
                            mIsClick = 2 ;
                        }
                        return ;
                    }
                    else if(mIsClick == 2)
                    {
                        // Resetting before the step clears lets the next click step start from
                        // state 0. A tap on frame N sets state 2, and frame N+1 ends the step.
                        mIsClick = 0 ;
                    }
                    break;
                case "play":
                    
                    // obj is a scene path such as a panel root or its face child, and animation is
                    // the clip name to play on it.
                    string playObj = (string)mMessage["obj"];
                    string animationName = (string)mMessage["animation"];
                    GameObject tgo = FindObj(playObj);
                    // If the object is not found, none of the branches below returns, so the step
                    // is cleared on this frame without playing anything.
                    if(tgo != null)
                    {
                    // The Animation component is taken from the object named in the step, such as
                    // the panel root for NPCIn or the face child for a Stand clip.
                    Animation _animation = tgo.GetComponent<Animation>();
                    // Looping clips never stop playing by themselves, so after a 0.5 second timer
                    // the step is treated as done and the loop keeps running. Other clips hold the
                    // step until IsPlaying turns false.
                    if(_animation.GetClip(animationName).wrapMode == WrapMode.Loop)
                    {
                        // CrossFade starts only on the first frame of the loop timer. The timer
                        // accumulates deltaTime and resets to 0 once it reaches 0.5, ready for the
                        // next looping step.
                        if(mAnimationLoopTime == 0)
                            _animation.CrossFade(animationName);
                        // Worked example: with a deltaTime of 0.2, the timer reads 0.2, then 0.4,
                        // then 0.6; the third frame resets it to 0 and lets the step end.
                        mAnimationLoopTime += Time.deltaTime ;
                        if(mAnimationLoopTime >= 0.5f)
                        {
                            mAnimationLoopTime = 0 ;
                        }
                        else
                        {
                            return ;
                        }
                    }
                    else
                    {
                        // mIsPlay decides whether this frame starts the clip or checks on it.
                        if(!mIsPlay)
                        {
                            // Non-looping clips are started once and mIsPlay is set. The next
                            // frames poll IsPlaying, and mIsPlay is cleared when the clip ends, so
                            // the following Play step starts fresh.
                            _animation.Play(animationName);
                            mIsPlay = true ;
                            return ;
                        }
                        else if(mIsPlay)
                        {
                            // Polled on each following frame. The frame that sees the clip stopped
                            // clears mIsPlay and lets the step end.
                            if(!_animation.IsPlaying(animationName))
                            {
                                 mIsPlay = false ;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    }
                    break;
                case "say":
                    string sayObj = (string)mMessage["obj"];
                    // content is the localization key the label should show, such as story001.
                    string content = (string)mMessage["content"];

                    GameObject go_1 = FindObj(sayObj);
                    if(go_1 != null)
                    {
                        // The label is assumed to have a UILocalize component. Without one,
                        // GetComponent returns null and SetKey throws.
                        go_1.GetComponent<UILocalize>().SetKey(content);
                    }
                    break;
                case "move":
                    
                    // obj is the path of the object to place, and tobj the path of the object it
                    // is placed at.
                    string moveObj = (string)mMessage["obj"];
                    string targetObj = (string)mMessage["tobj"];
                    Vector3 tPosition = (Vector3)mMessage["tPosition"];    //N.B相对位置
                    // rotation holds Euler angles in degrees.
                    Vector3 rotation = (Vector3)mMessage["rotation"];

                    GameObject moveObj_1 = FindObj(moveObj); 
                    GameObject targetObj_1 = FindObj(targetObj);
                    if (moveObj_1 != null && targetObj_1 != null)
                    {
                        // Targets outside the UI layer are offset in world space. UI targets are
                        // projected from the main camera to the screen and back through the NGUI
                        // camera, and the moved object keeps its own z.
                        if (targetObj_1.layer != (int)VellelioGameLayer.VELLELIO_UI)
                        {
                            // Example: a target at (1, 2, 0) with tPosition (0, 0.5, 0) puts the
                            // mover at (1, 2.5, 0).
                            moveObj_1.transform.position = targetObj_1.transform.position + tPosition;                            
                        }
                        else
                        {
                            Vector3 position = Camera.main.WorldToScreenPoint(targetObj_1.transform.position);
                            // The way back goes through UICamera.currentCamera, so the result
                            // depends on which camera NGUI reports as current on this frame.
                            Vector3 result = UICamera.currentCamera.ScreenToWorldPoint(position);
                            // Only x and y of the projected point are kept.
                            Vector3 targetPosition = new Vector3(result.x,result.y ,moveObj_1.transform.position.z);
                            moveObj_1.transform.position = targetPosition + tPosition;
                        }
                        // The rotation is absolute: it is reset to identity first, then the given
                        // Euler angles are applied.
                        moveObj_1.transform.localRotation = Quaternion.identity;
                        // Transform.Rotate with a Vector3 turns by these Euler angles in degrees
                        // in local space by default.
                        moveObj_1.transform.Rotate(rotation);
                    }
                    else
                    {
                        // A missing mover or target keeps the step pending and retries FindObj on
                        // each frame.
                        return ;
                    }
                    break;
                case "openBox":
                    // Same lookup loop as the hidden and show branches, but it switches colliders
                    // instead of active state.
                    string[] openBoxObjs = (string[])mMessage["objs"];
                    for (int i = 0; i < openBoxObjs.Length; i ++)
                    {
                        if(openBoxObjs[i].Length > 0)
                        {
                            GameObject go = FindObj(openBoxObjs[i]);
                            if(go != null)
                            {
                                // Only BoxCollider is switched, and objects without one are passed
                                // over. OpenBox and CloseBox can make map objects tappable or
                                // untappable during a story.
                                BoxCollider _boxCollider = go.GetComponent<BoxCollider>();
                                if(_boxCollider != null)
                                {
                                    _boxCollider.enabled = true ;
                                }
                            }
                        }
                    }
                    break;
                case "closeBox":
                    // Mirror of openBox that disables the colliders instead.
                    string[] closeBoxObjs = (string[])mMessage["objs"];
                    for (int i = 0; i < closeBoxObjs.Length; i ++)
                    {
                        if(closeBoxObjs[i].Length > 0)
                        {
                            GameObject go = FindObj(closeBoxObjs[i]);
                            if(go != null)
                            {
                                BoxCollider _boxCollider = go.GetComponent<BoxCollider>();
                                if(_boxCollider != null)
                                {
                                    _boxCollider.enabled = false ;
                                }
                            }
                        }   
                    }
                    break;
                case "wait":
                    // The stored value is a WaitType boxed as an object. Casting it to int works
                    // because unboxing an enum as its underlying type is allowed.
                    WaitType _waitType = (WaitType)((int)mMessage["waitType"]);
                    switch(_waitType)
                    {
                        case WaitType.LoadingOk :
                            // The story waits until the resource loader reports a Progress of
                            // exactly 1.
                            if(GameApp.ResLoader.Progress != 1)
                            {
                                return ;
                            }
                            break;
                        case WaitType.CreateAccount :
                            // The story waits until the account is registered and the player town
                            // exists and has finished initializing.
                            if(!GameApp.AccountSystem.IsRegistered() || GameApp.GameWorld.PlayerTown == null || 
                                (GameApp.GameWorld.PlayerTown != null && !GameApp.GameWorld.PlayerTown.mIsInitOver) )
                            {
                                return ;
                            }
                            break;
                        case WaitType.CreateMonster :
                            // The story holds until the current town has at least 8 monsters: 7
                            // keeps it waiting, and 8 lets it go on.
                            if(GameApp.GameWorld.CurrentTown.MonsterPopula < 8)
                            {
                                return ;
                            }
                            break;
                        case WaitType.ProducingMonster :
                            // count sums the queued values of every barracks, each barracks summed
                            // first. Example: two barracks queuing 2 and 1 give a count of 3.
                            int count = 0 ;
                            foreach(Barracks barracks in GameApp.GameWorld.CurrentTown.Barracks)
                            {
                                int sum =0 ;
                                foreach(int _count in barracks.MonstersProducting.Values)
                                {
                                    sum += _count ;
                                }
                                count += sum ;
                            }

                            // Monsters still being produced in every barracks count toward the
                            // limit of 8. For example, 5 in town plus 3 queued is enough to go on.
                            if(GameApp.GameWorld.CurrentTown.MonsterPopula + count < 8)
                            {
                                return ;
                            }
                            break;
                        case WaitType.NpcDefenseEnd:
                            // The battle-end flags are consumed here, so one finished battle
                            // releases only one wait. Nothing shown sets them, so they must be set
                            // from elsewhere in the class.
                            if(mIsBattleDefenseEnd == false)
                            {
                                return ;
                            }
                            mIsBattleDefenseEnd = false ;
                            break ;
                        case WaitType.NpcAttackEnd:
                            if(mIsBattleAttackEnd == false)
                            {
                                return ;
                            }
                            mIsBattleAttackEnd = false ;
                            break;
                        case WaitType.SendMonster:
                            // This waits while the first expedition army holds more than 7 entries
                            // and goes on once it has 7 or fewer.
                            if(GameApp.GameWorld.PlayerTown.ExpeditionsArmy[0].Count > 7)
                            {
                                return ;
                            }
                            break ;
                        case WaitType.ChangeBornPosition :
                            // This flag and mIsSendHero are static, so a value set while no story
                            // is waiting stays until the next matching wait, even across
                            // instances.
                            if(mIsChangeBornPosition == false)
                            {
                                return ;
                            }
                            mIsChangeBornPosition = false ;
                            break;
                        case WaitType.SendHero:
                            if(mIsSendHero == false)
                            {
                                return ;
                            }
                            mIsSendHero = false ;
                            break;
                        default:   
                            break;
                    }
                    
                    break;
                case "start":
                    // Read back through an int cast, the same way as waitType.
                    StartType _startType = (StartType)((int)mMessage["startType"]);
                    switch(_startType)
                    {
                        case StartType.InputName:
                             // InputName does nothing here, and the step ends on this frame.
                             break ;
                        case StartType.NpcDefense :
                            //NPC防御

                            //NPC遗弃麾下怪物
                            GameApp.GameWorld.PlayerTown.mNpcManager.InitNGBattle();
                            // InitNGBattle must run before the curtain opens, so the guided
                            // defense battle starts with the NPC setup already in place.
                            XTable tNGData = new XTable();
                            // The Curtain panel receives the battle type in an XTable under the
                            // key BattleType.
                            tNGData["BattleType"] = (int)NextScene.BattleNGDefense;
                            // The step ends on this frame; it does not wait for the battle itself.
                            GameApp.GameGui.OpenUI(EUiPanel.Curtain, tNGData);
                            
                            break ;
                        case StartType.NpcAttack :
                            XTable tNG2Data = new XTable();
                            tNG2Data["BattleType" ] = (int)NextScene.BattleNGAttack;
                            // Same as NpcDefense but with the attack battle type and no NPC setup
                            // beforehand.
                            GameApp.GameGui.OpenUI(EUiPanel.Curtain, tNG2Data);
                            break ;
                        case StartType.CanClick :
                            // Sets the static flag back to true, and the step ends at once.
                            mIsCanClick = true ;
                            break;
                        case StartType.CannotClick:
                            // mIsCanClick is static and is only written here. Other code can read
                            // it to block taps while a story is running.
                            mIsCanClick = false ;
                            break;
                        case StartType.ShowBornPosition:
                            // The step ends as soon as this call returns.
                            GameApp.BattleSystem.Assist.ShowCanBornPosition();
                            break;
                        default:
                            break ;
                    }
                    break;
                case "openBuild":
                    // Cast back through int, as for the other enum entries.
                    BuildController.BuildType _buildType = (BuildController.BuildType)((int)mMessage["buildType"]);
                    // Only the build type is stored. This step does not open anything by itself.
                    mBuildType = _buildType;
                    break;
                case "ocScrollView":
                    string scrollViewObj = (string)mMessage["obj"];
                    bool isEnabled = (bool)mMessage["boolValue"];
                    // A missing object keeps the step pending, and it is looked up again on each
                    // frame.
                    GameObject scrollViewTarget = FindObj(scrollViewObj);
                    if(scrollViewTarget == null)
                    {
                        return ;
                    }
                    // If the object has no UIScrollView, GetComponent returns null and setting
                    // enabled throws.
                    scrollViewTarget.GetComponent<UIScrollView>().enabled = isEnabled;
                    break;
                case "battlePause" :
                    bool isPause = (bool)mMessage["boolValue"];
                    if(isPause)
                    {
                        // A BattlePause step pauses or resumes the whole game through GameApp, and
                        // it finishes on the same frame.
                        GameApp.Pause();
                    }
                    else
                    {
                        // Resume is the counterpart for a step built with false.
                        GameApp.Resume();
                    }
                    break;
                case "waitLabel":
                    string labelObj = (string)mMessage["obj"];
                    // intValue is the threshold. Example with intValue 5: a label reading 7 keeps
                    // the step waiting, 4 lets it go on, and text that is not a number also lets
                    // it go on.
                    int intValue = (int)mMessage["intValue"];
                    GameObject labelTargetObj = FindObj(labelObj);
                    if(labelTargetObj == null)
                    {
                        return ;
                    }

                    UILabel labelTarget = labelTargetObj.GetComponent<UILabel>();
                    if(labelTarget != null)
                    {
                        int labelValue = 0;
                        // The step waits while the label shows a number at least intValue. It goes
                        // on once the value drops below intValue or the text does not parse as a
                        // number. A missing label object keeps it waiting.
                        if(int.TryParse(labelTarget.text,out labelValue) && labelValue >= intValue)
                        {
                            return ;
                        }
                    }
                    // A found object without a UILabel also reaches this break and ends the step.
                    break;
                default:
                    break;
            }
            // Clearing mMessage is the only signal Begin waits on. Any branch that returns before
            // this line holds the whole story on that step.
            mMessage = null ;
        }
        else if(mIsRunOver)
        {
            // Because this is an else-if, it runs only with no step pending. The last step, which
            // Begin may still leave pending when it sets mIsRunOver, therefore completes before
            // the panels are hidden.
            NPCTalk.SetActive(false);
            NPCTalk2.SetActive(false);
            NPCTalk3.SetActive(false);
            PveLevelManager.Instances.StartRayHit();
        }
    }

    /// <summary>
    /// Each of these builders fills the single mMessage slot. It is only called after Begin has
    /// seen the slot empty, so no pending step is overwritten.
    /// </summary>
    private void Hidden(string[] objs)
    {
        Dictionary<string , object > message = new Dictionary<string, object>();
        // The type string and key names here must match the case labels and lookups in
        // ExecuteAction exactly. An unmatched type would fall to default, and a missing key would
        // throw on the dictionary lookup.
        message.Add("type","hidden") ;
        message.Add("objs",objs);
        this.mMessage = message ;
    }

    private void Show(string[] objs)
    {
        Dictionary<string,object > message = new Dictionary<string, object>();
        message.Add("type","show");
        message.Add("objs",objs);
        this.mMessage = message ;
    }

    private void Click(string obj)
    {
        Dictionary<string ,object > message = new Dictionary<string,object>();
        message.Add("type","click");
        // obj is the path of the object whose tap ends the step.
        message.Add("obj",obj);
        this.mMessage = message ;
    }

    private void Play(string obj ,string animationName)
    {
        Dictionary<string, object > message = new Dictionary<string,object >();
        message.Add("type","play");
        message.Add("obj",obj);
        message.Add("animation",animationName);
        this.mMessage =message ;
    }

    private void Say(string obj ,string content)
    {
        Dictionary<string ,object > message = new Dictionary<string,object >();
        message.Add("type","say");
        message.Add("obj",obj);
        message.Add("content",content);
        this.mMessage = message ;
    }

    private void Move(string obj ,string tobj ,Vector3 tPosition ,Vector3 rotation)
    {
        Dictionary<string ,object > message = new Dictionary<string,object>();
        message.Add("type","move");
        message.Add("obj",obj);
        message.Add("tobj" , tobj);
        // The Vector3 values are boxed here and unboxed with a Vector3 cast in ExecuteAction.
        message.Add("tPosition",tPosition);
        message.Add("rotation",rotation);
        this.mMessage = message ;
    }

    private void OpenBox(string[] objs)
    {
        Dictionary<string , object > message = new Dictionary<string, object>();
        message.Add("type","openBox") ;
        message.Add("objs",objs);
        this.mMessage = message ;
    }

    private void CloseBox(string[] objs)
    {
        Dictionary<string , object > message = new Dictionary<string, object>();
        message.Add("type","closeBox") ;
        message.Add("objs",objs);
        this.mMessage = message ;
    }

    private void Wait(WaitType waitType)
    {
        Dictionary<string ,object > message = new Dictionary<string ,object >();
        message.Add("type","wait");
        // The enum goes in boxed, and ExecuteAction reads it back through an int cast.
        message.Add("waitType",waitType);
        this.mMessage = message ;
    }

    private void StartEvent(StartType startType)
    {
        Dictionary<string ,object > message = new Dictionary<string ,object >();
        message.Add("type","start");
        // Stored boxed like waitType and read back through an int cast.
        message.Add("startType",startType);
        this.mMessage = message ;
    }

    private void OpenBuild(BuildController.BuildType buildType)
    {
        Dictionary<string , object > message = new Dictionary<string , object >();
        message.Add("type","openBuild");
        message.Add("buildType" , buildType);
        this.mMessage =message ;
    }

    private void OCScrollView(string obj ,bool boolValue)
    {
        Dictionary<string , object > message = new Dictionary<string , object >();
        message.Add("type","ocScrollView");
        message.Add("obj" ,obj);
        // boolValue enables the scroll view when true and disables it when false.
        message.Add("boolValue",boolValue);
        this.mMessage = message ;
    }

    private void BattlePause(bool boolValue)
    {
        Dictionary<string , object > message = new Dictionary<string ,object >();
        message.Add("type","battlePause");
        message.Add("boolValue" , boolValue);
        this.mMessage = message ;
    }

    private void WaitLabel(string obj ,int intValue)
    {
        Dictionary<string , object > message = new Dictionary<string, object>();
        message.Add("type","waitLabel");
        message.Add("obj",obj);
        // Boxed int, which ExecuteAction casts back to int.
        message.Add("intValue" , intValue);
        this.mMessage = message ;
    }

    /// <summary>
    /// Feeds steps from node into mMessage in list order, one at a time, and sets mIsRunOver after
    /// the last one has been handed over.
    /// </summary>
    IEnumerator Begin()
    {
        // node.mChilds.Count is read again on each pass, so the loop follows the list node
        // currently holds.
        for(int i = 0 ;i < node.mChilds.Count ; i ++)
        {
            NodeChild child = node.mChilds[i];

            // Begin polls every 0.01 seconds until Update has finished the previous step. Each
            // step is therefore executed by Update, not by the coroutine.
            while(mMessage != null)
            {
                // 0.01 seconds is shorter than a frame at 60 frames per second, so in practice
                // Begin checks again about once per frame.
                yield return new WaitForSeconds(0.01f);
            }

            // Each builder only stores a message and returns, so the loop goes straight on to the
            // next child and waits in the loop above until ExecuteAction has finished this one.
            switch(child.mType)
            {
                case NodeType.Hidden:
                    Hidden(child.mObjs);
                    break ;
                case NodeType.Show :
                    Show(child.mObjs);
                    break ;
                case NodeType.Click :
                    Click(child.mObj);
                    break ;
                case NodeType.Play :
                    // mTarget_1 carries the clip name for play steps and the localization key for
                    // say steps.
                    Play(child.mObj, child.mTarget_1);
                    break ;
                case NodeType.Say :
                    Say(child.mObj , child.mTarget_1);
                    break;
                case NodeType.Move :
                    // mVector_1 is passed as the position offset and mVector_2 as the rotation,
                    // matching Move's parameters.
                    Move(child.mObj ,child.mTarget_1 ,child.mVector_1 ,child.mVector_2);
                    break;
                case NodeType.OpenBox:
                    OpenBox(child.mObjs);
                    break;
                case NodeType.CloseBox:
                    CloseBox(child.mObjs);
                    break ;
                case NodeType.Wait:
                    Wait(child.mWaitType);
                    break;
                case NodeType.Start:
                    StartEvent(child.mStartType);
                    break;
                case NodeType.OpenBuild:
                    OpenBuild(child.mBuildType);
                    break;
                case NodeType.Free:
                    // A Free step only pauses the coroutine. It sets no message, so Update has
                    // nothing to run during the pause.
                    yield return new WaitForSeconds(child.mFreeTime);
                    break;
                case NodeType.OCScrollView:
                    OCScrollView(child.mObj ,child.mBoolValue);
                    break;
                case NodeType.BattlePause:
                    BattlePause(child.mBoolValue);
                    break;
                case NodeType.WaitLabel:
                    WaitLabel(child.mObj , child.mIntValue);
                    break;
                default:
                    // An unknown step type sets no message, so it is skipped with no delay.
                    break ;
            }
        }

        // This flag lets Update restore the map input and hide the panels. The one second wait
        // after it has no effect on the story.
        mIsRunOver = true ;

        yield return new WaitForSeconds(1);

    }

    /// <summary>
    /// Found objects are cached by name. A cached entry whose object was destroyed compares equal
    /// to null under Unity rules, so it is dropped and looked up again. Names that are not found
    /// are never cached, so they are searched for again on every call.
    /// </summary>
    private GameObject FindObj(string name)
    {
        // A path not yet in the cache is searched in the scene, and only a hit is stored.
        if(!mGameObjects.ContainsKey(name))
        {
            // GameObject.Find only returns active objects. A panel child must be active when it is
            // first looked up, which is why StartStory activates all three panels before any step
            // runs.
            GameObject go = GameObject.Find(name);
            if(go != null)
            {
                // Add cannot meet a duplicate key here, because this branch runs only when
                // ContainsKey was false.
                this.mGameObjects.Add(name , go);
            }
            else
            {
                // Misses are logged on every call, so a step that retries a missing object logs
                // once per frame.
                Debug.Log("find object is null :   " + name);
                return null ;
            }
        }
        else if(mGameObjects[name] == null)
        {
            mGameObjects.Remove(name);
            // The key is gone now, so the recursive call goes to the search branch; it recurses at
            // most once.
            return FindObj(name);
        }

        // Returns the cached object for both a fresh hit and an earlier one.
        return mGameObjects[name] ;
    }

    /// <summary>
    /// The delegate is attached to a button by the click step. A tap only counts while a click step
    /// is waiting, which is state 1.
    /// </summary>
    private void OnClick()
    {
        // Taps outside state 1 are ignored. A button that has collected several copies of this
        // delegate calls it several times per tap, and once the first call moves the state to 2
        // the others do nothing.
        if(mIsClick == 1)
        {
            mIsClick = 2;
        }
    }

}
