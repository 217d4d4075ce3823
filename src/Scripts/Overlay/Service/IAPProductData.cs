/*
 * Copies a Unity Purchasing Product's definition IDs and store metadata into a plain snapshot, and
 * turns the product's payouts into a RewardsContainer. Currency payouts are keyed by subtype with
 * their quantity. Other payouts become InventoryItem lists grouped by subtype. The real money cost
 * starts at zero and is filled later through SetRealCost, and AddCredits can add extra credits to
 * the rewards after construction.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

using CoreFramework;
using Main;

namespace FrameworkOverlay
{
    /// <summary>
    /// Game specific Unity Purchasing implementation
    /// </summary>
    public sealed class IAPProductData
    {
        public string m_id { get; private set; }
        public string m_storeSpecificId { get; private set; }
        public string m_localisedTitle { get; private set; }
        public string m_localisedDescription { get; private set; }
        public string m_isoCurrencyCode { get; private set; }
        public string m_localisedPriceString { get; private set; }
        public decimal m_localisedPrice { get; private set; }
        public uint m_realMoneyCost { get; private set; }
        public RewardsContainer m_rewards { get; private set; }

        public IAPProductData(UnityEngine.Purchasing.Product product)
        {
            m_id = product.definition.id;
            m_storeSpecificId = product.definition.storeSpecificId;
            m_localisedTitle = product.metadata.localizedTitle;
            m_localisedDescription = product.metadata.localizedDescription;
            m_isoCurrencyCode = product.metadata.isoCurrencyCode;
            m_localisedPriceString = product.metadata.localizedPriceString;
            m_localisedPrice = product.metadata.localizedPrice;

            // construct the reward amounts
            m_rewards = new RewardsContainer();
            foreach (var receiptReward in product.definition.payouts)
            {
                // Payout quantities are truncated to int by the cast, so 2.9 becomes 2.
                var rewardAmount = (int)receiptReward.quantity;
                if (receiptReward.type == PayoutType.Currency)
                {
                    // rewards - Key is the subtype, used when rewarding the receipt, Value is the quantity i.e. the key is "credits" and the value is the reward amount
                    m_rewards.m_currencies.Add(receiptReward.subtype, rewardAmount);
                }
                else
                {
                    // Non-currency payouts sharing a subtype go into one list, with one
                    // InventoryItem each, built from the payout's data string and amount.
                    if (!m_rewards.m_items.ContainsKey(receiptReward.subtype))
                    {
                        m_rewards.m_items.Add(receiptReward.subtype, new List<InventoryItem>());
                    }
                    m_rewards.m_items[receiptReward.subtype].Add(new InventoryItem(receiptReward.data, rewardAmount));
                }
            }

            // initialise this to 0
            m_realMoneyCost = 0;
        }

        /// <summary>
        /// Overwrites the cost, which the constructor leaves at zero until this is called.
        /// </summary>
        public void SetRealCost(UInt32 realMoneyCost)
        {
            m_realMoneyCost = realMoneyCost;
        }

        /// <summary>
        /// Adds to the "credits" currency, the same key that a Currency payout with subtype
        /// "credits" fills in the constructor.
        /// </summary>
        public void AddCredits(int creditsAmount)
        {
            m_rewards.AddCurrencyAmount("credits", creditsAmount);
        }
    }
}
