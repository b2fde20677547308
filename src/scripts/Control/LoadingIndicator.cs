/*
 * Spins the object around its local z axis at RotationSpeed degrees per second.
 */
using UnityEngine;

public class LoadingIndicator : MonoBehaviour
{
    public float RotationSpeed = 150f;

    void Update()
    {
        this.transform.Rotate(-Vector3.forward, Time.deltaTime * RotationSpeed, Space.Self);
    }
}
