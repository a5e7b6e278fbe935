/// <summary>
/// A sticker identified by its image, content title and content type. Equality compares all three,
/// and the hash combines them, treating null as an empty string.
/// </summary>
public class Sticker {
	public string Image;
	public string ContentTitle;
	public string ContentType;

	public override bool Equals(object obj) {
		var other = obj as Sticker;
		return other != null && other.Image == Image && other.ContentTitle == ContentTitle && other.ContentType == ContentType;
	}

	public override int GetHashCode() {
		return ((Image ?? "").GetHashCode() * 31 + (ContentTitle ?? "").GetHashCode()) * 31 + (ContentType ?? "").GetHashCode();
	}
}
