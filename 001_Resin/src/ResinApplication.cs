/*
 * Static home page addresses that the sign-in page picks from after login, based on the user's
 * role flags.
 */
namespace Resin
{
	public class ResinApplication
	{
    public static string defaultHomeUrl;
		public static string adminHomeUrl;
		
		public static string dataManagerHomeUrl;
		public static string dataEntererHomeUrl;
    public static string dataAnalystHomeUrl;
	}
}
