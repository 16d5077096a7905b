#include "Calculator.h"

int Calculator::add(int a, int b)
{
	return a + b;
}

int Calculator::multiply(int a, int b)
{
	return a * b;
}

int clampSide(int side)
{
	return side < 0 ? 0 : side;
}
