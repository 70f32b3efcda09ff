using System;
using UnityEngine;

[Serializable]
public class Checkpoint : MonoBehaviour
{
    public bool finishLine = false;
    public int index;
    GameObject prisma;

    public void Start()
    {
        prisma = GameObject.Find("Prisma");
        // Registers this checkpoint in the Track's checkpoints list, so Track must exist at Start.
        ((Track)GameObject.Find("Checkpoints").GetComponent("Track")).checkpoints.Add(this);
    }

    public void Update()
    {
    }

    public void OnTriggerEnter(Collider other)
    {
        // Only colliders belonging to Prisma or its children count as passing the checkpoint.
        if (Array.IndexOf(prisma.GetComponentsInChildren(typeof(Collider)), other) >= 0) ((Track)GameObject.Find("Checkpoints").GetComponent("Track")).Check(this);
    }

    public void Main()
    {
    }
}
