// Stand-in for the Kinect sensors and their wrapper libraries (a device stand-in): the host
// fills in what a sensor would report, and the wrapper classes answer from it.
using System.Collections.Generic;
using UnityEngine;

namespace Kinect
{
    public interface KinectInterface { }
}

/// <summary>Stands for a connected first-generation sensor.</summary>
public class KinectSensor : MonoBehaviour, Kinect.KinectInterface { }

public class DeviceOrEmulator : MonoBehaviour
{
    public KinectSensor sensor;

    /// <summary>The assigned sensor, or null when none is assigned.</summary>
    public Kinect.KinectInterface getKinect() => sensor;
}

public class SkeletonWrapper : MonoBehaviour
{
    /// <summary>Joint positions per player, 20 joints each, filled by the host as the sensor would.</summary>
    public Vector3[,] bonePos = new Vector3[2, 20];
    public int[] trackedPlayers = { -1, -1 };

    /// <summary>True while a player is tracked.</summary>
    public bool pollSkeleton() => trackedPlayers[0] >= 0 || trackedPlayers[1] >= 0;
}

public static class KinectInterop
{
    public enum JointType
    {
        SpineBase = 0, SpineMid = 1, Head = 3,
        ShoulderLeft = 4, ElbowLeft = 5, WristLeft = 6, HandLeft = 7,
        ShoulderRight = 8, ElbowRight = 9, WristRight = 10, HandRight = 11,
        HipLeft = 12, KneeLeft = 13, AnkleLeft = 14, FootLeft = 15,
        HipRight = 16, KneeRight = 17, AnkleRight = 18, FootRight = 19,
        SpineShoulder = 20
    }

    public enum HandState { NotTracked, Open, Closed }

    public enum TrackingState { NotTracked = 0, Inferred = 1, Tracked = 2 }
}

/// <summary>Answers from a sensor the host opens with sensorOpen and from joint positions the host
/// sets per user; a joint never set is not tracked.</summary>
public class KinectManager : MonoBehaviour
{
    public static KinectManager Instance;

    readonly List<long> users = new List<long>();
    readonly Dictionary<(long, int), Vector3> joints = new Dictionary<(long, int), Vector3>();

    public bool displayUserMap;
    public bool sensorOpen;

    void Awake() => Instance = this;

    public void SetJointPosition(long userId, KinectInterop.JointType joint, Vector3 position)
    {
        if (!users.Contains(userId)) users.Add(userId);
        joints[(userId, (int)joint)] = position;
    }

    public bool IsInitialized() => sensorOpen;
    public bool IsUserDetected() => sensorOpen && users.Count > 0;
    public int GetUsersCount() => users.Count;
    public long GetUserIdByIndex(int index) => index < users.Count ? users[index] : 0;
    public long GetPrimaryUserID() => GetUserIdByIndex(0);
    public int GetJointIndex(KinectInterop.JointType joint) => (int)joint;

    public Vector3 GetJointPosition(long userId, int joint) =>
        joints.TryGetValue((userId, joint), out Vector3 position) ? position : Vector3.zero;

    public KinectInterop.TrackingState GetJointTrackingState(long userId, int joint) =>
        joints.ContainsKey((userId, joint)) ? KinectInterop.TrackingState.Tracked : KinectInterop.TrackingState.NotTracked;
}

/// <summary>Answers from hand screen positions (0..1) and the right hand's state, set by the host.</summary>
public class InteractionManager : MonoBehaviour
{
    public static InteractionManager Instance;

    public bool interactionInited;
    public Vector3 leftHandScreenPos;
    public Vector3 rightHandScreenPos;
    public KinectInterop.HandState rightHandState = KinectInterop.HandState.NotTracked;

    void Awake() => Instance = this;

    public bool IsInteractionInited() => interactionInited;
    public Vector3 GetLeftHandScreenPos() => leftHandScreenPos;
    public Vector3 GetRightHandScreenPos() => rightHandScreenPos;
    public KinectInterop.HandState GetRightHandState() => rightHandState;
}
