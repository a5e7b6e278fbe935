using System;

public static class DateTimeUtils {
	// Whole seconds since 1970-01-01 UTC (as NSDate's timeIntervalSince1970).
	public static long TimeIntervalSince1970 {
		get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}
}
