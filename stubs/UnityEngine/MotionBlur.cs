// Stand-in for the camera's MotionBlur image effect: a behaviour that keeps its blurAmount and draws nothing.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
    public float blurAmount = 0.3f;
}
