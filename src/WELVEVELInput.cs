/*
 * Turns Kinect skeleton data or the mouse into one on-screen cursor per user, and sends press and
 * hover messages to the scene objects under it. Each frame Update moves every cursor object part
 * of the way toward its user's position. Unless mouse mode is on, it then reads joints either from
 * the KinectManager or, when DeviceOrEmulator gave a device at Start, from the SkeletonWrapper;
 * the skeleton is made hip-relative, a main hand and a box around its shoulder are chosen, that
 * hand is mapped from the box to the screen, and page-key presses or hovers are raycast into the
 * scene. In mouse mode the mouse user's position and button state come from Input instead. The
 * users and cursors arrays share indices, and the static instance set in Awake must exist before
 * any user's world position is read.
 */
using System;

using UnityEngine;



public class WELVEVELInput : MonoBehaviour //also for mouse and kinect input
{
    /// <summary>
    /// Set in Awake to the most recently woken component; KinectUser.worldPosition and Update read
    /// their options through it.
    /// </summary>
    public static WELVEVELInput instance;

    public enum CursorType { Hover, Push, RemoteClicker, KinectMouseClick};

    [Serializable]
    public class KinectOptions
    {
        /// <summary>
        /// Hover is the first enum member; nothing in this component reads cursorType.
        /// </summary>
        public CursorType cursorType = CursorType.Hover; // default configuration
        /// <summary>
        /// Used as the Lerp fraction that moves each cursor toward its target every frame in
        /// Update.
        /// </summary>
        public float cursorSmoothing = .9f;

        /// <summary>
        /// Added to the shoulder position when SetMainHand places the hand box, in the same
        /// hip-relative units as the skeleton.
        /// </summary>
        public Vector2 kinectBoxOffset = Vector2.zero;
        public float nearPushDistancePercent = 0.333f;
        public float farPushDistancePercent = 0.666f;
        public float hoverStartDelay = 0.5f;
        public float hoverTime = 2f;
    }

    [Serializable]
    public class CursorOptions
    {
        public bool SnapTo = false;
        /// <summary>
        /// The z of every screen position built here. ScreenToWorldPoint takes it as the distance
        /// from the camera, so cursors sit on a plane this far in front of it.
        /// </summary>
        public float cursorScreenPlane = 5f;
        public float SnapToDistance = 1f;
    }

    public DeviceOrEmulator devOrEmu;
    public SkeletonWrapper sw;
    private Kinect.KinectInterface kinect;
    public KinectManager kinect2Sensor;
    public WELVEVELCursor[] cursors;

    public Texture2D kinectIcon;
    public Texture2D mouseIcon;

    private bool m_Kinected;
    public bool Kinected { get { return m_Kinected; } }

    public KinectOptions kinectOptions;
    public CursorOptions cursorOptions;

    public int mouseUser = 0;
    public bool mouseMode;

    /// <summary>
    /// Joint positions for one body. The worldSkeleton copy holds sensor coordinates and the
    /// localSkeleton copy holds them relative to Hips.
    /// </summary>
    [Serializable]
    public class Skeleton
    {
        public Vector3 Head;
        public Vector3 Hips;
        public Vector3 Spine;

        public Vector3 RightHand;
        public Vector3 LeftHand;

        public Vector3 LeftFoot;
        public Vector3 RightFoot;
        public Vector3 LeftKnee;
        public Vector3 RightKnee;
        public Vector3 LeftAnkle;
        public Vector3 RightAnkle;

        public Vector3 CenterShoulders;
        public Vector3 RightShoulder;
        public Vector3 LeftShoulder;
        public Vector3 RightElbow;
        public Vector3 LeftElbow;
        public Vector3 RightHip;
        public Vector3 LeftHip;
        public Vector3 LeftWrist;
        public Vector3 RightWrist;

    }
    [Serializable]
    public class KinectUser
    {
		/// <summary>
		/// With one slot, AveragePositions returns the latest sample unchanged.
		/// </summary>
		public const int numberOfPositionstoAverage = 1;
        /// <summary>
        /// Measured in hip-relative skeleton units, not pixels; its hand-mapping area is rebuilt by
        /// SetMainHand.
        /// </summary>
        public Rect kinectBox;
        public Skeleton localSkeleton = new Skeleton();
        public Skeleton worldSkeleton = new Skeleton();
        public Vector3 leftHandPosition;
        public Vector3 rightHandPosition;
        /// <summary>
        /// Screen position in pixels, with z as the distance from the camera, as used by
        /// ScreenToWorldPoint.
        /// </summary>
        public Vector3 position;


