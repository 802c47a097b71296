// Stand-in for NGUI's UICamera: marks a camera that sends UI events; nothing is drawn.
using UnityEngine;

public class UICamera : MonoBehaviour
{
}
