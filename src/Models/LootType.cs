/*
 * Loot kinds: one random kind and three named after places.
 */
namespace Assets.Scripts.Models {
    public enum LootType {
        Random,
        BunkerRoom,
        GasStation,
        GasStationFuel
    }
}
