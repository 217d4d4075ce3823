using System;
using CoreFramework;

namespace LinkPix
{
    /// <summary>
    /// Tells the puzzle when a powerup is wanted but none is left, so it can offer more
    /// </summary>
    public sealed class PowerupService : Service
    {
        public event Action OnShowHintsMenuRequested;

        public void RequestHintsMenu()
        {
            OnShowHintsMenuRequested.SafeInvoke();
        }
    }
}
