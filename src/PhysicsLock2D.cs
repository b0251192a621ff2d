/*
 * Each frame, holds a Rigidbody2D in place on chosen axes. For each locked axis, the velocity
 * component is zeroed and the position snapped back to the lock position. With the angle lock on,
 * angular velocity is zeroed and the z rotation reset. Start records the lock values from the
 * initial transform. SetPosition and SetAngle move those targets.
 */
using UnityEngine;

public class PhysicsLock2D : MonoBehaviour {

    [SerializeField]
    private bool isLockPositionX;
    [SerializeField]
    private bool isLockPositionY;
    [SerializeField]
    private bool isLockAngle;

    private Vector2 lockPosition;
    private float lockAngle;

    public void Start()
    {
        lockPosition = new Vector2(transform.position.x, transform.position.y);
        lockAngle = transform.rotation.eulerAngles.z;
    }

    public void Update()
    {
	    Vector2 currentVelocity = rigidbody2D.velocity;
        Vector3 currentPosition = transform.position;

        if (isLockPositionX)
        {
            currentVelocity.x = 0.0f;
            currentPosition.x = lockPosition.x;
        }
        if (isLockPositionY)
        {
            currentVelocity.y = 0.0f;
            currentPosition.y = lockPosition.y;
        }
        // Velocity and position are written back even when no axis is locked; they are then
        // unchanged.
        rigidbody2D.velocity = currentVelocity;
        transform.position = currentPosition;

        if (isLockAngle)
        {
            rigidbody2D.angularVelocity = 0.0f;
            Vector3 euler = transform.eulerAngles;
            // Only the z angle is replaced; the x and y Euler angles are kept.
            transform.rotation = Quaternion.Euler(euler.x, euler.y, lockAngle);
        }
    }

    public void SetPosition(Vector2 pos)
    {
        // The new target applies from the next Update, and only on the axes that are locked.
        lockPosition = pos;
    }

    public void SetAngle(float angle)
    {
        lockAngle = angle;
    }

}
