/*
 * Declares a MonoBehaviour named FPSCounter that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.VR;

public class FPSCounter : MonoBehaviour
{
}
