// Stand-in for NGUI's UIKeyNavigation: marks a widget that controller focus can move to and from.
using UnityEngine;

public class UIKeyNavigation : MonoBehaviour
{
}
