/*
 * Contract for objects that expose a read-only IsDirty flag.
 */
namespace PrincipalLibrary.Security.PerfisPermissao
{
	public interface IDirty
	{
		bool IsDirty { get;}
	}
}
