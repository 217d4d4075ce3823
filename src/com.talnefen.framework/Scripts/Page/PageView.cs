/*
 * Empty MonoBehaviour base whose GameObject a PageController activates or deactivates.
 */
using UnityEngine;


namespace FrameworkOverlay
{
    public abstract class PageView : MonoBehaviour
    {
    }
}
