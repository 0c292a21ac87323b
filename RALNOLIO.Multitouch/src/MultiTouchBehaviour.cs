/*
 * Declares an empty MonoBehaviour subclass that adds no members.
 */
using UnityEngine;

namespace RALNOLIO.Multitouch {

    public class MultiTouchBehaviour : MonoBehaviour {
    }
}
