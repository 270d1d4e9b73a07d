/*
 * Drives a map camera from touch input: one finger pans with decaying inertia, and a two-finger
 * pinch switches between a high far view and a low near view. Each view change runs as a
 * TweenPosition/TweenRotation pair added to the camera, and a finish callback removes the pair and
 * clears IsCameraStatusChange. mCameraStatus acts as a small state machine: the Other state blocks
 * every tween request except the ones that leave it, until OnFindTargetFinish turns it into Near.
 * Enabling the component starts ray-hit checks on PveLevelManager and flies the camera to the
 * current level; disabling it stops the checks and swaps the big head markers for the small ones.
 */
using UnityEngine;
public class CameraMoveControl : MonoBehaviour
{
    /// <summary>
    /// Far and Near are the two zoom views, and Other marks a running CameraToSizeAny flight. None
    /// is only the starting value, and Special is not assigned anywhere in this class.
    /// </summary>
    public enum CameraStatus
    {
        None = 0,
        Far,
        Near,
        Special,
        Other,
    };
    public static CameraMoveControl Instance;
    /// <summary>
    /// Set to true while a view-change tween is running and cleared by its finish callback; while
    /// it is true, Update ignores one-finger panning.
    /// </summary>
    public bool IsCameraStatusChange = false;
    public Camera mCamera;
    public bool isFirstIn = true;
    /// <summary>
    /// The camera drags by this per-frame offset; its x moves world x and its y moves world z.
    /// </summary>
    private Vector3 mInertiaVelocity;
    /// <summary>
    /// Time counter that SmoothMove advances up to mInertiaSmoothTime and then resets to 0.
    /// </summary>
    private float mInertiaTimeLeft;
    private float mInertiaSmoothTime = 0.8f;
    /// <summary>
    /// Screen-normalised distance between two fingers, recorded when a pinch begins and compared
    /// against on later frames.
    /// </summary>
    private float mTouchesRange;
    private CameraStatus mCameraStatus = CameraStatus.None;
    /// <summary>
    /// These public statics are the target heights and pitches of the views, so other code can
    /// retune them before a transition.
    /// </summary>
    public static float CameraToBigHeight = 65f;
    public static float CameraToSmallHeight = 21f;
    public static float CameraToSmallRotateX = 40f;
    public static float CameraToBigRotateX = 40f;

    public static float CameraSpecialHeight = 14f;
    public static float CameraSpecialRotateX = 20;

    public CameraStatus CameraStage
    {
        get { return mCameraStatus; }
        set { mCameraStatus = value; }
    }


    /// <summary>
    /// Created in Start, so Update can use it only after Start has run; OnEnable does not touch it.
    /// </summary>
    private static XInput msInput;
    public static XInput Input
    {
        get { return msInput; }
    }

    void Awake()
    {
        Instance = this;
        isFirstIn = true;
    }

    void Start()
    {
        msInput = new XInput();
        msInput.Init();
    }

    /// <summary>
    /// On the first enable the camera snaps straight to the far height, 29 units back, without a
    /// tween. Later enables mark the view as Near and show the level. Both paths then fly to a
    /// point 22 units in front of the current level.
    /// </summary>
    void OnEnable()
    {
        PveLevelManager.Instances.StartRayHitCheck = true;
        if (isFirstIn)
        {
            mCamera.transform.localPosition = new Vector3(mCamera.transform.localPosition.x, CameraToBigHeight, mCamera.transform.localPosition.z - 29f);
            mCamera.transform.localRotation = Quaternion.Euler(new Vector3(CameraToBigRotateX, 0, 0));
            isFirstIn = false;
        }
        else
        {
            mCameraStatus = CameraStatus.Near;
            PveLevelManager.Instances.ShowLevel();
        }
        IsCameraStatusChange = true;
        Vector3 currentLevelPosition = PveLevelManager.Instances.GetCurrentLevel().transform.position;
        CameraToSizeAny(currentLevelPosition.x, currentLevelPosition.z - 22f);

    }

    /// <summary>
    /// Restores the small head markers by shrinking the big ones to 0.01 scale.
    /// FriendsHeadSmallList is read with the same index as FriendsHeadBigList, so it must be at
    /// least as long.
    /// </summary>
    void OnDisable()
    {
        PveLevelManager.Instances.StartRayHitCheck = false;
        PveLevelManager.Instances.BigPlayerHeadPrefab.transform.localScale = Vector3.one * 0.01f;
        PveLevelManager.Instances.SmallPlayerHeadPrefab.SetActive(true);
        for (int i = 0; i < PveLevelManager.Instances.FriendsHeadBigList.Count; i++)
        {
            PveLevelManager.Instances.FriendsHeadBigList[i].transform.localScale = Vector3.one * 0.01f;
            PveLevelManager.Instances.FriendsHeadSmallList[i].SetActive(true);
        }
    }

