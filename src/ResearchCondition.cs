/// <summary>
/// The study condition a session runs under; Level.conditions lists the ones a level takes, and
/// All matches any.
/// </summary>
public enum ResearchCondition
{
    None,
    Observational,
    Interactive,
    Gamified,
    Control,
    All
}
