// Stand-in for the UI animation plug-in (GUIAnimSystem, GUIAnim): moving in shows the object at once,
// moving out hides it; no tween runs.
using System;
using UnityEngine;

public class GUIAnimSystem
{
    public static GUIAnimSystem Instance { get; } = new GUIAnimSystem();

    public void MoveIn(Transform trans, bool playSoundOnMoveIn = true) => trans.gameObject.SetActive(true);
    public void MoveOut(Transform trans, bool playSoundOnMoveOut = true) => trans.gameObject.SetActive(false);
}

public class GUIAnim : MonoBehaviour
{
    [Serializable]
    public class ScaleLoop
    {
        public bool Enable;
    }

    public ScaleLoop m_ScaleLoop;
    bool animating;

    // The idle scale loop runs after a move-in while it is enabled.
    public void MoveIn() => animating = m_ScaleLoop.Enable;
    public bool IsAnimating() => animating;
    public void Anim_Idle_StopScaleLoop() => animating = false;
}
