// Stands in for Boo.Lang's List<T>: a growable list.
namespace Boo.Lang
{
	public class List<T> : System.Collections.Generic.List<T>
	{
	}
}
