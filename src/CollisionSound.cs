/*
 * Plays a dry impact sound when this trigger meets one of the listed prop tags and a metallic
 * sound for Grade. Any other tag makes no sound.
 */
using System;
using UnityEngine;

[Serializable]
public class CollisionSound : MonoBehaviour
{
    public AudioSource metalCollisionSound;
    public AudioSource secoCollisionSound;

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Caixa" || other.tag == "Outdoor" || other.tag == "Cavalete" || other.tag == "Cone" || other.tag == "Pedra" || other.tag == "PlacaRua" || other.tag == "PlacaOutra" || other.tag == "PlacaDirecao" || other.tag == "PosteLuz" || other.tag == "Semaforo") secoCollisionSound.Play();
        else if (other.tag == "Grade") metalCollisionSound.Play();
    }

    public void Main()
    {
    }
}
