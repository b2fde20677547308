using UnityEngine;

/// <summary>
/// User component base
/// </summary>
public class UserBase : MonoBehaviour
{
}
