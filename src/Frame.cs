/*
 * Holds one captured pose sample: positions of spine, centre of mass, hips, legs, feet, chest and
 * upper arms, plus a time stamp, with an optional set of rotation strings attached later. ToString
 * and RotationsToString flatten the sample into semicolon-separated text, and the get methods only
 * return the stored fields.
 */
using UnityEngine;

public class Frame {
	public Vector3 spineBase, spineMid; //inicio y mitad de la columna
	public Vector3 CoM; // Centro de mases
	public Vector3 hipL, kneeL, ankleL, footL; //cadera izquierda, rodilla izquierda, tobillo izquierdo, pie izquierdo
	public Vector3 hipR, kneeR, ankleR, footR; //cadera derecha, rodilla derecha, tobillo derecho, pie derecho
	public Vector3 Chest; //pecho
	public Vector3 RightUpperArm, LeftUpperArm; //brazo derecho e izquierdo
	public float t;       // tiempo
	/// <summary>
	/// _time and _rotations are set only by addRotations and are independent of t.
	/// </summary>
	public float _time;
	public string[] _rotations;

    public Frame(Vector3 spineBase, Vector3 spineMid, Vector3 coM, Vector3 hipL, Vector3 kneeL, Vector3 ankleL, Vector3 footL, Vector3 hipR, Vector3 kneeR, Vector3 ankleR, Vector3 footR, Vector3 chest, Vector3 rightUpperArm, Vector3 leftUpperArm, float t)
    {
        this.spineBase = spineBase;
        this.spineMid = spineMid;
        CoM = coM;
        this.hipL = hipL;
        this.kneeL = kneeL;
        this.ankleL = ankleL;
        this.footL = footL;
        this.hipR = hipR;
        this.kneeR = kneeR;
        this.ankleR = ankleR;
        this.footR = footR;
        this.Chest = chest;
        RightUpperArm = rightUpperArm;
        LeftUpperArm = leftUpperArm;
        this.t = t;
    }

    /// <summary>
    /// Builds an empty sample at time t with every joint at the origin; the rotation fields stay
    /// unset.
    /// </summary>
    public Frame(float t)
    {
        spineBase = Vector3.zero; spineMid = Vector3.zero; CoM = Vector3.zero; hipL = Vector3.zero; kneeL = Vector3.zero; ankleL = Vector3.zero; footL = Vector3.zero; hipR = Vector3.zero; kneeR = Vector3.zero; ankleR = Vector3.zero; footR = Vector3.zero; Chest = Vector3.zero; RightUpperArm = Vector3.zero; LeftUpperArm = Vector3.zero;
        this.t = t;
    }

	/// <summary>
	/// Semicolon-separated x,y,z groups, left leg then right leg. The output has no chest, arm or
	/// CoM data.
	/// </summary>
	public override string ToString()
	{
		// Each vector becomes x,y,z joined by commas and ended by a semicolon; t sits between the
		// right-foot and spine groups, so a reader must split by position: eight leg groups, then
		// t, then spineBase and spineMid.
		var res = hipL.x + "," + hipL.y + "," + hipL.z + ";";
		res += kneeL.x + "," + kneeL.y + "," + kneeL.z + ";";
		res += ankleL.x + "," + ankleL.y + "," + ankleL.z + ";";
		res += footL.x + "," + footL.y + "," + footL.z + ";";
        res += hipR.x + "," + hipR.y + "," + hipR.z + ";";
        res += kneeR.x + "," + kneeR.y + "," + kneeR.z + ";";
        res += ankleR.x + "," + ankleR.y + "," + ankleR.z + ";";
        res += footR.x + "," + footR.y + "," + footR.z + ";";
        res += t + ";";
        res += spineBase.x + "," + spineBase.y + "," + spineBase.z + ";";
        res += spineMid.x + "," + spineMid.y + "," + spineMid.z + ";";
		return res;
	}

	public void addRotations(float time, string[] rotations)
	{
		_time = time;
		_rotations = rotations;
	}

	public string RotationsToString()
	{
		// Needs addRotations to have run first, since _rotations starts unset; an empty array
		// gives an empty string instead of a lone time stamp.
		if(_rotations.Length == 0)
		{
			return string.Empty;
		}

		// The rotation strings are appended as given with nothing between them, so any separator
		// must already be inside each entry.
		string data = _time + ";";
		for (int i = 0; i < _rotations.Length; ++i)
		{
			data += _rotations[i];
		}
		return data;
	}
	
	public Vector3 getHipL() { return hipL;  }
	public Vector3 getKneeL() { return kneeL; }
	public Vector3 getAnkleL() { return ankleL; }
	public Vector3 getFootL() { return footL; }
    public Vector3 getHipR() { return hipR; }
	public Vector3 getKneeR() { return kneeR; }
	public Vector3 getAnkleR() { return ankleR; }
	public Vector3 getFootR() { return footR; }
	public float getT() { return t; }
	public Vector3 getSpineBase() { return spineBase; }
	public Vector3 getSpineMid() { return spineMid; }
	public Vector3 getCoM() { return CoM; }
	/// <summary>
	/// Returns spineBase, the same value as getSpineBase.
	/// </summary>
	public Vector3 getSpine() { return spineBase; }
	public Vector3 getChest() { return Chest; }
	public Vector3 getRightUpperArm() { return RightUpperArm; }
	public Vector3 getLeftUpperArm() { return LeftUpperArm; }

}
