/*
 * Serializable list of TextMeshPro texts, so Unity can store it inside another component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using Microsoft.Azure.Kinect.Sensor;
using TMPro;

[Serializable]
public class HeaderTexts
{
    public List<TMP_Text> panels;
}
