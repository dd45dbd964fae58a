using System;
using System.Reflection;
using Syvetix.ProPTO;
using Syvetix.ProPTO.com.syvetix.www;

namespace ProPTO.Tests
{
	/// <summary>
	/// Where the tests start: behind the licence check. The check itself (the maker's service) is
	/// not run and no key is made; a new Settings is given what a passed check leaves in it.
	/// </summary>
	public static class Licence
	{
		public static Settings Passed()
		{
			Settings settings = new Settings();
			ServiceProRegistrationInfo info = new ServiceProRegistrationInfo();
			info.companyid = 1;
			info.maxemps = 1000;
			info.expires = DateTime.Today.AddYears(1);
			BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
			typeof(Settings).GetField("verifiedPRI", f).SetValue(settings, info);
			typeof(Settings).GetField("companyid", f).SetValue(settings, info.companyid);
			typeof(Settings).GetField("valid", f).SetValue(settings, true);
			typeof(Settings).GetField("preload", f).SetValue(settings, false);
			return settings;
		}
	}
}
