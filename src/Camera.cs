/*
 * Turns this object every frame to face the target transform.
 */
using System;
using UnityEngine;

[Serializable]
public class Camera : MonoBehaviour
{
    public Transform target;

    public void Update()
    {
        this.transform.LookAt(target);
    }

    public void Main()
    {
    }
}
