/*
 * Ties one powerup type to its button view and to the bank. The type's name, as text, is the
 * currency id used for every balance check and withdrawal. TryUsePowerup reports through its
 * callback: true after spending, or false after asking PowerupService to offer the hints menu.
 */
using System;
using CoreFramework;
using TelmeLor;

namespace LinkPix
{
    /// <summary>
    /// A powerup button: its amount is the bank's balance of the powerup's name; using one spends one
    /// </summary>
    public sealed class PowerupController : Controller
    {
        private readonly string m_currencyID;
        private readonly PowerupView m_view;
        private readonly BankService m_bankService;

        public PowerupController(LocalDirector localDirector, PowerupType type, PowerupView view)
            : base(localDirector)
        {
            // The enum member's name is the currency id, so renaming a member changes which
            // balance is read.
            m_currencyID = type.ToString();
            m_view = view;
            // The bank service is fetched once, when the controller is built.
            m_bankService = GlobalDirector.Service<BankService>();
        }

        public int GetAmount()
        {
            return m_bankService.GetBalance(m_currencyID);
        }

        public void ShowPowerup()
        {
            m_view.Show();
        }

        public void HidePowerup()
        {
            m_view.Hide();
        }

        public void HidePowerupImmediate()
        {
            m_view.HideImmediate();
        }

        public void TryUsePowerup(Action<bool> callback)
        {
            if (m_bankService.CanAfford(m_currencyID, 1))
            {
                m_bankService.Withdraw(m_currencyID, 1);
                callback.SafeInvoke(true);
            }
            else
            {
                // The hints menu is requested before the callback hears false.
                GlobalDirector.Service<PowerupService>().RequestHintsMenu();
                callback.SafeInvoke(false);
            }
        }
    }
}
