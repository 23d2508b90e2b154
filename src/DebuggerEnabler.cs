/*
 * A component whose Awake is empty.
 */
using UnityEngine;

public class DebuggerEnabler : MonoBehaviour
{
	void Awake()
    {
	}
}
