/*
 * Turns raw touches into taps, drags and pinches on the game view and passes them to the GUI.
 * Update runs these checks only while one of eight listed panels is active, and handles the Escape
 * key separately. One-finger input measures press time to tell a tap from a hold. Two-finger input
 * tracks the distance between the fingers from frame to frame.
 */
using System;
using UnityEngine;

public class GameInputControl : MonoBehaviour
{
    /// <summary>
    /// Presses shorter than this many seconds count as clicks.
    /// </summary>
    private float mOnclickTimeLeftMax = 0.2f;
    private float mOnclickTimeLeft;

    /// <summary>
    /// Finger distance, in screen-normalised units, from the previous two-finger frame.
    /// </summary>
    private float mTouchesRange;

    private void Update()
    {
        switch (GameApp.GameGui.ActiveUIPanel)
        {
            case EUiPanel.BuildFunction:
            case EUiPanel.BuildOKorNo:
            case EUiPanel.Combat:
            case EUiPanel.Arrows:
            case EUiPanel.MainMenu:
            case EUiPanel.Replay:
            case EUiPanel.Timing:
            case EUiPanel.Visit:
                InputCheck(Time.deltaTime);
                break;
        }

        //电话键 MENU键
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape opens the two-button window with Type 1, and only from these four panels.
                if (GameApp.GameGui.ActiveUIPanel == EUiPanel.MainMenu ||
                    GameApp.GameGui.ActiveUIPanel == EUiPanel.BuildFunction ||
                    GameApp.GameGui.ActiveUIPanel == EUiPanel.Arrows || GameApp.GameGui.ActiveUIPanel == EUiPanel.Loading)
                {
                    XTable table = new XTable();
                    table["Type"] = 1;
                    GameApp.GameGui.OpenUI(EUiPanel.WindowTwoButton, table);
                }
            }
    }

    /// <summary>
    /// 用于输入检测
    /// </summary>
    /// <param name="delta"></param>
    private void InputCheck(float delta)
    {
        // Input over a UI collider, or while clicking is blocked, never reaches the world, but it
        // still refreshes mLastHandleTime when a player town exists.
        if (UICamera.lastHit.collider != null || NGController.mIsCanClick == false)
        {
            //改变操作点击切换状态时间（玩家可视区域）
            if (GameApp.GameWorld.PlayerTown != null)
            {
                GameApp.GameWorld.mLastHandleTime = GameApp.GameSystemTime;
            }
            return;
        }
        if (GameApp.Input.Touches.Count == 1)
        {
            if (GameApp.Input.Touches[0].Phase == XTouchPase.Began)
            {
                OnPressDown();
            }
            else if (GameApp.Input.Touches[0].Phase == XTouchPase.Ended)
            {
                OnPressUp();
            }
            else if (GameApp.Input.Touches[0].Phase == XTouchPase.Moved && ! NGController.mIsNGing)
            {
                OnPressMove();
            }
            // The timer grows every frame while one finger is down, starting from the frame where
            // OnPressDown reset it.
            mOnclickTimeLeft += delta;

            //改变操作点击切换状态时间（玩家可视区域）
            GameApp.GameWorld.mLastHandleTime = GameApp.GameSystemTime;
        }
        else if (GameApp.Input.Touches.Count == 2)
        {
            if (GameApp.Input.Touches[0].Phase == XTouchPase.Began ||
                GameApp.Input.Touches[1].Phase == XTouchPase.Began)
            {
                // A finger landing or lifting takes precedence over pinching for that frame.
                OnPressDoubleDown();
            }
            else if (GameApp.Input.Touches[0].Phase == XTouchPase.Ended ||
                     GameApp.Input.Touches[1].Phase == XTouchPase.Ended)
            {
                OnPressDoubleUp();
            }
            else if (!NGController.mIsNGing)
            {
                OnPressDouble();
            }
        }
    }

    /// <summary>
    /// 用于输入检测
    /// </summary>
    private void OnPressDown()
    {
        if (GameApp.Input.Touches.Count == 1)
        {
            mOnclickTimeLeft = 0;
            GameApp.GameGui.OnPressDown();
        }
    }

    private void OnPressDoubleDown()
    {
        // Dividing by screen size keeps the distance independent of resolution; opposite corners
        // measure about 1.41.
        Vector2 v1 = new Vector2(GameApp.Input.Touches[0].Position.x/Screen.width,
            GameApp.Input.Touches[0].Position.y/Screen.height);
        Vector2 v2 = new Vector2(GameApp.Input.Touches[1].Position.x/Screen.width,
            GameApp.Input.Touches[1].Position.y/Screen.height);
        mTouchesRange = Vector2.Distance(v1, v2);
    }

    private void OnPressDoubleUp()
    {
        GameApp.GameGui.OnPressDoubleUp();
    }

    /// <summary>
    /// 用于输入检测     for mouse up
    /// </summary>
    private void OnPressUp()
    {
        if (GameApp.Input.Touches.Count == 1)
        {
            bool clicked = false;
            // A 0.15 s press reports a click, while a 0.25 s press reports a release without a
            // click.
            if (mOnclickTimeLeft < mOnclickTimeLeftMax)
            {
                clicked = true;
            }
            GameApp.GameGui.OnPressUp(clicked);
        }
        // The mouse position is reset after each release is reported.
        GameApp.Input.ResetMousePosition();
    }

    private void OnPressMove()
    {
        if (GameApp.Input.Touches.Count == 1)
        {
            GameApp.GameGui.OnPressMove(GameApp.Input.Touches[0].DeltaPosition);
        }
    }

    private void OnPressDouble()
    {
        Vector2 v1 = new Vector2(GameApp.Input.Touches[0].Position.x/Screen.width,
            GameApp.Input.Touches[0].Position.y/Screen.height);
        Vector2 v2 = new Vector2(GameApp.Input.Touches[1].Position.x/Screen.width,
            GameApp.Input.Touches[1].Position.y/Screen.height);
        float tempRange = Vector2.Distance(v1, v2);
        // A shrinking distance gives a positive zoom value, so 0.5 to 0.4 sends 30 and spreading
        // the fingers sends a negative value; the first finger's movement also pans.
        GameApp.GameGui.OnPressDouble((mTouchesRange - tempRange)*300);
        GameApp.GameGui.OnPressMove(GameApp.Input.Touches[0].DeltaPosition);
        // Stored so the next frame measures only its own change.
        mTouchesRange = tempRange;
    }
}
