/*
 * Wizard state shared across steps: connection details, selected databases, install path and
 * package; failed and error both start true.
 */
using System.Collections;

using Syvetix.WizardControl; 

namespace Syvetix.ProPTO
{
	public class MyState:WizardState
	{
		public string password;
		public string server;
		
		public ArrayList databases = new ArrayList();

		public string installpath;
        public Syvetix.ProPTO.Package pack;
		
		public bool failed = true;

		public bool error;
		
		public string regkey;
        
		public MyState()
		{
			error = true;
 		}
 	}
}
