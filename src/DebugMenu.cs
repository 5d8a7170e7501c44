/*
 * Component with no fields or behaviour of its own.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
}
