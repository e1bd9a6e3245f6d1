/// <summary>
/// Outcome of a Firebase query: it finished normally or ended in a fault.
/// </summary>
public enum FirebaseQueryStatus
{
    Completed,
    Faulted
}
