/*
 * Throws AssertionFailed when the checked object is null and otherwise returns without effect.
 */
using System;

public static class Assert {
	public static void IsNotNull(object who, string message = null){
		if(who == null){ 
			throw new AssertionFailed();
		}
	}
}

public class AssertionFailed : Exception {
	public AssertionFailed(){}
}
