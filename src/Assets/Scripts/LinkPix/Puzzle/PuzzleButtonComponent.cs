using System;
using UnityEngine;

namespace LinkPix
{
    /// <summary>
    /// A button of the puzzle screen (quit, reset, next)
    /// </summary>
    public sealed class PuzzleButtonComponent : MonoBehaviour
    {
        public event Action OnButtonClicked;

        public void OnClicked()
        {
            OnButtonClicked.SafeInvoke();
        }
    }
}
