/// <summary>
/// Kinds of in-game notification; DesignChallenge, being 0, is the default value.
/// </summary>
public enum GameNotificationType
{
    DesignChallenge,
    GoalCompleted,
    ClothesRackEmpty,
    ProductionFinished,
    ContentUnlocked
}
