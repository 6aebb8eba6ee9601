/*
 * Records tracked joint positions frame by frame while in the Running state, then passes the
 * collected frames to an analysis step and stores what it returns. StartRecordingValues captures
 * the avatar's player id, clears the frame list and switches to Running. After that, Update calls
 * AddBoneInformation only while the avatar controller still reports that id, and each new sensor
 * body frame appends one Frame. buttonStopRecording turns the raw frames into text and runs
 * StopRecordingValues. When that succeeds, it adds a result to the current exercise in the shared
 * game settings and loads the results scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using com.rfilkov.kinect;
using com.rfilkov.components;
using MathNet.Numerics.LinearAlgebra;
using System.Globalization;
using System.Linq;
using TMPro;


public class MarchController : MonoBehaviour {

    [Header("Interactions")]
    [SerializeField] private KinectManager kinectManager       = null;
    [SerializeField] private AvatarController avatarController = null;

    /// <summary>
    /// Gates recording: AddBoneInformation appends only in Running, and StartRecordingValues
    /// returns early while already Running, so a second start does not clear the frames.
    /// </summary>
    public ExerciseState currentState;

    /// <summary>
    /// Player id captured by StartRecordingValues; Update samples frames only while the avatar
    /// controller still reports this id.
    /// </summary>
    private ulong UserID;
    private int bonesArraySize;
    /// <summary>
    /// Frames in capture order; cleared on each start and passed as the same list instance to
    /// Repeticion and to the analysis on stop.
    /// </summary>
    public List<Frame> frameList = new List<Frame>();

    private Frame frameAct;
    /// <summary>
    /// Counts only frames with a non-zero pelvis position; StartRecordingValues does not reset it,
    /// so it keeps growing across recordings.
    /// </summary>
    public int realFrames;

    Vector3 CoM;
    Vector3 spineBase,
          hipL,ankleL,footL,
          hipR,ankleR,footR,
          shoulderL,shoulderR,spineShoulder;
    /// <summary>
    /// These are public and are overwritten on every new body frame, so readers see the latest
    /// sampled joints.
    /// </summary>
    public Vector3 spineMid, kneeL, kneeR, wristL, wristR;

    Vector3 upperTrunk, lowerTrunk, pelvis, totalArm, thigh, shank, foot; //variables de aproximacion
    Vector3 Hips, Spine, Chest, Neck, Head, LeftUpperArm, LeftLowerArm, LeftHand, LeftIndexProximal, LeftIndexIntermediate,
        LeftThumbProximal, RightUpperArm, RightLowerArm, RightHand, RightIndexProximal, RightIndexIntermediate, RightThumbProximal,
        LeftUpperLeg, LeftLowerLeg, LeftFoot, LeftToes, RightUpperLeg, RightLowerLeg, RightFoot, RightToes, LeftShoulder, RightShoulder; // variables documentacion
    private Patient patient;
    private Quaternion shoulderRRotation;
    private char splitArraySymbol = ',';

    List<float> SpeedValues = new List<float>();

    List<float> DistanceStrideLeftValues = new List<float>();
    List<float> DistanceStrideRightValues = new List<float>();

    List<float> TimeStrideLeftValues = new List<float>();
    List<float> TimeStrideRightValues = new List<float>();

    List<float> DistanceStepLeftValues = new List<float>();
    List<float> DistanceStepRightValues = new List<float>();
    List<float> TimeStepLeftValues = new List<float>();
    List<float> TimeStepRightValues = new List<float>();
    List<float> WidthStepLeftValues = new List<float>();
    List<float> WidthStepRightValues = new List<float>();
    List<float> CadenceValues = new List<float>();
    List<float> AngleStepLeftValues = new List<float>();
    List<float> AngleStepRightValues = new List<float>();
    List<float> FootAngleStepLeftValues = new List<float>();
    List<float> FootAngleStepRightValues = new List<float>();

    List<float> BipedalTimeValues = new List<float>();
    List<float> BipedalPercentageValues = new List<float>();
    List<float> OscillationTimeLeftValues = new List<float>();
    List<float> OscillationTimeRightValues = new List<float>();
    List<float> OscillationTimePercentageLeftValues = new List<float>();
    List<float> OscillationTimePercentageRightValues = new List<float>();
    List<float> TakeoffTimeLeftValues = new List<float>();
    List<float> TakeoffTimeRightValues = new List<float>();



    List<float> AsymmetryStepValues = new List<float>();


    

    private MarchAnalysis marchAnalizer;
    
    public enum ExerciseState {
        None,
        Initializing,
        Running,
        Stanby
    }

    private ulong startTime;
    private ulong liRelTime; // last informed body-frame relative time

    // Start is called before the first frame update
    void Start() {
        // Caps the render loop at 60 frames per second; frames are still sampled only when the
        // sensor timestamp changes.
        Application.targetFrameRate = 60;
        kinectManager = KinectManager.Instance;
        // Initializing is not Running, so nothing is recorded until StartRecordingValues is
        // called.
        currentState = ExerciseState.Initializing;
        InvokeRepeating("CheckKinectStatus", 1.0f, 1.0f);
    }

    private void Update()
    {

        // A different player on the avatar pauses capture without changing the state; capture
        // resumes if the original id returns.
        if (UserID != avatarController.playerId)
        {
            return;
        }
        AddBoneInformation();
    }

    void CheckKinectStatus() {

        var kinectSensor = Windows.Kinect.KinectSensor.GetDefault();
    }

    public void StartRecordingValues() {

        if (currentState == ExerciseState.Running)
        {
            return;
        }

        // start the data acquisition
        if (kinectManager == null)
        {
            return;
        }

        if (avatarController == null)
        {
            return;
        }

        // startTime comes from the sensor's body-frame timestamp, while the frames themselves
        // store Unity's Time.time.
        startTime = kinectManager.GetBodyFrameTimestamp();
        UserID = avatarController.playerId;
        // Clearing here means each recording starts empty; earlier frames survive only in whatever
        // already received the list.
        frameList.Clear();
        currentState = ExerciseState.Running;
    }

    // stop the data acquisition and get results
    public bool StopRecordingValues(out string resultInfo, out List<float> parameEspacioTemporales, out List<ParamCinem> paramCinem) {

        // Leaving Running first stops AddBoneInformation from appending while the list is being
        // analysed.
        currentState = ExerciseState.Stanby;

        // process the disctrict values
        marchAnalizer = new MarchAnalysis();
        // Process receives the same list instance; its outputs are used only when it returns true.
        bool analysisResult = marchAnalizer.Process(frameList, out resultInfo, out parameEspacioTemporales, out paramCinem);
       
        if (analysisResult == false)
        {
            Debug.LogError("processedValues null");
            return false;
        }

        return true;
    }

    // Stop button: analyses the recording and, when that succeeds, keeps it as a repetition of the
    // current exercise and shows the results between exercises
    public void buttonStopRecording() {

        // The raw frames are taken before the analysis changes them.
        string cameraData = new Repeticion(frameList).ToString();
        string resultInfo;
        List<float> parameEspacioTemporales;
        List<ParamCinem> paramCinem;

        // On failure nothing is stored and no scene change happens.
        if (StopRecordingValues(out resultInfo, out parameEspacioTemporales, out paramCinem))
        {
            Game_settings gs = Game_settings.game_Settings;
            // Indexes the current exercise by gs_id_exercise; the new result's repetition number
            // is the list count before adding, so repetitions are numbered from 0.
            Exercise exercise = gs.gs_exercise_results[gs.gs_id_exercise];
            // The spatio-temporal values are also joined with ';' into one string, formatted in
            // the current culture; for example, 1.2 and 0.8 give "1.2;0.8".
            exercise.resultRepetitionList.Add(new ResultsGait(gs.patientActive.idPatient, cameraData, string.Join(";", parameEspacioTemporales), exercise.resultRepetitionList.Count, gs.session, parameEspacioTemporales, paramCinem));
            exercise.repDone = true;
            Debug.Log(resultInfo);
            UnityEngine.SceneManagement.SceneManager.LoadScene("S5ResultadosEntreEjercicios");
        }
    }


    // Angles and movements
    public void AddBoneInformation() {
        if (currentState != ExerciseState.Running)
        {
            return;
        }if (kinectManager == null)
        {
            kinectManager = KinectManager.Instance;
        }

        // Joints are read for the first tracked user by index, not for UserID, and the id is 0
        // when there is no manager.
        ulong _userID = (kinectManager) ? kinectManager.GetUserIdByIndex(0) : 0;

        // wait for the actual body and its position
        if (kinectManager && kinectManager.IsInitialized() &&
            liRelTime != kinectManager.GetBodyFrameTimestamp())
        {
            liRelTime = kinectManager.GetBodyFrameTimestamp();

            wristL = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.WristLeft);
            wristR = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.WristRight);
            shoulderL = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.ShoulderLeft);
            shoulderR = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.ShoulderRight);
            hipL = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.HipLeft);
            hipR = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.HipRight);
            kneeL = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.KneeLeft);
            kneeR = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.KneeRight);
            ankleL = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.AnkleLeft);
            ankleR = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.AnkleRight);
            footL = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.FootLeft);
            footR = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.FootRight);
            spineShoulder = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.SpineChest); ///hombro entre 2
            spineMid = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.SpineNaval);
            spineBase = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.Pelvis);

            // Chest and the two upper-arm positions read joints already read above, and they are
            // passed separately into the Frame.
            Chest = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.SpineChest);
            LeftUpperArm = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.ShoulderLeft);
            RightUpperArm = kinectManager.GetJointPosition(_userID, KinectInterop.JointType.ShoulderRight);

            // A zero pelvis position counts as no body; such frames are still appended with only a
            // timestamp, so time gaps stay visible in the list.
            if (spineBase != Vector3.zero)
            {
                // Each term is a weighted blend of joint positions scaled by a fixed factor, and
                // their sum is stored as the frame's CoM. For example, a spineBase of (1,0,0)
                // gives upperTrunk alone 1.116 × 0.229 ≈ 0.256 along x.
                upperTrunk = 1.116f * (spineBase) * 0.229f;
                lowerTrunk = ((0.674f * spineBase) + (0.326f * (wristL + wristR) / 2)) * 0.1633f;
                pelvis = ((0.894f * ((wristL + wristR) / 2)) + (0.106f * ((hipL + hipR) / 2))) * 0.1117f;
                totalArm = ((0.571f * shoulderL) + (0.429f * spineShoulder) + (0.571f * shoulderR) + (0.429f * spineMid)) * 0.0494f;
                thigh = ((0.405f * kneeL) + (0.595f * hipL) + (0.405f * kneeR) + (0.595f * hipR)) * 0.1416f;
                shank = ((0.405f * ankleL) + (0.595f * kneeL) + (0.446f * ankleR) + (0.554f * kneeR)) * 0.0433f;
                foot = ((0.442f * footL) + (0.558f * ankleL) + (0.442f * footR) + (0.558f * ankleR)) * 0.0137f;
                CoM = upperTrunk + lowerTrunk + pelvis + totalArm + thigh + shank + foot;
                // Time.time is the frame time that Repeticion later subtracts to get durations.
                frameAct = new Frame(spineBase, spineMid, CoM, hipL, kneeL, ankleL, footL,
                hipR, kneeR, ankleR, footR, Chest, LeftUpperArm,
                RightUpperArm, Time.time);

                frameList.Add(frameAct);
                realFrames++;
            }
            else
            {
                frameAct = new Frame(Time.time);
                frameList.Add(frameAct);
            }
            CoM = new Vector3(0f,0f,0f);

        }

    }

    /// <summary>
    /// get kinect avillability
    /// </summary>
    private bool IsKinectOnline() {
        var kinectSensor = Windows.Kinect.KinectSensor.GetDefault();

        if (!kinectSensor.IsAvailable || !kinectSensor.IsOpen)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    // float conversion to string with "." separator
    private string Float2StringDot(float value) {
        return value.ToString(CultureInfo.InvariantCulture);
    }


    private void UpdateMarchValues(Text textValue, Text textDev, List<float> values)
    {
        // An empty list or a zero mean prints 0.00 for both fields. Otherwise this is the sample
        // deviation with an n−1 divisor, 0 for a single value; for example, 2 and 4 give 3.00 and
        // 1.41.
        float _avg = values.Count > 0 ? values.Average() : 0.0f;

        if (_avg == 0)
        {

            textValue.text = 0.ToString("0.00");
            textDev.text = 0.ToString("0.00");
            return;
        }

        float devSTD = values.Count > 1 ? (float)Math.Sqrt(values.Sum(d => Math.Pow(d - _avg, 2)) / (values.Count() - 1)) : 0.0f;

        textValue.text = _avg.ToString("0.00");
        textDev.text = devSTD.ToString("0.00");

    }


    private void SaveDataToDB() {

        Debug.Log("Store March Values to DB");
    }






    /// <summary>
    /// Same rule as UpdateMarchValues: 0 for an empty list, a zero mean or a single value,
    /// otherwise the sample deviation with an n−1 divisor.
    /// </summary>
    private float StandardDeviation(List<float> values) {
        float _avg = values.Count > 0 ? values.Average() : 0.0f;
        if (_avg == 0 || values.Count == 1)
        {
            return 0.0f;
        }


        return (float)Math.Sqrt(values.Sum(d => Math.Pow(d - _avg, 2)) / (values.Count() - 1));
    }
}

/// <summary>
/// A named float series with an array of frame-index lists; the shown code only carries it from the
/// analysis into the stored result.
/// </summary>
[Serializable]
public class ParamCinem
{
    public string name;
    public float[] values;
    public List<int>[] index;
}


/// <summary>
/// Wraps a float list for serialisation; the constructor keeps the caller's list instance rather
/// than a copy.
/// </summary>
[Serializable]
public class Results {

    [SerializeField]
    public List<float> results = new List<float>();

    public Results(List<float> results) {
        this.results = results;
    }

}
