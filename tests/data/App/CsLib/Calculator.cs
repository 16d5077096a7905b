/*
 * Simple integer add and multiply methods used as sample library code.
 */
namespace CsLib
{
	public class Calculator
	{
		public int add(int a, int b)
		{
			return a + b;
		}

		public int multiply(int a, int b)
		{
			return a * b;
		}
	}
}
