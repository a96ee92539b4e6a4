/*
 * Declares a Unity component with no members, so attaching it to a GameObject adds no behavior.
 */
using UnityEngine;


public class OnEscapeQuit : MonoBehaviour
{
}