    void Update()
    {
        // The input must be advanced every frame, even while hit checks are off, so that touch
        // phases stay current.
        msInput.Update(Time.deltaTime);
        if (PveLevelManager.Instances.StartRayHitCheck)
        {
            // Touches that land on a UI collider do not move the camera.
            if (UICamera.lastHit.collider == null)
            {
                if (Input.Touches.Count == 1 && Input.Touches[0].Phase == XTouchPase.Moved) 
                {
                    if (!IsCameraStatusChange)
                        OnPressMove(Input.Touches[0].DeltaPosition);
                }
                if (Input.Touches.Count == 2)
                {
                    // When a second finger goes down, only the starting distance is recorded;
                    // zooming happens on later frames, while neither finger has ended.
                    if (Input.Touches[0].Phase == XTouchPase.Began || Input.Touches[1].Phase == XTouchPase.Began)
                    {
                        OnPressDoubleDown();
                    }
                    else if (Input.Touches[0].Phase != XTouchPase.Ended && Input.Touches[1].Phase != XTouchPase.Ended)
                    {
                        // Code 2 means the fingers moved closer, which zooms out to the far view.
                        // Code 1 means they spread, which zooms in to the near view. Returning
                        // early when already in that view also skips SmoothMove for that frame.
                        if (OnPressDouble() == 2)
                        {
                            if (mCameraStatus == CameraStatus.Far)
                                return;
                            IsCameraStatusChange = true;
                            CameraToBig();
                        }
                        else if (OnPressDouble() == 1)
                        {
                            if (mCameraStatus == CameraStatus.Near)
                                return;
                            IsCameraStatusChange = true;
                            CameraToSmall();
                        }
                    }
                }
                // Runs every frame, so the last drag offset keeps gliding after the finger lifts.
                SmoothMove();
            }
        }
    }

    /// <summary>
    /// Turns a screen-space drag into a camera shift scaled by the zoom: 0.03 in the far view, 0.01
    /// otherwise. For example, a delta of (100, 50) in the far view gives a velocity of (3, 1.5),
    /// so x drops by 3 and z drops by 1.5, which makes the map follow the finger. The result is
    /// then clamped to the CommonSettings rectangle.
    /// </summary>
    public void OnPressMove(Vector3 delta)
    {
        Vector3 deltaResult = mCamera.ScreenToWorldPoint(delta);

        if (mCameraStatus == CameraStatus.Far)
            mInertiaVelocity = delta * 0.03f;
        else
            mInertiaVelocity = delta * 0.01f;

        // Height is kept unchanged; only the ground-plane position moves.
        Vector3 mPositonXY = new Vector3(mCamera.transform.position.x - mInertiaVelocity.x, mCamera.transform.position.y, mCamera.transform.position.z - mInertiaVelocity.y);

        float CameraRange_Left = CommonSettings.CameraRange_Left;
        float CameraRange_Right = CommonSettings.CameraRange_Right;
        float CameraRange_Up = CommonSettings.CameraRange_Up;
        float CameraRange_Down = CommonSettings.CameraRange_Down;
        // Clamping each axis keeps the camera inside the playable bounds from CommonSettings,
        // whatever the drag size.
        if (mPositonXY.x > CameraRange_Right)
        {
            mPositonXY.x = CameraRange_Right;
        }
        else if (mPositonXY.x < CameraRange_Left)
        {
            mPositonXY.x = CameraRange_Left;
        }

        if (mPositonXY.z > CameraRange_Up)
        {
            mPositonXY.z = CameraRange_Up;
        }
        else if (mPositonXY.z < CameraRange_Down)
        {
            mPositonXY.z = CameraRange_Down;
        }

        mCamera.transform.position = mPositonXY;
    }

    /// <summary>
    /// Applies the stored velocity and then eases it toward zero, using the elapsed time as the
    /// lerp factor. For example, at t = 0.5 the velocity is halved that frame. Once the counter
    /// passes 0.8 it restarts at 0, so a new decay cycle begins.
    /// </summary>
    private void SmoothMove()
    {
        if (mInertiaTimeLeft <= mInertiaSmoothTime)
        {
            MoveCameraXYInertia(mInertiaVelocity);
            mInertiaVelocity = Vector3.Lerp(mInertiaVelocity, Vector3.zero, mInertiaTimeLeft);
            mInertiaTimeLeft += Time.smoothDeltaTime;
        }
        else
        {
            mInertiaTimeLeft = 0f;
        }
    }

