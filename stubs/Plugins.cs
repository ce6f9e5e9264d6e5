// Stand-ins for the Unity plug-ins the game's scripts call: PlayMaker, iTween, the highlighter,
// BetterStreamingAssets and the Blur image effect. Small working replacements written from the calls.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// PlayMaker FSM: the graphs are editor assets and do not run here; events are logged.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
    public void SendEvent(string eventName)
    {
        Debug.Log("PlayMaker: " + name + " got " + eventName);
    }

    public static void BroadcastEvent(string eventName)
    {
        Debug.Log("PlayMaker: broadcast " + eventName);
    }
}

/// <summary>
/// iTween: moves an object along a path or punches its scale over time, then removes itself.
/// </summary>
public class iTween : MonoBehaviour
{
    public bool isRunning;

    private Vector3[] path;
    private Vector3 punchAmount;
    private Vector3 startScale;
    private float duration;
    private float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>
    /// Warms an object up for its first tween; this stand-in has nothing to prepare.
    /// </summary>
    public static void Init(GameObject target)
    {
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.path = (Vector3[])args["path"];
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.isRunning = true;
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.punchAmount = (Vector3)args["amount"];
        tween.startScale = target.transform.localScale;
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.isRunning = true;
    }

    public void Update()
    {
        elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / duration);
        if (path != null)
        {
            float segment = t * (path.Length - 1);
            int index = Mathf.Min((int)segment, path.Length - 2);
            transform.position = Vector3.Lerp(path[index], path[index + 1], segment - index);
        }
        else
        {
            transform.localScale = startScale + punchAmount * ((float)System.Math.Sin(t * 6f * System.Math.PI) * (1f - t));
        }
        if (t >= 1f)
        {
            isRunning = false;
            Destroy(this);
        }
    }
}

/// <summary>
/// Highlighting system: holds the flashing state of an object's outline (nothing is drawn).
/// </summary>
public class Highlighter : MonoBehaviour
{
    public bool flashing;
    public Color flashingColorMin;
    public Color flashingColorMax;
    public float flashingFrequency;

    public void FlashingOn(Color color1, Color color2, float frequency)
    {
        flashing = true;
        flashingColorMin = color1;
        flashingColorMax = color2;
        flashingFrequency = frequency;
    }

    public void FlashingOff()
    {
        flashing = false;
    }
}

/// <summary>
/// BetterStreamingAssets: reads files under Application.streamingAssetsPath.
/// </summary>
public static class BetterStreamingAssets
{
    private static string root;

    public static void Initialize()
    {
        root = Application.streamingAssetsPath;
    }

    private static string FullPath(string path)
    {
        if (root == null)
        {
            Initialize();
        }
        return Path.Combine(root, path);
    }

    public static bool FileExists(string path)
    {
        return File.Exists(FullPath(path));
    }

    public static string[] ReadAllLines(string path)
    {
        return File.ReadAllLines(FullPath(path));
    }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Blur image effect on a camera: only its enabled flag matters here (nothing is drawn).
    /// </summary>
    public class Blur : MonoBehaviour
    {
    }
}
