/*
 * Plain data holder for one leaderboard row, with the stat value, position, PlayFab id and display
 * name, where both strings start empty.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

namespace FrameworkOverlay
{
  public class LeaderboardListing
  {
    public int      m_statValue;
    public int      m_position;
    public string   m_playfabID             = string.Empty;
    public string   m_displayName           = string.Empty;
   
    public LeaderboardListing()
    {
      
    }
  }
}
