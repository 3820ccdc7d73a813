/*
 * Two-value kind marker: Directory is 0, File is 1.
 */
namespace AutopilotPatternSyncer.Logic
{
	public enum ObjectType
	{
		Directory = 0,
		File,
	}
}
