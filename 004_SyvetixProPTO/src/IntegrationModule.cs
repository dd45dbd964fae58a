namespace Syvetix.ProPTO
{
	/// <summary>
	/// The Great Plains module the company's PTO is tied to, read from ptosettings 'module':
	/// P is Payroll (pay codes), H is HR (time codes).
	/// </summary>
	public enum IntegrationModule
	{
		Payroll,
		HR
	}
}
