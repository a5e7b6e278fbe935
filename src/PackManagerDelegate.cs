// The receiver of PackManager's events (PackManager.Delegate); the events themselves reach
// their callers as the Action/InstallProgressDelegate callbacks PackManager takes.
public interface PackManagerDelegate {
}
