/// <summary>
/// Turns a number of seconds into zero-padded clock strings by integer division into hours, minutes
/// and seconds.
/// </summary>
public class TimeConverter
{
	public static string ConvertSecondsToHHMMorMMSS(long seconds)
	{
		// Exactly 3600 seconds still uses MM:SS and shows "60:00", while 3601 gives "01:00".
		if (seconds > 3600)
		{
			return ConvertSecondsToHHMM(seconds);
		}
		return ConvertSecondsToMMSS(seconds);
	}

	public static string ConvertSecondsToHHMMSS(long seconds)
	{
		long hours = seconds / 3600;
		seconds -= hours * 3600;
		long minutes = seconds / 60;
		seconds -= minutes * 60;
		// D2 pads to two digits but sets no upper limit, so 100 hours or more shows all the
		// digits.
		return string.Format("{0}:{1}:{2}", hours.ToString("D2"), minutes.ToString("D2"), seconds.ToString("D2"));
	}

	public static string ConvertSecondsToHHMM(long seconds)
	{
		long hours = seconds / 3600;
		// Leftover seconds are dropped, so 3725 gives "01:02".
		long minutes = (seconds - hours * 3600) / 60;
		return string.Format("{0}:{1}", hours.ToString("D2"), minutes.ToString("D2"));
	}

	public static string ConvertSecondsToMMSS(long seconds)
	{
		long minutes = seconds / 60;
		seconds -= minutes * 60;
		return string.Format("{0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));
	}
}
