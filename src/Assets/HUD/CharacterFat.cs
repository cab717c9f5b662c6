/*
 * Fat character type that adds no members, so it inherits all of Character's states, sounds and
 * slingshot behaviour unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]

//*************************************************************************
//*
//* Character clas for fat chracter (Obese Dude)
//*
//*************************************************************************
public class CharacterFat : Character
{
}
