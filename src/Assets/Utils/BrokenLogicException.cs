using System;

/// <summary>
/// Internal invariant of the game logic is broken
/// </summary>
public class BrokenLogicException : Exception
{
    public BrokenLogicException(string message)
        : base(message)
    {
    }

    public BrokenLogicException(string format, params object[] args)
        : base(Logs.Fmt(format, args))
    {
    }
}
