#ifndef $SUITE_NAME$_H
#define $SUITE_NAME$_H

#include <cppunit/extensions/HelperMacros.h>

class $SUITE_NAME$ : public CppUnit::TestFixture
{
	CPPUNIT_TEST_SUITE($SUITE_NAME$);
$ITERATE_CASE_REG$
	CPPUNIT_TEST_SUITE_END();

public:
	void setUp();
	void tearDown();

$ITERATE_CASE_DECL$
};

#endif
