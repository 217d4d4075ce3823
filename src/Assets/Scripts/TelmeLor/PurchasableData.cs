/*
 * Holds one purchasable's type, costs and rewards, with costs and rewards as currency-name to
 * amount maps, read from and written to a JSON dictionary under the keys Type, Costs and Rewards;
 * the id is kept in m_id and is not part of that dictionary.
 */
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using FrameworkOverlay;

namespace TelmeLor
{
  public sealed class PurchasableData : IMetaDataSerializable
  {
    private const string k_keyType = "Type";
    private const string k_keyCosts = "Costs";
    private const string k_keyRewards = "Rewards";

    public string m_id { get; set; }
    public string m_type { get; private set; }
    public CostsContainer m_costs { get; private set; } = new CostsContainer();
    public RewardsContainer m_rewards { get; private set; } = new RewardsContainer();

    public object Serialize()
    {
      return new JsonDictionary
      {
        { k_keyType, m_type },
        { k_keyCosts, m_costs.m_currencies },
        { k_keyRewards, m_rewards.m_currencies }
      };
    }

    public void Deserialize(object data)
    {
      var json = data.AsDictionary();

      m_type = json.GetValue(k_keyType).AsString();
      ReadAmounts(json.GetValue(k_keyCosts), m_costs.m_currencies);
      ReadAmounts(json.GetValue(k_keyRewards), m_rewards.m_currencies);
    }

    private static void ReadAmounts(object data, Dictionary<string, int> amounts)
    {
      foreach (var amount in data.AsDictionary())
      {
        // A currency listed twice keeps its last amount because the indexer overwrites; each
        // amount is converted with AsInt.
        amounts[amount.Key] = amount.Value.AsInt();
      }
    }
  }
}
