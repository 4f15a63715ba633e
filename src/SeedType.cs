/// <summary>
/// The kinds of seed the player can fire.
/// </summary>
public enum SeedType
{
    Basic,
    Bouncy,
    Mighty
}
