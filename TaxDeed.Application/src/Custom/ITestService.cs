/*
 * Declares four parameterless test methods that return nothing, plus Init with the logged-in user
 * id.
 */
namespace TaxDeed.Application.Custom
{
	public interface ITestService
	{
		void Test1();
		void Test2();
		void Test3();
		void Test4();
		void Init(long loggedinUserId);
	}
}
