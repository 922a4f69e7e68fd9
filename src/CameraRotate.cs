/*
 * Turns this object by yaw and pitch from the Horizontal2 and Vertical2 input axes. The turn speed
 * is read from player preferences in Start, pitch is kept within minPitch and maxPitch, and roll
 * stays at zero.
 */
using UnityEngine;

public class CameraRotate : MonoBehaviour
{
    public float rotateSpeed = 120f;
    public float minPitch = 20f;
    public float maxPitch = 60f;

    private float yaw;
    private float pitch;

    void Start()
    {
        if (PlayerPrefs.HasKey("XSPEED"))
        {
            // Stored values are scaled by ten, so a stored 12 gives 120 degrees per second, and a
            // stored 0 falls back to 120.
            rotateSpeed = PlayerPrefs.GetInt("XSPEED") * 10;

            if (rotateSpeed == 0)
            {
                rotateSpeed = 120;
            }
        }
        else
        {
            rotateSpeed = 120;
        }

        Vector3 angles = transform.eulerAngles;
        yaw = angles.y;
        pitch = angles.x;
    }

    void Update()
    {
        float h = Input.GetAxis("Horizontal2");
        float v = Input.GetAxis("Vertical2");

        yaw += h * rotateSpeed * Time.deltaTime;
        pitch -= v * rotateSpeed * Time.deltaTime;
        pitch = Mathf.Clamp(pitch, minPitch, maxPitch);

        transform.rotation = Quaternion.Euler(pitch, yaw, 0);
    }
}
