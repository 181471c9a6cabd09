/*
 * Sends named events with string parameters to AppsFlyer unless logEnabled is cleared.
 */
using System.Collections.Generic;

public class InAppEvent
{
	public static bool logEnabled = true;

	public static void log(string _eventName, Dictionary<string, string> _params)
	{
		if (logEnabled)
		{
			AppsFlyer.trackRichEvent(_eventName, _params);
		}
	}
}
