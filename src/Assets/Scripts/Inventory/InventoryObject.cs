/*
 * Declares InventoryObjectType with explicit values 0 to 3 for base resources, heroes, spendable
 * and non-spendable items.
 */
namespace game
{
    public enum InventoryObjectType
    {
        BaseResource = 0,
        Hero = 1,
        SpendableItem = 2,
        NonSpendableItem = 3
    }
}
