// This file is auto-generated. Please don't modify it!

public static class GPGSIds
{
    /// <summary>
    /// Const, so callers compile this value in; rebuild them after changing it.
    /// </summary>
    public const string leaderboard_pirates_bay = "YOUR_LEADERBOARD_ID";
}
