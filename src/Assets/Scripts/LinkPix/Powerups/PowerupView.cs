using CoreFramework;
using UnityEngine;

namespace LinkPix
{
    /// <summary>
    /// A powerup's button on the board, shown while the powerup can be used
    /// </summary>
    public sealed class PowerupView : MonoBehaviour
    {
        [SerializeField] private Animator m_animator;

        public void Show()
        {
            gameObject.SafeSetActive(true);
            m_animator.PlayAnimation("Show");
        }

        public void Hide()
        {
            m_animator.PlayAnimation("Hide", HideImmediate);
        }

        public void HideImmediate()
        {
            gameObject.SafeSetActive(false);
        }
    }
}
