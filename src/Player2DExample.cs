/*
 * Each frame, moves the object on the XY plane from joystick input and turns it to face where it
 * goes.
 */
using UnityEngine;

public class Player2DExample : MonoBehaviour
{
    public Joystick joystick;
    public float moveSpeed = 8f;

    private void Update()
    {
        Vector3 direction = Vector3.right * joystick.Horizontal + Vector3.up * joystick.Vertical;

        // When the stick is idle, the rotation is left alone, so the last heading stays.
        if (direction != Vector3.zero)
        {
            // With forward fixed, the object's up axis points along the motion.
            transform.rotation = Quaternion.LookRotation(Vector3.forward, direction);
            transform.Translate(direction * moveSpeed * Time.deltaTime, Space.World);
        }
    }
}
