/*
 * Gives a bubble object a name, which Game01 compares to detect matching pairs.
 */
using UnityEngine;

public class Bubble01 : MonoBehaviour
{
    public string Name;
}