    /// <summary>
    /// Uses the same clamped ground-plane move as OnPressMove, driven by mInertiaVelocity.
    /// </summary>
    private void MoveCameraXYInertia(Vector3 delta)
    {
        Vector3 mPositonXY = new Vector3(mCamera.transform.position.x - mInertiaVelocity.x, mCamera.transform.position.y, mCamera.transform.position.z - mInertiaVelocity.y);

        float CameraRange_Left = CommonSettings.CameraRange_Left;
        float CameraRange_Right = CommonSettings.CameraRange_Right;
        float CameraRange_Up = CommonSettings.CameraRange_Up;
        float CameraRange_Down = CommonSettings.CameraRange_Down;
        if (mPositonXY.x > CameraRange_Right)
        {
            mPositonXY.x = CameraRange_Right;
        }
        else if (mPositonXY.x < CameraRange_Left)
        {
            mPositonXY.x = CameraRange_Left;
        }

        if (mPositonXY.z > CameraRange_Up)
        {
            mPositonXY.z = CameraRange_Up;
        }
        else if (mPositonXY.z < CameraRange_Down)
        {
            mPositonXY.z = CameraRange_Down;
        }

        mCamera.transform.position = mPositonXY;
    }

    /// <summary>
    /// Compares the current normalised finger distance with mTouchesRange. It returns 1 if the
    /// fingers spread, 2 if they closed, and 0 if the distance is unchanged. For example, with
    /// touches at (0.2, 0.5) and (0.6, 0.5) the distance is 0.4; against a start value of 0.3 this
    /// returns 1.
    /// </summary>
    private int OnPressDouble()//缩放视野
    {
        Vector2 a = new Vector2(Input.Touches[0].Position.x / Screen.width, Input.Touches[0].Position.z / Screen.height);
        Vector2 b = new Vector2(Input.Touches[1].Position.x / Screen.width, Input.Touches[1].Position.z / Screen.height);
        float diatance = Vector2.Distance(a, b);

        if (mTouchesRange < diatance)
        {
            return 1;
        }
        else if (mTouchesRange > diatance)
        {
            return 2;
        }
        else
        {
            return 0;
        }

    }

    /// <summary>
    /// Dividing by the screen size makes the distance independent of resolution.
    /// </summary>
    private void OnPressDoubleDown()
    {
        Vector2 a = new Vector2(Input.Touches[0].Position.x / Screen.width, Input.Touches[0].Position.z / Screen.height);
        Vector2 b = new Vector2(Input.Touches[1].Position.x / Screen.width, Input.Touches[1].Position.z / Screen.height);
        mTouchesRange = Vector2.Distance(a, b);
    }

    /// <summary>
    /// Rises to CameraToBigHeight and moves 45 units back over 0.5 s, then hides the level. It is
    /// refused while already far or during an Other flight.
    /// </summary>
    public void CameraToBig()
    {
        if (mCameraStatus == CameraStatus.Far || mCameraStatus == CameraStatus.Other)
            return;
        // The old tween pair is removed only when both components are present.
        if (mCamera.gameObject.GetComponent<TweenPosition>() != null && mCamera.gameObject.GetComponent<TweenRotation>() != null)
        {
            Destroy(mCamera.gameObject.GetComponent<TweenPosition>());
            Destroy(mCamera.gameObject.GetComponent<TweenRotation>());
        }
        PveLevelManager.Instances.HideLevel();
        TweenPosition positionTween = mCamera.gameObject.AddComponent<TweenPosition>();
        TweenRotation rotationTween = mCamera.gameObject.AddComponent<TweenRotation>();
        positionTween.enabled = true;
        rotationTween.enabled = true;
        // The state is set before the tween ends, so repeated pinch frames return early instead of
        // starting new tweens.
        mCameraStatus = CameraStatus.Far;
        positionTween.from = mCamera.transform.localPosition;
        // The 45-unit offset mirrors the +45 in CameraToSmall, so a zoom out and back returns to
        // the same z. For example, z = -10 goes to -55 and then back to -10.
        positionTween.to = new Vector3(mCamera.transform.localPosition.x, CameraToBigHeight, mCamera.transform.localPosition.z - 45f);
        positionTween.method = UITweener.Method.EaseInOut;
        positionTween.duration = 0.5f;
        rotationTween.from = new Vector3(mCamera.transform.localEulerAngles.x, mCamera.transform.localEulerAngles.y, mCamera.transform.localEulerAngles.z);
        rotationTween.to = new Vector3(CameraToBigRotateX, mCamera.transform.localEulerAngles.y, mCamera.transform.localEulerAngles.z);
        rotationTween.duration = 0.5f;
        rotationTween.method = UITweener.Method.EaseInOut;
        rotationTween.AddOnFinished(OnMovingFinishToBig);
    }

