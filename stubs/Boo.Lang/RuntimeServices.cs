// Stand-in for Boo.Lang.Runtime.RuntimeServices, the Boo runtime that Unity ships for
// UnityScript/Boo code: only the operators the scripts call.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(object left, object right)
		{
			return string.Concat(left, right);
		}

		public static bool EqualityOperator(object left, object right)
		{
			return Equals(left, right);
		}
	}
}
