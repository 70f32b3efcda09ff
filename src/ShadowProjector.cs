/*
 * Each frame, puts this object at the target's position and copies only the target's local Y
 * rotation, keeping its own X and Z.
 */
using UnityEngine;

[System.Serializable]
public class ShadowProjector : MonoBehaviour
{
    public Transform target;

    public void Update()
    {
        transform.position = target.position;
        // Local angle, so any yaw from the target's parent is ignored.
        var newRotationY = target.transform.localEulerAngles.y;
        var newRotation = transform.eulerAngles;
        newRotation.y = newRotationY;
        transform.eulerAngles = newRotation;
    }

}