    /// <summary>
    /// The mirror of CameraToBig: it descends to CameraToSmallHeight, moves 45 units forward, and
    /// shows the level.
    /// </summary>
    public void CameraToSmall()
    {
        if (mCameraStatus == CameraStatus.Near || mCameraStatus == CameraStatus.Other)
            return;
        if (mCamera.gameObject.GetComponent<TweenPosition>() != null && mCamera.gameObject.GetComponent<TweenRotation>() != null)
        {
            Destroy(mCamera.gameObject.GetComponent<TweenPosition>());
            Destroy(mCamera.gameObject.GetComponent<TweenRotation>());
        }
        PveLevelManager.Instances.ShowLevel();
        TweenPosition positionTween = mCamera.gameObject.AddComponent<TweenPosition>();
        TweenRotation rotationTween = mCamera.gameObject.AddComponent<TweenRotation>();
        positionTween.enabled = true;
        rotationTween.enabled = true;
        mCameraStatus = CameraStatus.Near;
        positionTween.from = mCamera.transform.localPosition;
        positionTween.to = new Vector3(mCamera.transform.localPosition.x, CameraToSmallHeight, mCamera.transform.localPosition.z + 45f);
        positionTween.method = UITweener.Method.EaseInOut;
        positionTween.duration = 0.5f;
        rotationTween.from = new Vector3(mCamera.transform.localEulerAngles.x, mCamera.transform.localEulerAngles.y, mCamera.transform.localEulerAngles.z);
        rotationTween.to = new Vector3(CameraToSmallRotateX, mCamera.transform.localEulerAngles.y, mCamera.transform.localEulerAngles.z);
        rotationTween.method = UITweener.Method.EaseInOut;
        rotationTween.duration = 0.5f;
        rotationTween.AddOnFinished(OnMovingFinishToSmall);
    }

    /// <summary>
    /// Drops to the near height with a small 2-unit pull-back over 0.8 s. Its finish callback then
    /// chains into CameraToSizeAny to centre on the current level.
    /// </summary>
    public void CameraSpecialToNear()
    {
        if (mCameraStatus == CameraStatus.Near || mCameraStatus == CameraStatus.Other)
            return;
        IsCameraStatusChange = true;
        if (mCamera.gameObject.GetComponent<TweenPosition>() != null && mCamera.gameObject.GetComponent<TweenRotation>() != null)
        {
            Destroy(mCamera.gameObject.GetComponent<TweenPosition>());
            Destroy(mCamera.gameObject.GetComponent<TweenRotation>());
        }
        // The level is shown only when the camera starts above the near height.
        if (mCamera.transform.localPosition.y > CameraToSmallHeight)
        {
            PveLevelManager.Instances.ShowLevel();
        }
        TweenPosition positionTween = mCamera.gameObject.AddComponent<TweenPosition>();
        TweenRotation rotationTween = mCamera.gameObject.AddComponent<TweenRotation>();
        positionTween.enabled = true;
        rotationTween.enabled = true;
        positionTween.from = mCamera.transform.localPosition;
        positionTween.to = new Vector3(mCamera.transform.localPosition.x, CameraToSmallHeight, mCamera.transform.localPosition.z - 2f);
        positionTween.method = UITweener.Method.EaseInOut;
        rotationTween.method = UITweener.Method.EaseInOut;
        mCameraStatus = CameraStatus.Near;
        positionTween.duration = 0.8f;
        rotationTween.from = new Vector3(mCamera.transform.localEulerAngles.x, mCamera.transform.localEulerAngles.y, mCamera.transform.localEulerAngles.z);
        rotationTween.to = new Vector3(CameraToSmallRotateX, mCamera.transform.localEulerAngles.y, mCamera.transform.localEulerAngles.z);
        rotationTween.duration = 0.8f;
        rotationTween.AddOnFinished(OnMovingFinishSpecialToSmall);
    }

