// Stand-in for the Standard Assets SunShafts camera effect, which Sun_Settings finds by name on
// the PlayerCamera and switches on and off. It draws nothing: only its enabled state is kept.
using UnityEngine;

public class SunShafts : MonoBehaviour
{
}
