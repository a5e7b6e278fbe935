/// <summary>
/// Marker interface with no members to implement.
/// </summary>
public interface PackManagerDelegate {
}
