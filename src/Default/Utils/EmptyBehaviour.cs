/*
 * A component with no code of its own; GoogleDocsLoader adds it to a new object to run its
 * coroutines.
 */
using UnityEngine;

namespace Default.Utils
{
    public class EmptyBehaviour : MonoBehaviour
    {
    }

}
