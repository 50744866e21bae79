using UnityEngine;

/// <summary>
/// level camera: eases to its target position and rotation
/// </summary>
public class CameraMove : MonoBehaviour
{
    public Vector3 TargetPosition;
    public Vector3 TargetRotation;

    private float smoothTime = 0.3f;
    private float rotateSpeed = 5f;
    private Vector3 velocity = Vector3.zero;

    /// <summary>
    /// stay where the scene put the camera until told otherwise
    /// </summary>
    void Awake()
    {
        TargetPosition = transform.position;
    }

    /// <summary>
    /// move towards the targets
    /// </summary>
    void Update()
    {
        transform.position = Vector3.SmoothDamp(transform.position, TargetPosition, ref velocity, smoothTime);
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(TargetRotation), rotateSpeed * Time.deltaTime);
    }
}
