/*
 * Serializable data pairing a Vector2 Range with an array of GameObjects, editable in the
 * Inspector.
 */
using UnityEngine;

[System.Serializable]
public class ActorList
{
    public Vector2 Range;
    public GameObject[] Actors;
}
