/*
 * Moves the object on the XZ ground plane from joystick input, with the stick's vertical axis
 * mapped to world forward, and faces it along the motion.
 */
using UnityEngine;

public class Player3DExample : MonoBehaviour
{
    public Joystick joystick;
    public float moveSpeed = 8f;

    private void Update()
    {
        Vector3 direction = Vector3.right * joystick.Horizontal + Vector3.forward * joystick.Vertical;

        if (direction != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(direction);
            // The direction is not normalized, so half tilt moves at half of moveSpeed.
            transform.Translate(direction * moveSpeed * Time.deltaTime, Space.World);
        }
    }


}
