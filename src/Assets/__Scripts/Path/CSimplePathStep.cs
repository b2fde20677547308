/*
 * Per-step line colour and move overrides; non-positive values mean unset.
 */
using UnityEngine;

public class CSimplePathStep : MonoBehaviour
{
    public bool UseCustomColor;
    public float OverrideMoveSpeed = -1;
    public float OverrideMoveTime = -1;
    public Color CustomColor = Color.white;
}
