/*
 * Contract for objects that take an InventoryItem handed out as a reward.
 */
namespace FrameworkOverlay
{
  public interface IRewardHandler
  {
    void Reward(InventoryItem item);
  }
}
