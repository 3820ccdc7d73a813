/*
 * Holds an ImportPaths and a LoginInformation together, set once by the constructor and read-only
 * from outside.
 */
namespace AutopilotPatternSyncer.Logic
{
	public class FtpUploadWorkerArgs
	{
		public ImportPaths ImportPaths { get; private set; }
		public LoginInformation LoginContext { get; private set; }
		public FtpUploadWorkerArgs(ImportPaths importPaths, LoginInformation loginContext)
		{
			ImportPaths = importPaths;
			this.LoginContext = loginContext;
		}
	}
}
