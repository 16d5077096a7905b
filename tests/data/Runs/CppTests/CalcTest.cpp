#include <cppunit/extensions/HelperMacros.h>
#include "Calc.h"

class CalcTest : public CppUnit::TestFixture
{
	CPPUNIT_TEST_SUITE(CalcTest);
	CPPUNIT_TEST(adds);
	CPPUNIT_TEST(fails);
	CPPUNIT_TEST_SUITE_END();

public:
	void adds() { CPPUNIT_ASSERT_EQUAL(SUM, add(2, 3)); }
	void fails() { CPPUNIT_ASSERT_EQUAL(6, add(2, 3)); }
};

CPPUNIT_TEST_SUITE_REGISTRATION(CalcTest);
