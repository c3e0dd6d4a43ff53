namespace LD30
{
    /// <summary>
    /// Player state ids as the planet sequence names them. Idle is a state of Player's state
    /// machine with no methods, so the ship holds still while a planet breaks.
    /// </summary>
    public enum ShipStates
    {
        Normal = Player.ST_NORMAL,
        Dying = Player.ST_DEAD,
        Idle = 6
    }
}
