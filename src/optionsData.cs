/*
 * Holds the option values as instance fields marked Serializable, so Unity can serialize them.
 * They mirror the statics in options, with mostly matching names.
 */
using UnityEngine;

[System.Serializable]
public class optionsData
{

    /// <summary>
    /// The 22 binding defaults equal those in options, so an object created without loading carries
    /// the standard layout.
    /// </summary>
    public KeyCode moveLeft = KeyCode.A;
    public KeyCode moveRight = KeyCode.D;
    public KeyCode moveUp = KeyCode.W;
    public KeyCode moveDown = KeyCode.S;
    public KeyCode secondarymoveLeft = KeyCode.LeftArrow;
    public KeyCode secondarymoveRight = KeyCode.RightArrow;
    public KeyCode secondarymoveUp = KeyCode.UpArrow;
    public KeyCode secondarymoveDown = KeyCode.DownArrow;
    public KeyCode zoom = KeyCode.Z;
    public KeyCode downLayer = KeyCode.Period;
    public KeyCode upLayer = KeyCode.Comma;
    public KeyCode secondarydownLayer = KeyCode.Greater;
    public KeyCode secondaryupLayer = KeyCode.Less;
    public KeyCode homeKey = KeyCode.H;
    public KeyCode pause = KeyCode.Space;
    public KeyCode speedup = KeyCode.Equals;
    public KeyCode slowdown = KeyCode.Minus;
    public KeyCode buildkey = KeyCode.B;
    public KeyCode salvagekey = KeyCode.V;
    public KeyCode cancelkey = KeyCode.X;
    public KeyCode rotateKey = KeyCode.R;
    public KeyCode toggleTradeAirlock = KeyCode.T;

    /// <summary>
    /// These have no initializers, so they start at 0 and false, unlike the defaults in options.
    /// </summary>
    public float masterVolume;
    public float soundVolume;
    public float musicVolume;
    public float cameraSensitivity;

    public float UIscale;

    /// <summary>
    /// This is an int here, while options.resolution is a Vector2Int and options keeps its preset
    /// index in resolutionSetting.
    /// </summary>
    public int resolution;
    /// <summary>
    /// The defaults match preset 1's 2464x1536.
    /// </summary>
    public int customHeight = 1536;
    public int customWidth = 2464;
    public bool fullscreen;
    public bool simplePaths;
}
