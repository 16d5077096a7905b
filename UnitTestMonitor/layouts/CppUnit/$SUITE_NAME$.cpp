#include "$SUITE_NAME$.h"

CPPUNIT_TEST_SUITE_REGISTRATION($SUITE_NAME$);

void $SUITE_NAME$::setUp()
{
}

void $SUITE_NAME$::tearDown()
{
}

$ITERATE_CASE_IMPL$
