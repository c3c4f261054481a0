using C1.WPF.FlexReport;

/// <summary>
/// An action a report queues while it renders, and completes when all its pages are known (a page number that
/// shows the total, for example).
/// </summary>
internal abstract class GroupEntry
{
    /// <summary>Completes the action on the rendered report.</summary>
    public abstract void Complete(C1FlexReport report);
}
