namespace GGJ2019.Scripts
{
    /// <summary>
    /// The player states that Player switches on. The values are the strings Player2 uses for the
    /// same states.
    /// </summary>
    public static class State
    {
        public const string IDLE = "IDLE";
        public const string JUMP = "JUMP";
        public const string LEFT_RUN = "LEFT_RUN";
        public const string RIGHT_RUN = "RIGHT_RUN";
        public const string CARRY = "CARRY";
        public const string CARRY_LEFT_RUN = "CARRY_LEFT_RUN";
        public const string CARRY_RIGHT_RUN = "CARRY_RIGHT_RUN";
        public const string CARRY_JUMP = "CARRY_JUMP";
    }
}
