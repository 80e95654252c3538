// Stand-in for Boo.Lang.List<T>, which a script imports: here it is a System.Collections.Generic.List<T>.
namespace Boo.Lang
{
	public class List<T> : System.Collections.Generic.List<T> { }
}
