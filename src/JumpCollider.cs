using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class JumpCollider : MonoBehaviour
{
    public void Main()
    {
    }
}