    /// <summary>
    /// Flies the camera to (x, near height, z) over 1 s and locks the state to Other until the
    /// position tween finishes. Coming from the far view, it shows the level first.
    /// </summary>
    public void CameraToSizeAny(float x, float z)
    {
        if (mCameraStatus == CameraStatus.Other)
            return;
        IsCameraStatusChange = true;
        if (mCamera.gameObject.GetComponent<TweenPosition>() != null && mCamera.gameObject.GetComponent<TweenRotation>() != null)
        {
            Destroy(mCamera.gameObject.GetComponent<TweenPosition>());
            Destroy(mCamera.gameObject.GetComponent<TweenRotation>());
        }
        if (mCameraStatus == CameraStatus.Far)
        {
            PveLevelManager.Instances.ShowLevel();
        }
        TweenPosition positionTween = mCamera.gameObject.AddComponent<TweenPosition>();
        TweenRotation rotationTween = mCamera.gameObject.AddComponent<TweenRotation>();
        positionTween.enabled = true;
        rotationTween.enabled = true;
        // The Other state blocks CameraToBig, CameraToSmall, CameraSpecialToNear and further
        // CameraToSizeAny calls while this flight runs.
        mCameraStatus = CameraStatus.Other;
        positionTween.from = mCamera.transform.localPosition;
        positionTween.to = new Vector3(x, CameraToSmallHeight, z);
        positionTween.duration = 1f;
        positionTween.method = UITweener.Method.EaseInOut;
        rotationTween.from = new Vector3(mCamera.transform.localEulerAngles.x, mCamera.transform.localEulerAngles.y, mCamera.transform.localEulerAngles.z);
        rotationTween.to = new Vector3(CameraToSmallRotateX, mCamera.transform.localEulerAngles.y, mCamera.transform.localEulerAngles.z);
        rotationTween.duration = 1f;
        rotationTween.method = UITweener.Method.EaseInOut;
		// Only the position tween gets a callback; both tweens last 1 s, and the callback removes
		// both.
		positionTween.AddOnFinished(OnFindTargetFinish);

    }

    /// <summary>
    /// Clears the transition flag so panning works again, then removes whichever tween components
    /// remain.
    /// </summary>
    public void OnMovingFinishToBig()
    {
        IsCameraStatusChange = false;
        if (mCamera.gameObject.GetComponent<TweenPosition>() != null)
        {
            Destroy(mCamera.gameObject.GetComponent<TweenPosition>());
        }
        if (mCamera.gameObject.GetComponent<TweenRotation>() != null)
        {
            Destroy(mCamera.gameObject.GetComponent<TweenRotation>());
        }
    }

    public void OnMovingFinishToSmall()
    {
        IsCameraStatusChange = false;
        if (mCamera.gameObject.GetComponent<TweenPosition>() != null)
        {
            Destroy(mCamera.gameObject.GetComponent<TweenPosition>());
        }
        if (mCamera.gameObject.GetComponent<TweenRotation>() != null)
        {
            Destroy(mCamera.gameObject.GetComponent<TweenRotation>());
        }
    }

    /// <summary>
    /// Second stage of CameraSpecialToNear; IsCameraStatusChange stays true here because
    /// CameraToSizeAny sets it again.
    /// </summary>
    public void OnMovingFinishSpecialToSmall()
    {
        CameraToSizeAny(PveLevelManager.Instances.GetCurrentLevel().transform.localPosition.x, PveLevelManager.Instances.GetCurrentLevel().transform.localPosition.z - 22f);
    }

    /// <summary>
    /// Ends an Other flight by settling into the Near state and re-enabling panning.
    /// </summary>
    public void OnFindTargetFinish()
    {
        IsCameraStatusChange = false;
        mCameraStatus = CameraStatus.Near;
        if (mCamera.gameObject.GetComponent<TweenPosition>() != null && mCamera.gameObject.GetComponent<TweenRotation>() != null)
        {
            Destroy(mCamera.gameObject.GetComponent<TweenPosition>());
            Destroy(mCamera.gameObject.GetComponent<TweenRotation>());
        }
    }

    /// <summary>
    /// Puts the camera in a fixed pose and sets the fog range. It does not change mCameraStatus or
    /// the tween flags.
    /// </summary>
    public void CameraInit()
    {
        mCamera.transform.localPosition = new Vector3(0, 10, -12);
        mCamera.transform.localRotation = Quaternion.Euler(new Vector3(20, 0, 0));
        RenderSettings.fogStartDistance = 35;
        RenderSettings.fogEndDistance = 50;
    }
}
