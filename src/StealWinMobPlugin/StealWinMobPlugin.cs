/*
 * Static plugin facade that returns fixed values: gameHasControl is always true, testStr and
 * displayOrientation return constant strings, and touches is one static list of Coords2D points
 * shared by every caller.
 */
using System.Collections.Generic;
using System;






namespace StealWinMobPlugin{
/// <summary>
/// Mutable value type holding one 2D point; assigning it copies both floats, so changing a copy
/// leaves the original unchanged.
/// </summary>
public struct Coords2D
{
    public float x;
    public float y;

    public Coords2D(float a, float b)
    {
        x = a;
        y = b;
    }
}


public class StealPlugin
{
    public static event EventHandler<EventArgs> mediaStateChanged;
    
    public static bool gameHasControl {
        get { return true; }
    }
    
    public static List<Coords2D> touches = new List<Coords2D>();

    public static string testStr {
        get { return "UnityEditor"; }
    }

    public static string displayOrientation {
        get { return "Default"; }
    }

    public static void ShareLink(string title, string uri, string msg)
    {
    }
    
    public static void ReviewApp()
    {
    }

    public static void UpdateTouchInputs()
    {
    }
}
}
