/*
 * Holds callbacks until the subclass reports a connection, then runs each of them once. Callbacks
 * added after the connection run at once.
 */
using System;

using CoreFramework;

namespace FrameworkOverlay
{
    public abstract class ConnectedService : CoreFramework.Service
    {
        protected bool m_connected;
        
        private event Action OnServiceConnected;
        
        public void CallWhenConnected(Action callback)
        {
            if (m_connected)
            {
                callback.SafeInvoke();
            }
            else if (callback != null)
            {
                OnServiceConnected += callback;
            }
        }
        
        protected void OnConnected()
        {
            m_connected = true;
            
            if (OnServiceConnected != null)
            {
                Action callbacks = OnServiceConnected;
                // The event is cleared before the callbacks run. This way each callback runs only
                // once, even if a later connection happens again.
                OnServiceConnected = null;
                callbacks();
            }
        }
    }
}
