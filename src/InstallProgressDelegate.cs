// Download progress (0..1) of the pack being installed.
public delegate void InstallProgressDelegate(string packId, float progress);
