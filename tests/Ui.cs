using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// Drives forms in code, as a user would: finds controls by name, clicks, and reaches a form's
	/// own (private) handlers and fields where no control raises them.
	/// </summary>
	public static class Ui
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static T Find<T>(Control root, string name) where T : Control
		{
			Control[] found = root.Controls.Find(name, true);
			Assert.True(found.Length > 0, "no control named " + name);
			return (T)found[0];
		}

		/// <summary>Clicks a button; a wizard's are btnNext, btnPrev, btnFinish and btnQuit.</summary>
		public static void Click(Control root, string name)
		{
			Find<Button>(root, name).PerformClick();
			Application.DoEvents();
		}

		public static object Call(object target, string method, params object[] args)
		{
			try
			{
				return target.GetType().GetMethod(method, All).Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		public static T Field<T>(object target, string name)
		{
			for (System.Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All);
				if (f != null)
					return (T)f.GetValue(target);
			}
			throw new System.MissingFieldException(target.GetType().Name, name);
		}
	}
}
