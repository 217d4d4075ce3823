/*
 * Tracks a player's best value for one named leaderboard and whether that value still needs
 * posting. SetValue raises the value and marks it for posting, PostSuccess clears the mark, and
 * the three fields round-trip through a plain dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using CoreFramework.Json;

namespace FrameworkOverlay
{
  public sealed class LeaderboardData : ISerializable
  {
    private const string k_keyLeaderboardName                = "LeaderboardName";
    private const string k_keyLeaderboardValue               = "LeaderboardValue";
    private const string k_keyLeaderboardPost                = "LeaderboardPost";

    private bool                  m_postRequired;

    public LeaderboardData()
    {
    }

    public string    m_leaderboardName      { get; private set; }
    public int                         m_value                { get; private set; }

    public object Serialize()
    {
      Dictionary<string, object> data = new Dictionary<string, object>()
                                        {
                                            {k_keyLeaderboardName, m_leaderboardName},
                                            {k_keyLeaderboardValue, m_value},
                                            {k_keyLeaderboardPost, m_postRequired}
                                        };
      return data;
    }

    public void Deserialize(object data)
    {
      Dictionary<string, object> dataObj = JsonWrapper.AsDictionary(data);
      // All three keys are read with GetValueOrAssert, matching the dictionary that Serialize
      // writes.
      m_leaderboardName                       = JsonWrapper.AsString(JsonWrapper.GetValueOrAssert(dataObj, k_keyLeaderboardName));
      m_value                                 = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(dataObj, k_keyLeaderboardValue));
      m_postRequired                          = JsonWrapper.AsBool(JsonWrapper.GetValueOrAssert(dataObj, k_keyLeaderboardPost));
    }

    public void SetName(string leaderboardName)
    {
      m_leaderboardName = leaderboardName;
    }

    public void SetValue(int value)
    {
      // Only a higher value is kept: from 10, SetValue(8) changes nothing, while SetValue(12)
      // stores 12 and sets the post flag. Because the value starts at 0, a negative value is never
      // stored.
      if(m_value < value)
      { 
        m_value = value;
        m_postRequired = true;
      }
    }

    public void PostSuccess()
    {
      m_postRequired = false;
    }

    public bool ShouldPost()
    {
      return m_postRequired;
    }
  }
}
