/*
 * Offers static Log overloads for strings and ints, both with empty bodies.
 */
using UnityEngine;

public class Debugger : MonoBehaviour {

    [SerializeField]
    static bool logging = false;

    public static void Log(string msg)
    {
    }

    public static void Log(int msg)
    {
    }
}
