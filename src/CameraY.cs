/*
 * Turns this object about the vertical axis so it faces the main camera, after the frame's other
 * updates.
 */
using UnityEngine;

public class CameraY : MonoBehaviour
{
    Camera cam;

    void Start()
    {
        cam = Camera.main;
    }

    void LateUpdate()
    {
        Vector3 dir = cam.transform.position - transform.position;
        dir.y = 0f;

        if (dir.sqrMagnitude < 0.001f) return;

        transform.rotation = Quaternion.LookRotation(dir);
    }
}
