/*
 * Declares a serializable Unity component whose only method, Main, has an empty body.
 */
using System;
using UnityEngine;

[Serializable]
public class JumpCollider : MonoBehaviour
{
    public void Main()
    {
    }
}
