#include <iostream>
#include <cppunit/extensions/TestFactoryRegistry.h>
#include <cppunit/ui/text/TestRunner.h>
#include <cppunit/XmlOutputter.h>

// Runs every registered suite and writes the XML report to stderr, where AnyUnit reads it.
int main(int argc, char* argv[])
{
	CppUnit::TextUi::TestRunner runner;
	runner.addTest(CppUnit::TestFactoryRegistry::getRegistry().makeTest());
	runner.setOutputter(new CppUnit::XmlOutputter(&runner.result(), std::cerr));
	return runner.run("", false) ? 0 : 1;
}
