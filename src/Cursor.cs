using UnityEngine;

/// <summary>
/// Marks the cell under the pointer while dragging, bobbing with UpAndDown.
/// </summary>
public class Cursor : MonoBehaviour
{
    UpAndDown bob;

    void Awake()
    {
        bob = GetComponent<UpAndDown>();
    }

    void Start()
    {
        HideCursor(true);
    }

    public void MoveTo(Vector3 position)
    {
        HideCursor(false);
        bob.NewLoc(position);
    }

    public void HideCursor(bool hide)
    {
        gameObject.SetActive(!hide);
    }
}
