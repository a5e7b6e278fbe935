/// <summary>
/// Reports install progress for a pack, given by its id.
/// </summary>
public delegate void InstallProgressDelegate(string packId, float progress);
