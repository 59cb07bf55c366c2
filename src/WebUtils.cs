/*
 * Outside the web player this always returns true. Inside it, the result is true only when the
 * lower-cased source name and page URL equal the fixed strings below.
 */
using UnityEngine;

public static class WebUtils {
	public static bool WebUrlCheck() {
		if (Application.isWebPlayer) {
			string __absoluteUrl = Application.absoluteURL.ToLower();
			string __srcName = Application.srcValue.ToLower();
			if (__srcName != "web.unity3d") {
				return false;
			}
					
			if (__absoluteUrl != "http://demo-site.example/demo/0.9/web.unity3d"
				&& __absoluteUrl != "http://www.demo-site.example/demo/0.9/web.unity3d")
			{
				return false;
			}
		}
		
		return true;
	}
}
