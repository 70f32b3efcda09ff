/*
 * Reloads the Prisma level at normal time scale when a Prisma-tagged object enters.
 */
using System;
using UnityEngine;

[Serializable]
public class ColisaoAgua : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Prisma")
        {
            Time.timeScale = 1f;
            Application.LoadLevel("Prisma");
        }
    }

    public void Main()
    {
    }
}
