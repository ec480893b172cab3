using UnityEngine;

public class Helpers
{
    /// <summary>
    /// The part of the world that the main camera shows.
    /// </summary>
    public static Bounds OrthographicBounds()
    {
        Camera camera = Camera.main;
        float height = camera.orthographicSize * 2;
        return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0));
    }
}
