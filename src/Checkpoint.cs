using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class Checkpoint : MonoBehaviour
{
    public bool finishLine = false;
    public int index;
    GameObject prisma;

    public void Start()
    {
        prisma = GameObject.Find("Prisma");
        // Registers this checkpoint in the Track's checkpoints list through a dynamic call, so
        // Track must exist at Start.
        UnityScript.Lang.UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(GameObject.Find("Checkpoints").GetComponent("Track"), "checkpoints"), "Add", new object[] {
            this}, typeof(MonoBehaviour));
    }

    public void Update()
    {
    }

    public void OnTriggerEnter(Collider other)
    {
        // Only colliders belonging to Prisma or its children count as passing the checkpoint.
        if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_Member", other, prisma.GetComponentsInChildren(typeof(Collider))))) UnityScript.Lang.UnityRuntimeServices.Invoke(GameObject.Find("Checkpoints").GetComponent("Track"), "Check", new object[] {
            this}, typeof(MonoBehaviour));
    }

    public void Main()
    {
    }
}
