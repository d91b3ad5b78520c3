/*
 * Platform helpers with fixed results: the system language comes back empty and the safe area
 * covers the whole screen from the origin.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



public class JalneRenExternal : MonoBehaviour
{

    public static string GetSystemLanguage()
    {
        return String.Empty;
    }

    public static Rect GetSafeArea()
    {
        float left = 0;
        float top = 0;
        float width = Screen.width;
        float height = Screen.height;
        return new Rect(left, top, width, height);
    }
}
