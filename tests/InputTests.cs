/*
 * Checks how WELVEVELInput turns mouse or sensor data into per-user screen positions, clicks and
 * cursors. Tests either drive the mouse through the engine or feed a skeleton: Pose builds 20
 * joints in the sensor's joint order, TrackWithKinectV1 writes them to the first-generation
 * SkeletonWrapper, and the second-generation test writes the same pose through KinectManager. From
 * a hip-relative skeleton the input picks the main hand, places a 0.75 by 0.625 box by that hand's
 * shoulder and maps the hand through the box onto the 1920 by 1080 screen. Page keys act as the
 * click for tracked users.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;
using Hand = WELVEVELInput.KinectUser.Hand;

/// <summary>Records the pointer messages the input sends to the object under the cursor.</summary>
public class MessageLog : MonoBehaviour
{
    /// <summary>
    /// OnMouseOver and OnMouseUp are recorded in the order they arrive, so tests can check for one
    /// or count them.
    /// </summary>
    public List<string> received = new List<string>();
    void OnMouseOver() => received.Add("OnMouseOver");
    void OnMouseUp() => received.Add("OnMouseUp");
}

public class InputTests : EngineTest
{
    static void AssertBox(float x, float y, Rect box)
    {
        // Width and height are fixed at 0.75 and 0.625 in every case; only the box's corner
        // varies, and values within 1e-4 count as equal.
        Assert.Equal(new[] { x, y, 0.75f, 0.625f }, new[] { box.x, box.y, box.width, box.height }, (a, b) => System.Math.Abs(a - b) < 1e-4f);
    }

    /// <summary>A standing user whose right hand is raised, shifted by offset.</summary>
    static Vector3[] Pose(Vector3 offset, bool rightHandUp = true)
    {
        // Joint order: spine base, spine mid, shoulder centre, head, then left shoulder, elbow,
        // wrist and hand at 4 to 7, the same for the right arm at 8 to 11, then the left and right
        // legs. The right hand at 11 sits above its wrist and the left hand at 7 below its wrist,
        // so the right hand reads as raised.
        Vector3[] joints =
        {
            new Vector3(0, 0, 2), new Vector3(0, 0.3f, 2), new Vector3(0, 0.5f, 2), new Vector3(0, 0.7f, 2),
            new Vector3(-0.2f, 0.5f, 2), new Vector3(-0.2f, 0.3f, 2), new Vector3(-0.4f, 0.3f, 2), new Vector3(-0.4f, 0.2f, 2),
            new Vector3(0.2f, 0.5f, 2), new Vector3(0.2f, 0.3f, 2), new Vector3(0.4f, 0.3f, 2), new Vector3(0.4f, 0.4f, 2),
            new Vector3(-0.1f, 0, 2), new Vector3(-0.1f, -0.5f, 2), new Vector3(-0.1f, -0.9f, 2), new Vector3(-0.1f, -1, 2),
            new Vector3(0.1f, 0, 2), new Vector3(0.1f, -0.5f, 2), new Vector3(0.1f, -0.9f, 2), new Vector3(0.1f, -1, 2)
        };
        if (!rightHandUp)
        {
            // Swapping the two hand heights makes the left hand the raised one.
            joints[7] = new Vector3(-0.4f, 0.4f, 2);
            joints[11] = new Vector3(0.4f, 0.2f, 2);
        }
        // The offset moves the whole body, so hip-relative values stay the same while world
        // positions shift.
        for (int i = 0; i < joints.Length; i++) joints[i] += offset;
        return joints;
    }

    /// <summary>The arm joints of this pose as a hip-relative skeleton.</summary>
    static WELVEVELInput.Skeleton Arms(Vector3[] joints) => new WELVEVELInput.Skeleton
    {
        LeftShoulder = joints[4], LeftElbow = joints[5], LeftWrist = joints[6], LeftHand = joints[7],
        RightShoulder = joints[8], RightElbow = joints[9], RightWrist = joints[10], RightHand = joints[11]
    };

    /// <summary>A first-generation sensor tracking player 0 in this pose, with mouse mode off.</summary>
    static void TrackWithKinectV1(Vector3[] joints)
    {
        GameObject kinect = Obj("Kinect");
        kinect.GetComponent<DeviceOrEmulator>().sensor = kinect.AddComponent<KinectSensor>();
        SkeletonWrapper skeletons = kinect.GetComponent<SkeletonWrapper>();
        // Slot 0 tracks player 0, and row 0 of bonePos holds that player's joints.
        skeletons.trackedPlayers[0] = 0;
        for (int j = 0; j < 20; j++) skeletons.bonePos[0, j] = joints[j];
        // Mouse mode is on after loading, as the mouse test shows when Ctrl+M turns it off, so it
        // must be switched off for skeleton data to drive user 0.
        WELVEVELInput.instance.mouseMode = false;
    }

    /// <summary>A receiver where the camera looks through the given screen point.</summary>
    static MessageLog TargetAt(Vector3 screenPoint)
    {
        GameObject target = new GameObject("Target");
        // The target is placed 50 units deep along the line through that pixel, and the 4 by 4
        // scale with a collider gives the cursor something to land on.
        target.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 50));
        target.transform.localScale = new Vector3(4, 4, 1);
        target.AddComponent<Collider>();
        return target.AddComponent<MessageLog>();
    }

    [Fact]
    public void MouseModeMapsTheMouseToUserZeroAndItsButtonToClicks()
    {
        LoadGameA();
        StartGame();
        WELVEVELInput input = WELVEVELInput.instance;
        WELVEVELCursor cursor = input.cursors[0];
        Engine.MouseTo(960, 540);
        Engine.Run(0.1f);
        // The mouse at the centre of the 1920 by 1080 screen maps to the point 100 units straight
        // ahead of the camera.
        Vector3 center = Camera.main.transform.position + new Vector3(0, 0, 100);
        AssertNear(center, input.users[0].worldPosition);
        AssertNear(center, cursor.transform.position, 0.1f);

        Engine.MouseButton(0, true);
        Engine.Frame();
        // click is true only on the frame the button goes down; clickHold follows it, and after
        // release it stays true for one more frame before clearing.
        Assert.True(input.users[0].click);
        Assert.Equal(WELVEVELCursor.CursorState.Closed, cursor.cursorState);
        Assert.Same(cursor.closedTexture, cursor.GetComponent<Renderer>().material.mainTexture);
        Engine.Frame();
        Assert.False(input.users[0].click);
        Assert.True(input.users[0].clickHold);
        Engine.MouseButton(0, false);
        Engine.Frame();
        Assert.Equal(WELVEVELCursor.CursorState.Open, cursor.cursorState);
        Assert.True(input.users[0].clickHold);
        Engine.Frame();
        Assert.False(input.users[0].clickHold);

        // Ctrl+M turns mouse mode off, and Ctrl+K shows kinectCameraPlane.
        Ctrl(KeyCode.M);
        Assert.False(input.mouseMode);
        Ctrl(KeyCode.K);
        Assert.True(input.kinectCameraPlane.activeSelf);
    }

    [Fact]
    public void ShowAndHideCursorSwitchTheUsersCursorsAndTheSystemPointer()
    {
        LoadGameA();
        Engine.Frame();
        WELVEVELInput input = WELVEVELInput.instance;
        input.HideCursor(true);
        // HideCursor(true) hides the users' cursors and shows the system pointer; ShowCursor with
        // a user list reverses both for those users and puts the cursor at the user's world
        // position.
        Assert.True(Cursor.visible);
        Assert.False(input.cursors[0].gameObject.activeSelf);
        Assert.False(input.users[0].showCursor);
        input.ShowCursor(new[] { 0 });
        Assert.False(Cursor.visible);
        Assert.True(input.cursors[0].gameObject.activeSelf);
        AssertNear(input.users[0].worldPosition, input.cursors[0].transform.position);
        input.HideCursor(0, false);
        Assert.False(input.cursors[0].gameObject.activeSelf);
        input.ShowCursor();
        Assert.True(input.users[0].showCursor);
    }

    [Fact]
    public void KinectV1SkeletonDrivesTheCursorAndPageKeysClick()
    {
        LoadGameA();
        TrackWithKinectV1(Pose(new Vector3(1, 0.5f, 0)));
        WELVEVELInput input = WELVEVELInput.instance;
        StartGame();

        WELVEVELInput.KinectUser user = input.users[0];
        Assert.True(input.Kinected);
        Assert.Equal(Hand.Right, user.mainHand);
        // The raw right hand is (1.4, 0.9, 2) and the spine base (1, 0.5, 2), so the hip-relative
        // hand is (0.4, 0.4, 0).
        AssertNear(new Vector3(0.4f, 0.4f, 0), user.localSkeleton.RightHand);
        // The box's x is the right shoulder's 0.2 less half the 0.75 width, giving -0.175.
        AssertBox(-0.175f, 0.1875f, user.kinectBox);
        // Mapping through the box: x = (0.4 + 0.175) / 0.75 × 1920 = 1472 and y = (0.4 − 0.1875) /
        // 0.625 × 1080 = 367.2.
        AssertNear(new Vector3(1472, 367.2f, 100), user.position, 0.5f);

        MessageLog target = TargetAt(user.position);
        Engine.Frame();
        // A target under the cursor receives OnMouseOver.
        Assert.Contains("OnMouseOver", target.received);
        Engine.Press(KeyCode.PageDown);
        Engine.Frame();
        // Holding PageDown gives click and clickHold together on the press frame and closes the
        // cursor; release opens it again and sends the target exactly one OnMouseUp.
        Assert.True(user.click && user.clickHold);
        Assert.Equal(WELVEVELCursor.CursorState.Closed, input.cursors[0].cursorState);
        Engine.Release(KeyCode.PageDown);
        Engine.Frame();
        Assert.False(user.clickHold);
        Assert.Equal(WELVEVELCursor.CursorState.Open, input.cursors[0].cursorState);
        Assert.Single(target.received, "OnMouseUp");
    }

    [Fact]
    public void KinectV2JointsDriveTheSameMapping()
    {
        LoadGameA();
        KinectManager manager = Obj("Kinect").GetComponent<KinectManager>();
        manager.sensorOpen = true;
        KinectInterop.JointType[] order =
        {
            KinectInterop.JointType.SpineBase, KinectInterop.JointType.SpineMid, KinectInterop.JointType.SpineShoulder, KinectInterop.JointType.Head,
            KinectInterop.JointType.ShoulderLeft, KinectInterop.JointType.ElbowLeft, KinectInterop.JointType.WristLeft, KinectInterop.JointType.HandLeft,
            KinectInterop.JointType.ShoulderRight, KinectInterop.JointType.ElbowRight, KinectInterop.JointType.WristRight, KinectInterop.JointType.HandRight,
            KinectInterop.JointType.HipLeft, KinectInterop.JointType.KneeLeft, KinectInterop.JointType.AnkleLeft, KinectInterop.JointType.FootLeft,
            KinectInterop.JointType.HipRight, KinectInterop.JointType.KneeRight, KinectInterop.JointType.AnkleRight, KinectInterop.JointType.FootRight
        };
        Vector3[] joints = Pose(new Vector3(-2, 0, 1), false);
        // Player 7 of the second-generation manager is the one user 0 follows here, fed in the
        // same joint order as the first-generation pose.
        for (int j = 0; j < 20; j++) manager.SetJointPosition(7, order[j], joints[j]);
        WELVEVELInput input = WELVEVELInput.instance;
        input.mouseMode = false;
        StartGame();

        WELVEVELInput.KinectUser user = input.users[0];
        // worldSkeleton keeps the raw sensor positions, unlike the hip-relative localSkeleton.
        Assert.Equal(joints[3], user.worldSkeleton.Head);
        Assert.Equal(Hand.Left, user.mainHand);
        // With the left hand raised the box sits by the left shoulder: -0.2 − 0.375 = -0.575, and
        // the hand at x -0.4 maps to (−0.4 + 0.575) / 0.75 × 1920 = 448; y is the same 367.2 as
        // before.
        AssertBox(-0.575f, 0.1875f, user.kinectBox);
        AssertNear(new Vector3(448, 367.2f, 100), user.position, 0.5f);
        // leftHandPosition is the same screen point with z 0.
        AssertNear(new Vector3(448, 367.2f, 0), user.leftHandPosition, 0.5f);
    }

    [Fact]
    public void MainHandFollowsTheRaisedHandOrStaysStaticAndTheBoxMapsIntoTheScreen()
    {
        LoadGameA();
        Engine.Frame();
        WELVEVELInput input = WELVEVELInput.instance;
        WELVEVELInput.KinectUser user = input.users[0];
        user.localSkeleton = Arms(Pose(Vector3.zero, false));
        // kinectBoxOffset shifts the box, so the left-shoulder corner -0.575 becomes -0.475.
        input.kinectOptions.kinectBoxOffset = new Vector2(0.1f, 0);
        // SetMainHand returns true only when the main hand changes, so a second call with the same
        // pose returns false.
        Assert.True(input.SetMainHand(0));
        Assert.Equal(Hand.Left, user.mainHand);
        AssertBox(-0.475f, 0.1875f, user.kinectBox);
        Assert.False(input.SetMainHand(0));

        input.bUseStaticHand = true;
        input.currentHand = Hand.Right;
        // With bUseStaticHand set, currentHand decides the main hand even though the left hand is
        // the raised one.
        Assert.True(input.SetMainHand(0));
        Assert.Equal(Hand.Right, user.mainHand);
        Assert.False(input.SetMainHand(0));
        Assert.Equal(new Vector3(704, 540, 100).ToString(), input.GetKinectScreenPositionRS(0).ToString());

        Rect box = new Rect(-0.25f, -0.3f, 0.9f, 0.75f), screen = new Rect(0, 0, 1920, 1080);
        // relativeRectPosition maps linearly: (0.2 + 0.25) / 0.9 = 0.5 of 1920 is 960 and (0.1 +
        // 0.3) / 0.75 of 1080 is 576. Without the last argument points outside the box are not
        // clamped, so 1.55 gives 2 × 1920 = 3840; passing true clamps to the screen, holding x at
        // 1920 and y at 0.
        Assert.Equal(new Vector2(960, 576).ToString(), WELVEVELInput.relativeRectPosition(new Vector2(0.2f, 0.1f), box, screen).ToString());
        Assert.Equal(new Vector2(3840, 576).ToString(), WELVEVELInput.relativeRectPosition(new Vector2(1.55f, 0.1f), box, screen).ToString());
        Assert.Equal(new Vector2(1920, 0).ToString(), WELVEVELInput.relativeRectPosition(new Vector2(1.55f, -1), box, screen, true).ToString());

        user.position = new Vector3(-1, 5, 100);
        Assert.Equal(new Vector3(0, 0, 100), user.worldPosition);
    }

    [Fact]
    public void RaisedRightHandStaysTheMainHandAndAPlayerBackFromNoDataGetsASizedBox()
    {
        LoadGameA();
        Engine.Frame();
        WELVEVELInput input = WELVEVELInput.instance;
        WELVEVELInput.KinectUser user = input.users[0];
        user.localSkeleton = Arms(Pose(Vector3.zero));
        Assert.True(input.SetMainHand(0));
        Assert.False(input.SetMainHand(0));
        Assert.Equal(Hand.Right, user.mainHand);
        AssertBox(-0.175f, 0.1875f, user.kinectBox);

        user.localSkeleton = Arms(Pose(Vector3.zero, false));
        input.SetMainHand(0);
        // An all-zero skeleton gives a box of zero width; once a raised right hand returns,
        // SetMainHand reports a change and the full-size box comes back.
        user.localSkeleton = new WELVEVELInput.Skeleton();
        input.SetMainHand(0);
        Assert.Equal(0f, user.kinectBox.width);
        user.localSkeleton = Arms(Pose(Vector3.zero));
        Assert.True(input.SetMainHand(0));
        AssertBox(-0.175f, 0.1875f, user.kinectBox);
    }

    [Fact]
    public void PageKeysOnTheScreenEdgeNeitherClickNorHoverButARelease()
    {
        LoadGameA();
        TrackWithKinectV1(Pose(Vector3.zero));
        StartGame();
        WELVEVELInput.KinectUser user = WELVEVELInput.instance.users[0];
        Engine.Press(KeyCode.PageUp);
        Engine.Frame();
        Assert.True(user.click);
        // Moving the right hand out to x 2 pushes the cursor past the right edge, where x is held
        // at 1920.
        Obj("Kinect").GetComponent<SkeletonWrapper>().bonePos[0, 11] = new Vector3(2, 0.6f, 2);
        Engine.Frame();
        Assert.Equal(1920f, user.position.x);
        Engine.Release(KeyCode.PageUp);
        Engine.Frame();
        // Releasing at the edge ends both click and clickHold and opens the cursor, and a new
        // PageUp press there does not click.
        Assert.False(user.click || user.clickHold);
        Assert.Equal(WELVEVELCursor.CursorState.Open, WELVEVELInput.instance.cursors[0].cursorState);
        Engine.Press(KeyCode.PageUp);
        Engine.Frame();
        Assert.False(user.click);
    }
}
