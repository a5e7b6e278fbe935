/// <summary>
/// Three states of a content run: intro, playing and game over.
/// </summary>
public enum ContentStateTypes {
	Intro,
	Playing,
	GameOver
}
