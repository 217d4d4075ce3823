/*
 * Holds the purchasable type name Powerups, the kind of string GetItemsWithType filters on.
 */
namespace TelmeLor
{
  public static class PurchasableIdentifiers
  {
    public const string k_powerups = "Powerups";
  }
}
