// Stand-in for NGUI's UITable: the object rows are added under; plain: it lays nothing out.
using UnityEngine;

public class UITable : MonoBehaviour
{
}
