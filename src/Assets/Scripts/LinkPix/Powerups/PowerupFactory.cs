/*
 * Builds powerup controllers owned by the factory's director, passing the type and view on
 * unchanged.
 */
using CoreFramework;
using TelmeLor;

namespace LinkPix
{
    public sealed class PowerupFactory : Factory
    {
        public PowerupController CreatePowerup(PowerupType type, PowerupView view)
        {
            return new PowerupController(m_ownerDirector, type, view);
        }
    }
}
