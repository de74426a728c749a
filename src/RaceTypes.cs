/// <summary>
/// The eight races, in the order of EggTypeManager.EggRace and of the per-race inspector arrays.
/// The names are also localization and save keys.
/// </summary>
public enum RaceTypes
{
    Chicken,
    Duck,
    Chameleon,
    Parrot,
    Penguin,
    Owl,
    Snake,
    Eagle
}