		Vector3[] m_positionsForAverage = new Vector3[numberOfPositionstoAverage];
		int currentPosition = 0;

        public bool click = false;
        public bool clickHold = false;
        public bool clickTransition = false;
        
        /// <summary>
        /// Defaults to Right, the first enum member. The left branch of SetMainHand therefore
        /// rebuilds the box on the first left choice, while the right branch relies on the box's
        /// zero width.
        /// </summary>
        public Hand mainHand;
        [HideInInspector]
        public float transitionTimer = 0f;

        public float armLength;

        public bool showCursor = true;

        public enum Hand { Right, Left };

        public Vector3 worldPosition 
        {
            get 
            {
                // A negative x or y puts the cursor at the screen-plane point on the world
                // origin's x and y. For example, position (-1, 100, 5) with a plane of 5 gives (0,
                // 0, 5).
                if (position.x >= 0 && position.y >= 0)
                {
                    return Camera.main.ScreenToWorldPoint(position);
                }
                else
                {
                    return new Vector3(0f,0f,instance.cursorOptions.cursorScreenPlane);
                }
            }
            set 
            {
				Debug.Log("setting pos " + value);
                // Only position is stored, so the depth kept is the point's distance along the
                // camera's view.
                position = Camera.main.WorldToScreenPoint(value); 
            }
        }

		/// <summary>
		/// The index advances before the write. With three slots, the first sample lands in slot 1,
		/// then 2, then 0; with one slot, every write goes to slot 0.
		/// </summary>
		public void AddToAverage(Vector3 positionToAdd)
		{
			currentPosition++;
			currentPosition = currentPosition%m_positionsForAverage.Length;
			m_positionsForAverage[currentPosition] = positionToAdd;
		}

        /// <summary>
        /// Every slot counts, and slots not yet written are still Vector3.zero. With a larger
        /// buffer, the first averages are pulled toward the origin.
        /// </summary>
        public void AveragePositions()
        {
            Vector3 result = Vector3.zero;
            for(int i = 0; i < m_positionsForAverage.Length; i++)
            {
                result += m_positionsForAverage[i];
            }
            position = result/m_positionsForAverage.Length;
        }

        
    }



    /// <summary>
    /// Sets the size of users in Start; Update loops this many times over both users and cursors.
    /// </summary>
    public int numUsers = 1;
    public KinectUser[] users;
    public GameObject kinectCameraPlane;

    /// <summary>
    /// Shared by all users. When bUseStaticHand is set it keeps its Inspector value; otherwise
    /// SetMainHand overwrites it for whichever user it handles last.
    /// </summary>
    public KinectUser.Hand currentHand = KinectUser.Hand.Left;
    public bool bUseStaticHand;


