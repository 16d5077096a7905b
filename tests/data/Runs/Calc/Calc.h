#ifndef CALC_H
#define CALC_H

inline int add(int a, int b)
{
	return a + b;
}

#endif
