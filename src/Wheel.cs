using System;
using UnityEngine;

/// <summary>
/// One of the car's wheels. Car links it (car, driven) and sets speed from the motor on driven
/// wheels; RestartWhenStuck reads speed as how fast the wheel turns.
/// </summary>
[Serializable]
public class Wheel : MonoBehaviour
{
    public Car car;
    public bool driven;
    public float speed;

    public void FixedUpdate()
    {
        // A driven wheel pushes the car along its own heading; an undriven one rolls with the body.
        if (driven) car.rigidbody.velocity = transform.forward * speed;
        else speed = Vector3.Dot(car.rigidbody.velocity, transform.forward);
    }

    public void Main()
    {
    }
}
