/// <summary>
/// Ids of every content pack the app lists.
/// </summary>
public static class PackIds {
	public static readonly string[] AllPacks = {
		"Disney.Calbevo.Packs.DJFavourites",
		"Disney.Calbevo.Packs.MickeyFriends"
	};
}
