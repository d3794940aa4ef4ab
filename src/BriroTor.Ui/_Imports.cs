/*
 * Declares an empty class whose Execute method does nothing.
 */
namespace BriroTor.Ui;

public class _Imports
{
	protected void Execute()
	{
	}
}