    private void Awake()
    {
            instance = this;
    }
    private void Start()
    {
        //find out if kinect is connected
        kinect = devOrEmu.getKinect();
        // Kinected records only whether the DeviceOrEmulator device exists; Update uses it to pick
        // the SkeletonWrapper path.
        if (kinect != null)
        {
            m_Kinected = true;
        }
        else
        {
            m_Kinected = false;
        }
        users = new KinectUser[numUsers];
        for (int i = 0; i < users.Length; i++)
        {
            users[i] = new KinectUser();
            // A point at the screen centre, 10 units in front of the camera. The setter converts
            // it back, so position starts near (Screen.width / 2, Screen.height / 2, 10).
            users[i].worldPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 10f));
        }
        if (kinect2Sensor.isActiveAndEnabled)
        {
            // An active KinectManager hides the camera plane at start; Ctrl+K can show it again.
            kinectCameraPlane.gameObject.SetActive(false);
        }
    }

    public void ShowCursor()
    {
        for (int i = 0; i < users.Length; i++)
        {
            ShowCursor(i);
        }
    }

    public void ShowCursor(int[] userIdList)
    {
        for (int i = 0; i < userIdList.Length; i++)
        {
            ShowCursor(userIdList[i]);
        }
    }

    /// <summary>
    /// userId indexes both users and cursors, so both arrays must be long enough.
    /// </summary>
    public void ShowCursor(int userId)
    {
        // Showing any Kinect cursor hides the system pointer.
        if (Cursor.visible) Cursor.visible = false;
        users[userId].showCursor = true;
        cursors[userId].gameObject.SetActive(true);
        cursors[userId].cursorState = WELVEVELCursor.CursorState.Open;
        // In mouse mode the cursor jumps straight to the user's position, so it does not glide
        // there from where it was hidden.
        if(mouseMode)
            cursors[userId].transform.position = users[userId].worldPosition;
    }

    public void HideCursor()
    {
        for (int i = 0; i < users.Length; i++)
        {
            HideCursor(i);
        }
    }

    /// <summary>
    /// Sets the system pointer's visibility first, then hides every user's cursor.
    /// </summary>
    public void HideCursor(bool showWindowsCursor)
    {
        if (Cursor.visible != showWindowsCursor)
            Cursor.visible = showWindowsCursor;
        HideCursor();
    }

    public void HideCursor(int[] userIdList)
    {

        for (int i = 0; i < userIdList.Length; i++)
        {
            HideCursor(userIdList[i]);
        }
    }

    public void HideCursor(int userId, bool showWindowsCursor)
    {
        if(Cursor.visible != showWindowsCursor)
            Cursor.visible = showWindowsCursor;
        HideCursor(userId);
    }

    /// <summary>
    /// Leaves the system pointer as it is; use the two-argument overloads to change it.
    /// </summary>
    public void HideCursor(int userId)
    {
        users[userId].showCursor = false;
        cursors[userId].gameObject.SetActive(false);
    }


    public void OnGUI()
    {
        if (Kinected && !mouseMode)
        {
            // The icon is drawn at the top-left at its texture size, with an empty GUIStyle so no
            // box is drawn behind it.
            if (kinectIcon != null) GUI.Label(new Rect(0, 0, kinectIcon.width, kinectIcon.height), kinectIcon, new GUIStyle());
        }
        else
        {
            if (mouseIcon != null) GUI.Label(new Rect(0, 0, mouseIcon.width, mouseIcon.height), mouseIcon, new GUIStyle());
        }       
    }

    private void SendHoverRequest(int userId)
    {
        
    }

    private void SendCancel(GameObject target, int userId)
    {
        // Like the drag and down helpers, this uses SendMessage's default option, under which
        // Unity reports an error if no component on the target has the method. The up and over
        // helpers pass DontRequireReceiver.
        target.SendMessage("OnMouseCancel");
    }

    private void SendMouseUp(GameObject target, int userId)
    {
        target.SendMessage("OnMouseUp",SendMessageOptions.DontRequireReceiver);
    }

    private void SendMouseDrag(GameObject target, int userId)
    {
        target.SendMessage("OnMouseDrag");
    }

    private void SendMouseDown(GameObject target, int userId)
    {
        target.SendMessage("OnMouseDown");
        // The transition is restarted on the first cursor whatever userId is passed, while
        // clickTransition is cleared on the given user.
        cursors[0].SetTransition(1f);
        users[userId].clickTransition = false;
    }

    private void SendMouseOver(GameObject target, int userId)
    {
        target.SendMessage("OnMouseOver",SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Only a translation: Hips becomes zero, and each other joint becomes its offset from Hips.
    /// For example, hips (0, 1, 2) and right hand (0.3, 1.5, 1.8) give a local hand of (0.3, 0.5,
    /// -0.2).
    /// </summary>
    public Skeleton LocalizeSkeleton(Skeleton worldSkeleton)
    {
        Skeleton localSkeleton = new Skeleton();

        localSkeleton.Hips = worldSkeleton.Hips - worldSkeleton.Hips;
        localSkeleton.Spine = worldSkeleton.Spine - worldSkeleton.Hips;
        localSkeleton.CenterShoulders = worldSkeleton.CenterShoulders - worldSkeleton.Hips;
        localSkeleton.Head = worldSkeleton.Head - worldSkeleton.Hips;
        localSkeleton.LeftShoulder = worldSkeleton.LeftShoulder - worldSkeleton.Hips;
        localSkeleton.LeftElbow = worldSkeleton.LeftElbow - worldSkeleton.Hips;
        localSkeleton.LeftWrist = worldSkeleton.LeftWrist - worldSkeleton.Hips;
        localSkeleton.LeftHand = worldSkeleton.LeftHand - worldSkeleton.Hips;
        localSkeleton.RightShoulder = worldSkeleton.RightShoulder - worldSkeleton.Hips;
        localSkeleton.RightElbow = worldSkeleton.RightElbow - worldSkeleton.Hips;
        localSkeleton.RightWrist = worldSkeleton.RightWrist - worldSkeleton.Hips;
        localSkeleton.RightHand = worldSkeleton.RightHand - worldSkeleton.Hips;
        localSkeleton.LeftHip = worldSkeleton.LeftHip - worldSkeleton.Hips;
        localSkeleton.LeftKnee = worldSkeleton.LeftKnee - worldSkeleton.Hips;
        localSkeleton.LeftAnkle = worldSkeleton.LeftAnkle - worldSkeleton.Hips;
        localSkeleton.LeftFoot = worldSkeleton.LeftFoot - worldSkeleton.Hips;
        localSkeleton.RightHip = worldSkeleton.RightHip - worldSkeleton.Hips;
        localSkeleton.RightKnee = worldSkeleton.RightKnee - worldSkeleton.Hips;
        localSkeleton.RightAnkle = worldSkeleton.RightAnkle - worldSkeleton.Hips;
        localSkeleton.RightFoot = worldSkeleton.RightFoot - worldSkeleton.Hips;
        return localSkeleton;
    }

    public void FillSkeletonData2(int user)
    {
        // Both skeletons are replaced with all-zero ones before the tracking check, so a user who
        // is not tracked this frame ends with zeroed joints.
        users[user].worldSkeleton = new Skeleton();
        users[user].localSkeleton = new Skeleton();
        //if something is tracked now for this user
        if (users[user] != null && kinect2Sensor.GetUsersCount() > user)
        {
            // The user index is the position in the manager's user list, so users can swap slots
            // if that list changes order.
            long userId = kinect2Sensor.GetUserIdByIndex(user);
            // SpineBase is stored as Hips, SpineMid as Spine and SpineShoulder as CenterShoulders,
            // so later code uses one set of joint names for both sensors.
            users[user].worldSkeleton.Hips = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.SpineBase);
            users[user].worldSkeleton.Spine = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.SpineMid);
            users[user].worldSkeleton.CenterShoulders = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.SpineShoulder);
            users[user].worldSkeleton.Head = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.Head);
            users[user].worldSkeleton.LeftShoulder = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.ShoulderLeft);
            users[user].worldSkeleton.LeftElbow = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.ElbowLeft);
            users[user].worldSkeleton.LeftWrist = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.WristLeft);
            users[user].worldSkeleton.LeftHand = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.HandLeft);
            users[user].worldSkeleton.RightShoulder = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.ShoulderRight);
            users[user].worldSkeleton.RightElbow = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.ElbowRight);
            users[user].worldSkeleton.RightWrist = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.WristRight);
            users[user].worldSkeleton.RightHand = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.HandRight);
            users[user].worldSkeleton.LeftHip = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.HipLeft);
            users[user].worldSkeleton.LeftKnee = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.KneeLeft);
            users[user].worldSkeleton.LeftAnkle = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.AnkleLeft);
            users[user].worldSkeleton.LeftFoot = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.FootLeft);
            users[user].worldSkeleton.RightHip = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.HipRight);
            users[user].worldSkeleton.RightKnee = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.KneeRight);
            users[user].worldSkeleton.RightAnkle = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.AnkleRight);
            users[user].worldSkeleton.RightFoot = kinect2Sensor.GetJointPosition(userId, (int)KinectInterop.JointType.FootRight);
            users[user].localSkeleton = LocalizeSkeleton(users[user].worldSkeleton);
        }else
        {
            Debug.Log("Something wrong for kinect2 user:" + user);
        }
    }

    public void FillSkeletonData(int user)
    {
        // As in FillSkeletonData2, the skeletons are zeroed first. Unlike it, failure here is
        // silent.
        users[user].worldSkeleton = new Skeleton();
        users[user].localSkeleton = new Skeleton();
        //if something is tracked now for this user
        if (sw.pollSkeleton() && users != null && users[user] != null && sw.trackedPlayers[user]>=0)
        {
            // bonePos is read by fixed joint index from 0 to 19, in the order written below, for
            // the player in this slot.
            users[user].worldSkeleton.Hips = sw.bonePos[user,0];
            users[user].worldSkeleton.Spine = sw.bonePos[user,1];
            users[user].worldSkeleton.CenterShoulders = sw.bonePos[user, 2];
            users[user].worldSkeleton.Head = sw.bonePos[user, 3];
            users[user].worldSkeleton.LeftShoulder = sw.bonePos[user, 4];
            users[user].worldSkeleton.LeftElbow = sw.bonePos[user, 5];
            users[user].worldSkeleton.LeftWrist = sw.bonePos[user, 6];
            users[user].worldSkeleton.LeftHand = sw.bonePos[user, 7];
            users[user].worldSkeleton.RightShoulder = sw.bonePos[user, 8];
            users[user].worldSkeleton.RightElbow = sw.bonePos[user, 9];
            users[user].worldSkeleton.RightWrist = sw.bonePos[user, 10];
            users[user].worldSkeleton.RightHand = sw.bonePos[user, 11];
            users[user].worldSkeleton.LeftHip = sw.bonePos[user, 12];
            users[user].worldSkeleton.LeftKnee = sw.bonePos[user, 13];
            users[user].worldSkeleton.LeftAnkle = sw.bonePos[user, 14];
            users[user].worldSkeleton.LeftFoot = sw.bonePos[user, 15];
            users[user].worldSkeleton.RightHip = sw.bonePos[user, 16];
            users[user].worldSkeleton.RightKnee = sw.bonePos[user, 17];
            users[user].worldSkeleton.RightAnkle = sw.bonePos[user, 18];
            users[user].worldSkeleton.RightFoot = sw.bonePos[user, 19];
            users[user].localSkeleton = LocalizeSkeleton(users[user].worldSkeleton);
        }
    }

    private void ProcessClicks(int i)
    {
        RaycastHit hit = new RaycastHit();
        // Release is handled before press, so if both land in one frame, the press state wins.
        // Both page keys act as the same button. A release counts on a screen edge too.
        if ((Input.GetKeyUp(KeyCode.PageUp) || Input.GetKeyUp(KeyCode.PageDown)))
        {
            users[i].click = false;
            users[i].clickHold = false;
            users[i].clickTransition = false;
            cursors[i].cursorState = WELVEVELCursor.CursorState.Open;
            cursors[i].SetTransition(1f);

            // The ray runs from the camera through the user's screen position with no distance
            // limit. Only the first collider hit gets OnMouseUp, and nothing is sent if the ray
            // hits nothing.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(users[i].position), out hit, Mathf.Infinity))
            {
                SendMouseUp(hit.collider.gameObject, i);
            }
        }
        // Positions on or beyond a screen edge get no presses or hovers.
        if (users[i].position.x <= 0 || users[i].position.x >= Screen.width || users[i].position.y <= 0 || users[i].position.y >= Screen.height)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.PageDown))
        {
            // click and clickHold stay true until a page key is released; on the Kinect paths only
            // the key-up branch above clears them.
            users[i].click = true;
            users[i].clickHold = true;
            users[i].clickTransition = false;
            cursors[i].cursorState = WELVEVELCursor.CursorState.Closed;
            cursors[i].SetTransition(1f);
        }
        else if (users[i].position.x >= Camera.main.pixelRect.x && users[i].position.y >= Camera.main.pixelRect.y && users[i].position.x <= Camera.main.pixelRect.width && users[i].position.y <= Camera.main.pixelRect.height)
        {
            // Hover is checked only when no press started this frame. It is sent every frame to
            // whatever collider is under the cursor.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(users[i].position), out hit, Mathf.Infinity))
            {
                SendMouseOver(hit.collider.gameObject,i);
            }
        }
    }

    void DrawDebugKinectBox(int user)
    {
        // Width and height come from the box in skeleton units, and the depth is fixed at 10.
        Vector3 cubeSize = new Vector3(users[user].kinectBox.width, users[user].kinectBox.height, 10);
        // The cube is centred on the box. For example, x = -0.5 and width 1 give a centre x of 0.
        Vector3 cubePosition = new Vector3(users[user].kinectBox.x + users[user].kinectBox.width * 0.5f, users[user].kinectBox.y + users[user].kinectBox.height * 0.5f, 0);
        Gizmos.DrawWireCube(cubePosition, cubeSize);
    }

    private void Update()
    {
        if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                mouseMode = !mouseMode;
                // Both of the wrapper's first two player slots are set to -1. FillSkeletonData
                // needs a value of 0 or more, so it treats them as untracked.
                sw.trackedPlayers[0] = -1;
                sw.trackedPlayers[1] = -1;
            }
        }
        if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
        {
            if (Input.GetKeyDown(KeyCode.K))
            {
                ToggleDebugCamera();
            }
        }

        // kinect cursor
        if (cursors.Length < 1)
        {
            Debug.Log("ERROR: CURSOR DATA NOT SET");
            Cursor.visible = true;
        }
        else
        {
            // cursors is indexed by the same i up to numUsers, so it needs at least numUsers
            // entries, not just one.
            for (int i = 0; i < numUsers; i++)
            {
                Vector3 worldPosition = users[i].worldPosition;
                // At a fraction of 0.9, a cursor at x 0 with a target of 10 moves to 9 and then
                // 9.9. A value of 1 snaps it to the target, and 0 never moves it.
                cursors[i].transform.position = Vector3.Lerp(cursors[i].transform.position, worldPosition, instance.kinectOptions.cursorSmoothing);
            }
        }

        if (!mouseMode)
        {
            // The KinectManager path takes priority over the DeviceOrEmulator device.
            // UpdateKinectPosition calls SetMainHand itself, so a main hand is chosen on this path
            // as well.
            if (kinect2Sensor && kinect2Sensor.IsInitialized())
            {
                for (int i = 0; i < numUsers; i++)
                {
                    FillSkeletonData2(i);
                    UpdateKinectPosition(i);
                    ProcessClicks(i);
                }
                
            }
            else
            {
                if (Kinected)
                {
                    for (int i = 0; i < numUsers; i++)
                    {
                        FillSkeletonData(i);
                        // SetMainHand runs here and again inside UpdateKinectPosition. The second
                        // call finds the hand unchanged unless the box still has zero width.
                        SetMainHand(i);
                        UpdateKinectPosition(i);
                        ProcessClicks(i);
                    }
                }
            }
        }
        else
        {
            //just map the mouse to the mouse user every frame
            users[mouseUser].AddToAverage(new Vector3(Input.mousePosition.x,Input.mousePosition.y,cursorOptions.cursorScreenPlane));
            // The mouse position becomes the user's screen position, with cursorScreenPlane as its
            // depth. With one averaging slot it is used as is.
            users[mouseUser].AveragePositions();

            // click is true only on the frame the button goes down, since the held branch clears
            // it on the next frame. clickHold turns on from that next frame and stays set through
            // the release frame; it clears on the first frame with no button.
            if (Input.GetMouseButtonDown(0))
            {
                cursors[mouseUser].cursorState = WELVEVELCursor.CursorState.Closed;
                users[mouseUser].click = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                cursors[mouseUser].cursorState = WELVEVELCursor.CursorState.Open;
                users[mouseUser].click = false;
            }
            else if (Input.GetMouseButton(0))
            {
                if (users[mouseUser].click == true)
                {
                    users[mouseUser].click = false;
                }
                cursors[mouseUser].cursorState = WELVEVELCursor.CursorState.Closed;
                users[mouseUser].clickHold = true;

            }
            else
            {
                users[mouseUser].clickHold = false;
            }
        }
    }

    private void ToggleDebugCamera()
    {
        if (kinectCameraPlane!=null)
        {
            // Flips the plane's state based on activeInHierarchy, so a plane under an inactive
            // parent is always set active.
            kinectCameraPlane.SetActive(!kinectCameraPlane.activeInHierarchy);
        }
    }


    private void LateUpdate()
    {
    }

    /// <summary>
    /// Adds the hand-to-wrist, wrist-to-elbow and elbow-to-shoulder lengths on the main-hand side;
    /// for example, 0.1 + 0.25 + 0.3 gives 0.65. An all-zero skeleton gives 0.
    /// </summary>
    private void CalculateUserVariables(int userId)
    {
        if (users[userId] != null && users[userId].localSkeleton != null)
        {
            users[userId].armLength = 0;
            if (users[userId].mainHand == KinectUser.Hand.Left) {
                users[userId].armLength += Vector3.Distance(users[userId].localSkeleton.LeftHand, users[userId].localSkeleton.LeftWrist);
                users[userId].armLength += Vector3.Distance(users[userId].localSkeleton.LeftWrist, users[userId].localSkeleton.LeftElbow);
                users[userId].armLength += Vector3.Distance(users[userId].localSkeleton.LeftElbow, users[userId].localSkeleton.LeftShoulder);
            } else if (users[userId].mainHand == KinectUser.Hand.Right) {
                users[userId].armLength += Vector3.Distance(users[userId].localSkeleton.RightHand, users[userId].localSkeleton.RightWrist);
                users[userId].armLength += Vector3.Distance(users[userId].localSkeleton.RightWrist, users[userId].localSkeleton.RightElbow);
                users[userId].armLength += Vector3.Distance(users[userId].localSkeleton.RightElbow, users[userId].localSkeleton.RightShoulder);
            }
            
        }
    }

    private void SortPlayersByPosition(int userId) { }

    /// <summary>
    /// Sorts out what hand should be used to control the mouse.
    /// </summary>
    /// <param name="userId">The ID of the user whose main hand is set.</param>
    public bool SetMainHand(int userId)
    {
        if (users[userId] != null)
        {
            if (users[userId].localSkeleton == null)
            {
                Debug.Log("Error: No Skeleton, but setting main hand. Setting Skeleton!");
                users[userId].localSkeleton = new Skeleton();
                return false;
            }

            if (!bUseStaticHand)
            {
                // The higher hand wins, and a tie goes to the right. Zeroed skeletons from
                // untracked frames therefore always choose Right.
                if (users[userId].localSkeleton.RightHand.y >= users[userId].localSkeleton.LeftHand.y)
                {
                    currentHand = KinectUser.Hand.Right;
                }
                else
                {
                    currentHand = KinectUser.Hand.Left;
                }
            }

            // The box is rebuilt only when the main hand changes, or for the right hand while the
            // box has no size (at first, and after frames without a player). On other frames it
            // keeps its old size and position, even if the visitor moves.
            if (currentHand == KinectUser.Hand.Right && (users[userId].mainHand != KinectUser.Hand.Right || users[userId].kinectBox.width == 0))
            {
                users[userId].mainHand = KinectUser.Hand.Right;
                CalculateUserVariables(userId);
                // The box is 1.5 arm lengths wide and 1.25 high, centred on the shoulder plus
                // kinectBoxOffset. For example, an arm of 0.6 and a shoulder at (0.2, 0.45) give x
                // = 0.2 - 0.45 = -0.25 and y = 0.45 - 0.375 = 0.075.
                users[userId].kinectBox.width = users[userId].armLength * 1.5f;
                users[userId].kinectBox.height = users[userId].armLength * 1.25f;
                users[userId].kinectBox.x = users[userId].localSkeleton.RightShoulder.x + kinectOptions.kinectBoxOffset.x - (users[userId].kinectBox.width / 2);
                users[userId].kinectBox.y = users[userId].localSkeleton.RightShoulder.y + kinectOptions.kinectBoxOffset.y - (users[userId].kinectBox.height / 2);
                return true;
            }
            else if (currentHand == KinectUser.Hand.Left && users[userId].mainHand != KinectUser.Hand.Left)
            {
                users[userId].mainHand = KinectUser.Hand.Left;
                CalculateUserVariables(userId);
                users[userId].kinectBox.width = users[userId].armLength * 1.5f;
                users[userId].kinectBox.height = users[userId].armLength * 1.25f;
                users[userId].kinectBox.x = users[userId].localSkeleton.LeftShoulder.x + kinectOptions.kinectBoxOffset.x - (users[userId].kinectBox.width / 2);

                users[userId].kinectBox.y = users[userId].localSkeleton.LeftShoulder.y + kinectOptions.kinectBoxOffset.y -(users[userId].kinectBox.height/2);
                return true;
            }

            return false;
        }
        Debug.Log("Error: User " + userId + " does not exist.");
		return false;
    }

    /// <summary>
    /// Maps the right shoulder, not a hand, through the user's box onto the screen, clamped to its
    /// edges. Its z is the cursor plane.
    /// </summary>
    public Vector3 GetKinectScreenPositionRS(int userId)
    {
        if (users[userId] == null)
        {
            Debug.Log("ERROR: UserId " + userId + " is not being tracked.");
            return Vector3.zero;
        }

        Vector2 targetPosition;

        Vector2 target = new Vector2(users[userId].localSkeleton.RightShoulder.x, users[userId].localSkeleton.RightShoulder.y);
        targetPosition = relativeRectPosition(target, users[userId].kinectBox, new Rect(0, 0, Screen.width, Screen.height), true);

        Vector3 position = new Vector3(targetPosition.x, targetPosition.y, cursorOptions.cursorScreenPlane);

        //keep them onscreen
        position.x = Mathf.Clamp(position.x, 0, Screen.width);
        position.y = Mathf.Clamp(position.y, 0, Screen.height);

        return position;
    }

    /// <summary>
    /// Updates the kinect user's screen position.
    /// </summary>
    public void UpdateKinectPosition(int userId)
    {
        // check to make sure we are calling this on an existent user.
        bool setHand = false;
        // Only a null slot is caught here; an index past the end of users still throws.
        if (users[userId] == null)
        {
            Debug.Log("ERROR: UserId " + userId + " is not being tracked.");
            return;
        }

        Vector3 position = new Vector3();

        SetMainHand(userId);

        Vector2 targetPosition;
        Vector2 leftHand = new Vector2(users[userId].localSkeleton.LeftHand.x, users[userId].localSkeleton.LeftHand.y);
        // Both hands are mapped every frame through the same box, and only the main hand's result
        // becomes position. Because the box and the hands are both hip-relative, stepping sideways
        // does not move the cursor.
        targetPosition = relativeRectPosition(leftHand, users[userId].kinectBox, new Rect(0, 0, Screen.width, Screen.height), true);

        position = new Vector3(targetPosition.x, targetPosition.y, cursorOptions.cursorScreenPlane);
        users[userId].leftHandPosition = position;
		// The stored hand position keeps the screen x and y but replaces z with the hand's
		// hip-relative depth, not the cursor plane.
		users[userId].leftHandPosition.z = users[userId].localSkeleton.LeftHand.z;

        //keep them onscreen
        position.x = Mathf.Clamp(position.x, 0, Screen.width);
        position.y = Mathf.Clamp(position.y, 0, Screen.height);

        if (users[userId].mainHand == KinectUser.Hand.Left)
        {
            setHand = true;
            users[userId].position = position;
        }

        Vector2 rightHand = new Vector2(users[userId].localSkeleton.RightHand.x, users[userId].localSkeleton.RightHand.y);
        targetPosition = relativeRectPosition(rightHand, users[userId].kinectBox, new Rect(0, 0, Screen.width, Screen.height), true);

        position = new Vector3(targetPosition.x, targetPosition.y, cursorOptions.cursorScreenPlane);
        users[userId].rightHandPosition = position;
		users[userId].rightHandPosition.z = users[userId].localSkeleton.RightHand.z;

        //keep them onscreen
        position.x = Mathf.Clamp(position.x, 0, Screen.width);
        position.y = Mathf.Clamp(position.y, 0, Screen.height);

        if (users[userId].mainHand == KinectUser.Hand.Right)
        {
            setHand = true;
            users[userId].position = position;
        }

        // setHand stays false only when mainHand holds a value outside the Hand enum. In that case
        // position keeps its previous value.
        if (!setHand)
        {
            Debug.Log("ERROR: Main Hand is >1. Three hands?");
            return;
        }
    }

    /// <summary>
    /// Same mapping without clamping, so points outside inputRect land outside newRect.
    /// </summary>
    public static Vector2 relativeRectPosition(Vector2 inputPosition, Rect inputRect, Rect newRect)
    {
        return relativeRectPosition(inputPosition, inputRect, newRect, false);
    }

    //This script finds the relative location of a pixel within a rect, the relative location from one rect to another
    public static Vector2 relativeRectPosition(Vector2 inputPosition, Rect inputRect, Rect newRect, bool containToRect)
    {
        //set up boundaries
        if (containToRect)
        {
            // With containment, every point maps inside newRect. If inputRect has zero width or
            // height, the division below then becomes 0/0 and gives NaN.
            inputPosition.y = Mathf.Clamp(inputPosition.y, inputRect.y, inputRect.yMax);
            inputPosition.x = Mathf.Clamp(inputPosition.x, inputRect.x, inputRect.xMax);
        }
        //find y, x of pixel in rect
        float relY = inputPosition.y - inputRect.y; //get y position of input pixel in input rect
        float relX = inputPosition.x - inputRect.x; //get x position of input pixel in input rect
        float yPercentage = (relY / inputRect.height); //get percentage of relY in relation to inputRect's height
        float xPercentage = (relX / inputRect.width); // get percentage of relX in relation to inputRect's width

        // The mapping is linear with no axis flip, so a higher skeleton y gives a higher Unity
        // screen y. For example, input (0.25, 0.3) in a box at (-0.25, 0.075) of size 0.9 by 0.75
        // maps on a 1920 by 1080 screen to about (1067, 324).
        float newPixelY = yPercentage * newRect.height; //multiply percentage by new rect's height to get the relative positioning of the pixel.
        float newPixelX = xPercentage * newRect.width; // multiply percentage by new rect's width to get the relative positioning of the pixel

        Vector2 newPos = new Vector2(); //create final vector2 for positioning
        newPos.y = newRect.y + newPixelY; //add the pixel's y and x onto the rect's y and x to get the vector2's x and y
        newPos.x = newRect.x + newPixelX;
        return newPos; //finally return the thing we calculated.
    }

}
