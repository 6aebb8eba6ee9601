// Stand-in for the body-tracking camera SDK (com.rfilkov.kinect, com.rfilkov.components,
// Windows.Kinect, Microsoft.Azure.Kinect.Sensor): there is no device, so the manager replays a
// recorded walk from a CSV file (header "time" then "Joint.x,Joint.y,Joint.z" per joint, one row per
// body frame, time in seconds, "." decimals).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace com.rfilkov.kinect
{
    public static class KinectInterop
    {
        public enum JointType
        {
            Pelvis, SpineNaval, SpineChest, ShoulderLeft, WristLeft, HipLeft, KneeLeft, AnkleLeft, FootLeft,
            ShoulderRight, WristRight, HipRight, KneeRight, AnkleRight, FootRight
        }
    }

    public class KinectManager : MonoBehaviour
    {
        public static KinectManager Instance { get; private set; }

        /// <summary>Stand-in only: the recording to replay.</summary>
        public string recordingFile;

        readonly List<float> times = new List<float>();
        readonly List<Dictionary<KinectInterop.JointType, Vector3>> rows = new List<Dictionary<KinectInterop.JointType, Vector3>>();
        float startTime;

        void Awake() { Instance = this; }

        // Replay time starts when the file is loaded.
        void Start()
        {
            startTime = Time.time;
            if (string.IsNullOrEmpty(recordingFile)) return;
            string[] lines = File.ReadAllLines(recordingFile);
            string[] header = lines[0].Split(',');
            foreach (string line in lines.Skip(1).Where(l => l.Trim() != ""))
            {
                float[] v = line.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                var joints = new Dictionary<KinectInterop.JointType, Vector3>();
                for (int c = 1; c + 2 < header.Length; c += 3)
                    joints[(KinectInterop.JointType)Enum.Parse(typeof(KinectInterop.JointType), header[c].Split('.')[0])] = new Vector3(v[c], v[c + 1], v[c + 2]);
                times.Add(v[0]);
                rows.Add(joints);
            }
        }

        /// <summary>The last row whose time has come, or -1 before the first.</summary>
        int CurrentRow()
        {
            int row = -1;
            while (row + 1 < times.Count && times[row + 1] <= Time.time - startTime) row++;
            return row;
        }

        public bool IsInitialized() { return rows.Count > 0; }

        public ulong GetBodyFrameTimestamp() { return (ulong)(CurrentRow() + 1); }

        public ulong GetUserIdByIndex(int index)
        {
            return GetJointPosition(0, KinectInterop.JointType.Pelvis) != Vector3.zero ? 1UL : 0UL;
        }

        public Vector3 GetJointPosition(ulong userId, KinectInterop.JointType joint)
        {
            int row = CurrentRow();
            return row >= 0 && rows[row].TryGetValue(joint, out Vector3 p) ? p : Vector3.zero;
        }
    }
}

namespace com.rfilkov.components
{
    using com.rfilkov.kinect;

    public class AvatarController : MonoBehaviour
    {
        /// <summary>The id of the user being tracked.</summary>
        public ulong playerId;

        void Update()
        {
            if (KinectManager.Instance) playerId = KinectManager.Instance.GetUserIdByIndex(0);
        }
    }
}

namespace Windows.Kinect
{
    public class KinectSensor
    {
        public static KinectSensor GetDefault() { return new KinectSensor(); }
        public bool IsAvailable { get { return false; } }
        public bool IsOpen { get { return false; } }
    }
}

namespace Microsoft.Azure.Kinect.Sensor
{
    /// <summary>Placeholder, so that the project's using directive compiles.</summary>
    public static class Placeholder { }
}
