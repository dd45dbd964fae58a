using System;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Second page of a years-of-experience code: the PTO rate each group of the first page earns,
	/// one RateControl per schedule, and the span of work the rates are counted over. It is the
	/// average-rate code's rate page under its own name, which CreateFactory switches on.
	/// </summary>
	public class NewYOPCodePart2 : NewAvgCodePart2
	{
		public NewYOPCodePart2()
		{
			this.Name = "NewYOPCodePart2";
		}
	}
}
