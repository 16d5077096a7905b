' Template for an NUnit test fixture class, where $SUITE_NAME$ names the class and
' $ITERATE_TEST_CASE$ marks where test cases go.
Imports NUnit.Framework

<TestFixture()> _
Public Class $SUITE_NAME$

$ITERATE_TEST_CASE$
End Class
