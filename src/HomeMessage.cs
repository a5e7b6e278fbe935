/*
 * A home-screen message with a title, a body and a bundle id, read from the "title", "body" and
 * "bundleId" JSON keys.
 */
using System.Collections.Generic;

public class HomeMessage
{
	public string Title;
	public string Body;
	public string BundleId;
	
	public static HomeMessage ReadHomeMessage(Dictionary<string, object> json)
	{
		HomeMessage result = new HomeMessage();
		result.Title = json.Get<string>("title");
		result.Body = json.Get<string>("body");
		result.BundleId = json.Get<string>("bundleId");
		return result;
	}
}
