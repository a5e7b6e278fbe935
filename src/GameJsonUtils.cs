using UnityEngine;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

public static class GameJsonUtils {
	// Content positions are cocos2d points of a 568x320 screen; the game screen is 1136x640.
	public static float ScaleFactor {
		get { return Configuration.Resolution.GameScreenHeight / 320f; }
	}

	static Regex NumberRegex = new Regex(@"-?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");

	static float[] ParseNumbers(string s) {
		if (s == null) {
			return new float[0];
		}
		return NumberRegex.Matches(s).Cast<Match>().Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
	}

	// A content position on the game screen.
	public static Vector2 ParseVector2(string s) {
		return ParseVectorNoScaling(s) * ScaleFactor;
	}

	// The numbers as written (for relative values such as check points); missing -> zero.
	public static Vector2 ParseVectorNoScaling(string s) {
		float[] n = ParseNumbers(s);
		return n.Length < 2 ? Vector2.zero : new Vector2(n[0], n[1]);
	}

	// The rect as written (the code compares hit boxes with the written numbers); missing -> zero.
	public static Rect ParseRect(string s) {
		float[] n = ParseNumbers(s);
		return n.Length < 4 ? new Rect(0, 0, 0, 0) : new Rect(n[0], n[1], n[2], n[3]);
	}

	// Compares dotted versions part by part as numbers ("1.10" > "1.9", "2" == "2.0"):
	// > 0 when a is newer, < 0 when b is newer, 0 when equal.
	public static int CompareVersions(string a, string b) {
		string[] pa = (a ?? string.Empty).Trim().Split('.');
		string[] pb = (b ?? string.Empty).Trim().Split('.');
		for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++) {
			string x = i < pa.Length && pa[i] != string.Empty ? pa[i] : "0";
			string y = i < pb.Length && pb[i] != string.Empty ? pb[i] : "0";
			long nx, ny;
			int c = long.TryParse(x, out nx) && long.TryParse(y, out ny) ? nx.CompareTo(ny) : string.CompareOrdinal(x, y);
			if (c != 0) {
				return Math.Sign(c);
			}
		}
		return 0;
	}
}
